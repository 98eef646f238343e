/*
 * Keeps the program's display text in one array and hands entries out by index. The public
 * constants are indices into that array, and any index outside it gives null.
 */
namespace tools.common {

/// <summary>
/// The program's text. APP_STR_CRIB_SCORE_01 + n, n 0-25, follows the game's SCORE_* order and then
/// its messages.
/// </summary>
internal class appStrings {

public const int APP_STR_CRIB_SCORE_01       = 0;
/// <summary>
/// Comes right after the 26 score texts at indices 0 to 25, so the messages begin here at 26.
/// </summary>
public const int APP_STR_CRIB_YOUR_SCORE     = 26;
public const int APP_STR_CRIB_OPP_SCORE      = 27;
public const int APP_STR_CRIB_TOTAL          = 28;
public const int APP_STR_CRIB_ALERT_31       = 29;

private string[]        appStringsText                = {
   "Fifteen", "Pair", "Three of a kind", "Four of a kind",
   "Run of 3", "Run of 4", "Run of 5", "Run of 6", "Run of 7", "Run of 8",
   "Flush", "Five-card flush", "His heels", "His nobs", "Thirty-one", "Last card",
   "Total", "Your hand", "Computer's hand", "Your crib", "Computer's crib",
   "Toss two cards into the crib", "Computer says go", "You say go", "You win!", "You lose",
   "You:", "Computer:", "Count:", "That card would take the count past 31."
};

public string getString(int index) {
   // The array holds 30 entries, so 30 and -1 both give null, while 29 gives the last entry.
   if ( index < 0 || index >= appStringsText.Length )
      return null;
   return appStringsText[index];
}
}
}
