using Xunit;
using solitaire.engine;

/// <summary>
/// The scoring and play rules that the jobs rest on, each laid out on the engine and reached as
/// the game reaches them.
/// </summary>
public class ruleTests {

private static byte c(int rank, int suit) {
   return testTable.card(rank, suit);
}

/// <summary>
/// The player deals; the breakdown stands at the non-dealer's hand, so the next two clicks count
/// the player's hand and then the crib. Answers both counts.
/// </summary>
private static int[] countHandAndCrib(byte[] hand, byte[] crib, byte starter) {
   testTable table    = new testTable();
   table.layTable(hand, new byte[0], new byte[0], new bool[0], starter, crib);
   table.restore(0, 0, new bool[0], 0, 0, 1, true, false);
   table.clickAt(0, 0);
   int handScore      = table.tick().curScore;
   table.clickAt(0, 0);
   return new[] { handScore, table.tick().curScore - handScore };
}

[Fact]
public void handsAndTheCribCountFifteensPairsRunsFlushesAndNobs() {
   byte[] none        = { c(13, 0), c(13, 1), c(1, 0), c(1, 1) };
   Assert.Equal(29, countHandAndCrib(new[] { c(5, 0), c(5, 1), c(5, 2), c(11, 3) }, none, c(5, 3))[0]);
   Assert.Equal(12, countHandAndCrib(new[] { c(3, 0), c(3, 1), c(4, 2), c(5, 3) }, none, c(13, 0))[0]);
   Assert.Equal(6, countHandAndCrib(new[] { c(9, 0), c(9, 1), c(9, 2), c(13, 3) }, none, c(2, 1))[0]);
   byte[] hearts      = { c(2, 2), c(4, 2), c(6, 2), c(8, 2) };
   byte[] spades      = { c(2, 3), c(4, 3), c(6, 3), c(8, 3) };
   Assert.Equal(new[] { 4, 0 }, countHandAndCrib(hearts, spades, c(13, 0)));
   Assert.Equal(new[] { 4, 5 }, countHandAndCrib(spades, hearts, c(12, 2)));
}

/// <summary>
/// The player's turn with this waste row, the computer's cards played first; answers what the
/// player scores by playing the card.
/// </summary>
private static int peg(byte[] waste, byte card) {
   testTable table    = new testTable();
   bool[] owners      = new bool[waste.Length];
   table.layTable(new[] { card }, new[] { c(13, 3) }, waste, owners, c(1, 2), new byte[0]);
   table.restore(0, 0, owners, waste.Length, 0, 0, true, true);
   table.click(card);
   return table.tick().curScore;
}

[Fact]
public void peggingScoresFifteenPairsRunsInAnyOrderThirtyOneGoAndLastCard() {
   Assert.Equal(2, peg(new[] { c(7, 0) }, c(8, 3)));
   Assert.Equal(2, peg(new[] { c(9, 0) }, c(9, 3)));
   Assert.Equal(6, peg(new[] { c(7, 0), c(7, 1) }, c(7, 2)));
   Assert.Equal(3, peg(new[] { c(2, 0), c(4, 1) }, c(3, 2)));
   Assert.Equal(0, peg(new[] { c(2, 0), c(4, 1), c(4, 2) }, c(3, 2)));
   Assert.Equal(2, peg(new[] { c(10, 0), c(10, 1), c(5, 0) }, c(6, 3)));

   testTable table    = new testTable();
   bool[] owners      = { false, false, true };
   table.layTable(new[] { c(13, 3) }, new[] { c(12, 1) }, new[] { c(10, 0), c(10, 1), c(9, 0) }, owners, c(1, 2), new byte[0]);
   table.restore(0, 0, owners, 3, 0, 0, true, true);
   table.clickAt(0, 0);
   Assert.Equal(1, table.tick().curScore);
   Assert.True(table.engine.cardsGetCardHilite(c(9, 0)));
}

/// <summary>
/// The computer's turn at a count of 25 with these four cards; answers the card it plays, or 127.
/// </summary>
private static byte computerPlays(byte[] hand, out int score) {
   testTable table    = new testTable();
   byte[] waste       = { c(10, 0), c(10, 1), c(5, 0) };
   bool[] owners      = { false, true, true };
   table.layTable(new[] { c(2, 3) }, hand, waste, owners, c(1, 2), new byte[0]);
   table.restore(0, 0, owners, 3, 0, 0, true, false);
   score              = table.tick(46).mouseX;
   return table.at(63, testTable.WASTE_Y);
}

[Fact]
public void theComputerPlaysOnlyALegalCardAndTheOneThatScoresMost() {
   int score;
   Assert.Equal(c(6, 2), computerPlays(new[] { c(13, 3), c(4, 1), c(6, 2), c(12, 2) }, out score));
   Assert.Equal(2, score);
   Assert.Equal(c(4, 0), computerPlays(new[] { c(13, 3), c(12, 2), c(11, 1), c(4, 0) }, out score));
   Assert.Equal(127, computerPlays(new[] { c(13, 3), c(12, 2), c(11, 1), c(9, 0) }, out score));
}

[Fact]
public void undoKeepsWhoPlayedEachCardAlsoForAnAutoMove() {
   testTable table    = new testTable();
   table.newGame(0);
   table.tick(2);
   table.clickAt(-8888, -8888);
   table.tick(92);
   table.clickAt(-8888, -8888);
   table.tick(46);
   Assert.True(table.undo());
   Assert.Equal(new[] { false, true }, new[] { table.field<bool[]>("cribbageCardOwner")[0], table.field<bool[]>("cribbageCardOwner")[1] });
}
}
