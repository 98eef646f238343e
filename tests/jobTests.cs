/*
 * Plays the cribbage game through testTable as the window does, by new game, tick, click, undo,
 * restore and query commands, then checks where cards lie, the scores a tick hands back and some
 * private fields. Most tests lay a position on the engine and restore the game's state over it; a
 * few play on from a stacked deal.
 */
using System.Drawing;
using Xunit;
using tools.common;
using solitaire.engine;

/// <summary>
/// One test for each job of the game that the window drives with its commands.
/// </summary>
public class jobTests {

/// <summary>
/// Ranks 10, 11, 12, 13, 10, 11: each counts ten, so whichever the computer leads, the player's
/// five makes fifteen.
/// </summary>
private static readonly byte[] computerSix    = { testTable.card(10, 0), testTable.card(11, 0), testTable.card(12, 0),
                                                  testTable.card(13, 0), testTable.card(10, 1), testTable.card(11, 1) };
private static readonly byte   fiveOfSpades   = testTable.card(5, 3);
private static readonly byte[] playerSix      = { fiveOfSpades, testTable.card(5, 1), testTable.card(3, 0),
                                                  testTable.card(4, 1), testTable.card(2, 0), testTable.card(9, 3) };

/// <summary>
/// The player deals: the computer is dealt six ten-cards, the player 5 5 3 4 2 9 and the starter
/// is the jack of hearts. The player tosses the 2 and the 9.
/// </summary>
private static testTable tossed() {
   testTable table    = new testTable();
   table.newGame(0);
   table.stackDeal(computerSix, playerSix, testTable.card(11, 2));
   // Two ticks finish the deal and the computer's toss; then the player clicks the 2 and the 9
   // into the crib.
   table.tick(2);
   table.click(playerSix[4]);
   table.click(playerSix[5]);
   return table;
}

/// <summary>
/// The card that lies on top of the waste row, or 127.
/// </summary>
private static byte topWaste(testTable table) {
   // Waste cards lie left of the stock at WASTE_Y, or one unit lower for the player's; deck order
   // is drawing order, so the last match found is the top card.
   byte top           = 127;
   for ( byte deck = 0; deck < 52; deck++ ) {
      byte cardIndex  = table.engine.cardsDeckToCardIndex(deck);
      int[] xy        = table.where(cardIndex);
      if ( xy[0] < testTable.STOCK_X && xy[1] >= testTable.WASTE_Y && xy[1] <= testTable.WASTE_Y + 1 )
         top          = cardIndex;
   }
   return top;
}

/// <summary>
/// Matches the exact board point and face direction by card index, so deck order plays no part.
/// </summary>
private static int countAt(testTable table, int x, int y, bool faceUp) {
   int count          = 0;
   for ( byte cardIndex = 0; cardIndex < 52; cardIndex++ ) {
      int[] xy        = table.where(cardIndex);
      if ( xy[0] == x && xy[1] == y && table.engine.cardsGetCardFaceDir(cardIndex) == faceUp )
         count++;
   }
   return count;
}

[Fact]
public void newGameShufflesAtTheStockDealsSixEachAndTheComputerTosses() {
   testTable table    = new testTable();
   table.newGame(0);
   // A new game stacks all 52 cards face down on the stock before any tick.
   Assert.Equal(52, countAt(table, testTable.STOCK_X, testTable.WASTE_Y, false));
   gameProc tick      = table.tick(2);
   Assert.Equal(0, tick.curScore);
   Assert.Equal(0, tick.mouseX);
   for ( int column = 0; column < 6; column++ ) {
      // The player's six lie face up in columns 72 apart; the computer keeps four face down in
      // columns 0 to 3, and its two tossed cards lie face down at the crib spot below the stock.
      Assert.Equal(1, countAt(table, 72 * column, 225, true));
      Assert.Equal(column < 4 ? 1 : 0, countAt(table, 72 * column, 25, false));
   }
   Assert.Equal(2, countAt(table, testTable.STOCK_X, 225, false));
   Assert.Equal(1, table.field<int>("cribbageCurPic"));
}

[Fact]
public void shortGameStartsBothSidesAtSixty() {
   testTable table    = new testTable();
   table.newGame(1);
   gameProc tick      = table.tick();
   // Variation 1 starts both sides at 60, the computer's in mouseX.
   Assert.Equal(60, tick.curScore);
   Assert.Equal(60, tick.mouseX);
}

[Fact]
public void tossingTwoTurnsTheStarterPaysHisHeelsAndTheNonDealerLeads() {
   testTable table    = tossed();
   // The crib now holds four face-down cards and the starter jack is face up.
   Assert.Equal(4, countAt(table, testTable.STOCK_X, 225, false));
   Assert.True(table.engine.cardsGetCardFaceDir(testTable.card(11, 2)));
   // The jack turned as starter pays the dealing player 2.
   Assert.Equal(2, table.tick().curScore);
   for ( int column = 0; column < 4; column++ )
      Assert.Equal(1, countAt(table, 72 * column, 225, true));
   Assert.Equal(127, topWaste(table));
   // The waste stays empty until 46 ticks pass; then the computer, as non-dealer, has led one of
   // its cards.
   table.tick(46);
   Assert.Contains(topWaste(table), computerSix);
}

[Fact]
public void peggingAFifteenScoresForThePlayerAndTheComputerAnswers() {
   testTable table    = tossed();
   table.tick(46);
   table.click(fiveOfSpades);
   Assert.Equal(fiveOfSpades, topWaste(table));
   // The five lies over the computer's ten-card lead: 2 for his heels plus 2 for fifteen makes 4.
   Assert.Equal(4, table.tick().curScore);
   Assert.Equal(0, table.field<int>("cribbageLastScorePlayer1"));
   table.tick(46);
   Assert.Contains(topWaste(table), computerSix);
}

[Fact]
public void aCardPastThirtyOneIsRefusedWithTheAlertAndStays() {
   testTable table    = new testTable();
   byte nine          = testTable.card(9, 3);
   // The waste 10, 10, 5 counts 25, the five played last by the computer; the player holds a nine
   // and a three.
   table.layTable(new byte[] { nine, testTable.card(3, 0) }, new byte[] { testTable.card(13, 1) },
                  new byte[] { testTable.card(10, 0), testTable.card(10, 1), testTable.card(5, 0) },
                  new bool[] { false, true, false }, testTable.card(1, 2), new byte[0]);
   // Scores 0 and 0, three cards played, the player dealing and on turn.
   table.restore(0, 0, new bool[] { false, true, false }, 3, 0, 0, true, true);
   gameProc click     = table.click(nine);
   // 25 + 9 = 34 passes 31, so the click answers the alert text and the nine stays in column 0.
   Assert.Equal(new appStrings().getString(appStrings.APP_STR_CRIB_ALERT_31), click.text);
   Assert.Equal(new[] { 0, 225, 0 }, table.where(nine));
   // The three makes 28, so it is taken without text and tops the waste.
   Assert.Null(table.click(testTable.card(3, 0)).text);
   Assert.Equal(testTable.card(3, 0), topWaste(table));
}

[Fact]
public void afterTheEighthCardTheHandsAndTheCribAreCountedInTurnThenTheDealPasses() {
   testTable table    = new testTable();
   byte[] player      = { testTable.card(2, 0), testTable.card(3, 0), testTable.card(4, 0), testTable.card(9, 2) };
   byte[] computer    = { testTable.card(13, 1), testTable.card(13, 3), testTable.card(7, 1), testTable.card(8, 3) };
   byte[] waste       = { computer[0], player[0], computer[1], player[1], computer[2], player[2], computer[3], player[3] };
   bool[] owners      = { false, true, false, true, false, true, false, true };
   table.layTable(new byte[0], new byte[0], waste, owners, testTable.card(1, 2),
                  new byte[] { testTable.card(6, 3), testTable.card(6, 1), testTable.card(12, 0), testTable.card(5, 2) });
   // All eight cards are out, the player dealing with 10 against 20, on the computer's turn.
   table.restore(10, 20, owners, 8, 0, 0, true, false);
   gameProc tick      = table.tick(46);
   Assert.Equal(127, topWaste(table));
   // After 46 ticks the row is cleared and the non-dealer's hand counts first: K K 7 8 with the
   // ace gives 2 for 7 + 8 and 2 for the kings, so 20 + 4 = 24.
   Assert.Equal(new[] { 10, 24 }, new[] { tick.curScore, tick.mouseX });
   Assert.Equal(1, table.field<byte>("cribbageScoreBreakdownOn"));
   table.clickAt(0, 0);
   // Each click counts the next part: the player's 2 3 4 9 with the ace scores the run A to 4 for
   // 4, and 2 + 4 + 9 and A + 2 + 3 + 9 for 4, so 10 + 8 = 18.
   Assert.Equal(18, table.tick().curScore);
   table.clickAt(0, 0);
   // The crib 6 6 Q 5 with the ace gives 2 for the pair and 2 for Q + 5, so 18 + 4 = 22, and the
   // crib spot is left empty.
   Assert.Equal(22, table.tick().curScore);
   Assert.Equal(0, countAt(table, testTable.STOCK_X, 225, false));
   table.clickAt(0, 0);
   table.tick(2);
   // A third click and two ticks deal again, with two face-down cards at the stock's upper spot
   // and both scores unchanged.
   Assert.Equal(2, countAt(table, testTable.STOCK_X, 25, false));
   Assert.Equal(new[] { 22, 24 }, new[] { table.tick().curScore, table.tick().mouseX });
}

[Fact]
public void reaching121WinsAndTheComputerReachingItLosesTheNextClickEndsTheGame() {
   testTable table    = new testTable();
   table.layTable(new byte[] { testTable.card(8, 3) }, new byte[] { testTable.card(13, 1) },
                  new byte[] { testTable.card(7, 0) }, new bool[] { false }, testTable.card(1, 2), new byte[0]);
   // The player at 119 plays an eight on a seven; fifteen for 2 reaches 121.
   table.restore(119, 50, new bool[] { false }, 1, 0, 0, true, true);
   table.click(testTable.card(8, 3));
   // The tick does not yet report the win; cribbageCurPic is 4 and only the next click sets
   // gameWon.
   Assert.False(table.tick().gameWon);
   Assert.Equal(4, table.field<int>("cribbageCurPic"));
   table.clickAt(0, 0);
   Assert.True(table.tick().gameWon);

   table.layTable(new byte[] { testTable.card(8, 3) }, new byte[] { testTable.card(13, 1) },
                  new byte[0], new bool[0], testTable.card(1, 2), new byte[0]);
   // The computer already stands at 121 on its turn; gameLost waits in the same way, with
   // cribbageCurPic at 5, for the next click.
   table.restore(50, 121, new bool[0], 0, 0, 0, true, false);
   Assert.False(table.tick(46).gameLost);
   Assert.Equal(5, table.field<int>("cribbageCurPic"));
   table.clickAt(0, 0);
   Assert.True(table.tick().gameLost);
}

/// <summary>
/// The tests treat a click at this point as the auto move.
/// </summary>
private static gameProc autoMove(testTable table) {
   return table.clickAt(-8888, -8888);
}

[Fact]
public void autoMoveTossesPlaysStepsTheCountAndStartsAgainAfterAWin() {
   testTable table    = new testTable();
   table.newGame(0);
   table.tick(2);
   autoMove(table);
   // Holding six cards, the auto move tosses two and fills the crib to four.
   Assert.Equal(4, countAt(table, testTable.STOCK_X, 225, false));
   table.tick(46);
   byte lead          = topWaste(table);
   table.tick(46);
   autoMove(table);
   // After the computer leads, an auto move plays a player card over the lead, which keeps its
   // place at WASTE_Y.
   Assert.NotEqual(lead, topWaste(table));
   Assert.Equal(testTable.WASTE_Y, table.where(lead)[1]);

   table              = new testTable();
   table.newGame(0);
   table.stackDeal(computerSix, playerSix, testTable.card(11, 2));
   table.tick(2);
   table.click(playerSix[2]);
   // With one card already tossed, the auto move has one left to toss; it runs on a task so that a
   // call that never returns fails after ten seconds instead of blocking the test.
   Assert.True(System.Threading.Tasks.Task.Run(() => autoMove(table)).Wait(10000));
   Assert.Equal(4, countAt(table, testTable.STOCK_X, 225, false));
   for ( int column = 0; column < 6; column++ )
      Assert.Equal(column < 4 ? 1 : 0, countAt(table, 72 * column, 225, true));

   table.layTable(new byte[0], new byte[0], new byte[0], new bool[0], testTable.card(1, 2), new byte[0]);
   // Restored with the breakdown at 1; the auto move steps it to 2.
   table.restore(30, 40, new bool[0], 0, 0, 1, true, false);
   autoMove(table);
   Assert.Equal(2, table.field<byte>("cribbageScoreBreakdownOn"));

   // The player at 121 with cribbageCurPic 4, as after the win above: an auto move starts a new
   // game, so the next tick answers 0 and 0.
   table.restore(121, 40, new bool[0], 0, 4, 0, true, false);
   autoMove(table);
   gameProc tick      = table.tick();
   Assert.Equal(new[] { 0, 0 }, new[] { tick.curScore, tick.mouseX });
}

[Fact]
public void undoTakesBackThePlayersCardWithTheComputersAnswer() {
   testTable table    = tossed();
   table.tick(46);
   byte lead          = topWaste(table);
   table.click(fiveOfSpades);
   table.tick(46);
   Assert.NotEqual(fiveOfSpades, topWaste(table));
   // Undo takes back the player's five and the computer's answer together, leaving the lead on top
   // and the score at the 2 for his heels.
   Assert.True(table.undo());
   Assert.Equal(lead, topWaste(table));
   Assert.Equal(2, table.tick().curScore);
   // Once undone, the five can be played again.
   table.click(fiveOfSpades);
   Assert.Equal(fiveOfSpades, topWaste(table));
}

private static void draw(testTable table, int width, int height) {
   // The bitmap and the engine get the same size, then action 2 goes to the game, then the cards
   // are drawn and the game draws over them.
   table.surface.renderSetSize(width, height);
   table.engine.cardsSetWindowSize(width, height);
   table.send(2);
   table.engine.cardsDraw(table.surface);
   table.game.cribbage2DDraw(table.surface, 0, 0, height, width, false);
}

[Fact]
public void drawingShowsTheTableTheScoresAndTheRunningCountWithFontsThatFollowTheSize() {
   testTable table    = tossed();
   table.tick(46);
   draw(table, 800, 540);
   Bitmap bitmap      = table.surface.renderBitmap;
   Color green        = Color.FromArgb(0, 223, 0);
   // Counts green pixels in the top strip at 800 by 540; the bottom strip holds green too, and the
   // middle and lower left hold white.
   int small          = testTable.countColour(bitmap, 0, 0, 400, 50, green);
   Assert.True(small > 50);
   Assert.True(testTable.countColour(bitmap, 0, 490, 400, 540, green) > 50);
   Assert.True(testTable.countColour(bitmap, 300, 230, 600, 320, Color.White) > 50);
   Assert.True(testTable.countColour(bitmap, 30, 340, 130, 480, Color.White) > 1000);
   draw(table, 1200, 900);
   // At 1200 by 900 the top strip holds more than one and a half times as much green, so the text
   // has grown with the window.
   Assert.True(testTable.countColour(table.surface.renderBitmap, 0, 0, 600, 80, green) > small * 3 / 2);
}

[Fact]
public void theGoalIs121AndTheTickHandsBackBothScores() {
   testTable table    = new testTable();
   table.newGame(1);
   gameProc goal      = new gameProc();
   goal.action        = 14;
   goal.whatData      = 2;
   // Action 14 with whatData 2 answers the goal 121 in whatValue; the tick reports it again in
   // maxScore beside the short game's 60 and 60.
   Assert.Equal(121, table.send(goal).whatValue);
   gameProc tick      = table.tick();
   Assert.Equal(new[] { 60, 60, 121 }, new[] { tick.curScore, tick.mouseX, tick.maxScore });
}

[Fact]
public void releasingTextForANewSizeUnloadingAndDisposingLeaveTheGameWhole() {
   testTable table    = new testTable();
   byte[] waste       = { testTable.card(10, 0), testTable.card(10, 1), testTable.card(9, 0), testTable.card(12, 1) };
   table.layTable(new byte[] { testTable.card(5, 3) }, new byte[] { testTable.card(13, 1) }, waste,
                  new bool[] { false, true, false, true }, testTable.card(1, 2), new byte[0]);
   table.engine.cardsSetCardHilite(true, waste[0]);
   table.engine.cardsSetCardHilite(true, waste[1]);
   table.engine.cardsSetCardHilite(true, waste[2]);
   table.restore(0, 0, new bool[] { false, true, false, true }, 4, 0, 0, true, false);
   draw(table, 800, 540);
   // Drawing at a new size, unloading and then drawing again must keep the hilites and let play go
   // on.
   draw(table, 400, 300);
   table.game.unload();
   table.game.cribbage2DDraw(table.surface, 0, 0, 300, 400, false);
   Assert.True(table.engine.cardsGetCardHilite(waste[0]));
   table.restore(0, 0, new bool[] { false, true, false, true }, 4, 0, 0, true, true);
   table.click(testTable.card(5, 3));
   // After the unload and the redraws, playing the five still scores 2.
   Assert.Equal(2, table.tick().curScore);
   table.game.dispose();
}
}
