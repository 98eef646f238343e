/*
 * Drives a cardTable window built over a testTable's engine, surface and game, calling its tick,
 * click, press, drag, drop, easy and new-game methods directly instead of through real input. Each
 * test checks the outcome through the same testTable, reading card spots with where, colours from
 * the render bitmap, and the window title.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;
using solitaire;

/// <summary>
/// The jobs that are the window's own, through the window that Main opens.
/// </summary>
public class windowTests {

/// <summary>
/// The "N" format gives the GUID as bare hex digits, so each call names a new folder; the save test
/// keeps one path so the second window reads what the first wrote.
/// </summary>
private static string savePath() {
   return Path.Combine(Path.GetTempPath(), "cribbage-test-" + Guid.NewGuid().ToString("N"), "cribbage.sav");
}

/// <summary>
/// The window shares the table's engine, surface and game, so whatever it does is visible through
/// table.
/// </summary>
private static cardTable open(testTable table, string path) {
   return new cardTable(path, table.engine, table.surface, table.game);
}

/// <summary>
/// Counts pixels of exactly this green in the region the four numbers mark at the bitmap's top-left
/// corner.
/// </summary>
private static int greenPixels(Bitmap bitmap) {
   return testTable.countColour(bitmap, 0, 0, 300, 40, Color.FromArgb(0, 223, 0));
}

[Fact]
public void theWindowOpensOnASplashThatTheFirstClickEndsOverANewDeal() {
   testTable table    = new testTable();
   cardTable window   = open(table, savePath());
   // Two ticks come before any card lookup, as in the other tests, so the deal is laid out before
   // at() searches for a card.
   window.cardTableTick();
   window.cardTableTick();
   window.Show();
   window.Refresh();
   // While the splash shows, the strip has no green at all.
   Assert.Equal(0, greenPixels(table.surface.renderBitmap));
   byte cardIndex     = table.at(0, 225);
   int[] xy           = table.pixel(cardIndex);
   window.cardTableClick(xy[0], xy[1], 0);
   // The first click only ends the splash; the card is still in the row at 225.
   Assert.Equal(225, table.where(cardIndex)[1]);
   window.Refresh();
   Assert.True(greenPixels(table.surface.renderBitmap) > 50);
   // The same spot clicked again now moves the card, to 432, 225.
   window.cardTableClick(xy[0], xy[1], 0);
   Assert.Equal(new[] { 432, 225, 0 }, table.where(cardIndex));
   window.Close();
}

[Fact]
public void easyHoldsAcrossNewGamesAndChangesWhichCardsTheComputerTosses() {
   byte[] computer    = { testTable.card(10, 3), testTable.card(3, 2), testTable.card(6, 2),
                          testTable.card(10, 2), testTable.card(2, 1), testTable.card(10, 1) };
   byte[] player      = { testTable.card(1, 0), testTable.card(2, 0), testTable.card(3, 0),
                          testTable.card(4, 0), testTable.card(5, 0), testTable.card(6, 0) };
   testTable table    = new testTable();
   cardTable window   = open(table, savePath());
   window.cardTableEasy();
   window.cardTableNewGame(0);
   table.stackDeal(player, computer, testTable.card(9, 3));
   window.cardTableTick();
   window.cardTableTick();
   Assert.Equal(new[] { 432, 25, 0 }, table.where(computer[0]));
   Assert.Equal(new[] { 432, 25, 0 }, table.where(computer[2]));
   window.cardTableEasy();
   window.cardTableNewGame(0);
   // The two arrays swap places, so the computer array's cards are now checked in the 225 row
   // instead of the 25 row.
   table.stackDeal(computer, player, testTable.card(9, 3));
   window.cardTableTick();
   window.cardTableTick();
   Assert.Equal(new[] { 432, 225, 0 }, table.where(computer[1]));
   Assert.Equal(new[] { 432, 225, 0 }, table.where(computer[4]));
}

[Fact]
public void closingSavesTheGameAndTheNextStartRestoresIt() {
   string path        = savePath();
   testTable first    = new testTable();
   cardTable window   = open(first, path);
   window.cardTableNewGame(1);
   window.cardTableTick();
   window.cardTableTick();
   int[] xy           = first.pixel(first.at(0, 225));
   // A press with no release leaves the game mid-action when Close saves it.
   window.cardTablePress(xy[0], xy[1], 0);
   window.Show();
   window.Close();
   testTable second   = new testTable();
   cardTable again    = open(second, path);
   // Every card's spot, face direction and deck index must come back unchanged in the second
   // table.
   for ( byte cardIndex = 0; cardIndex < 52; cardIndex++ ) {
      Assert.Equal(first.where(cardIndex), second.where(cardIndex));
      Assert.Equal(first.engine.cardsGetCardFaceDir(cardIndex), second.engine.cardsGetCardFaceDir(cardIndex));
      Assert.Equal(first.engine.cardsCardToDeckIndex(cardIndex), second.engine.cardsCardToDeckIndex(cardIndex));
   }
   again.cardTableTick();
   Assert.Equal("Cribbage - you 60, computer 60, goal 121", again.Text);
   // Reads the game's private fields by name.
   Assert.Equal(1, second.field<int>("cribbageCurPic"));
   Assert.True(second.field<bool>("cribbagePlayersTurn"));
}

[Fact]
public void aCardThatCannotBePlayedFollowsTheDragAndGoesBackOnRelease() {
   testTable table    = new testTable();
   cardTable window   = open(table, savePath());
   window.cardTableTick();
   window.cardTableTick();
   byte cardIndex     = table.at(0, 25);
   int[] xy           = table.pixel(cardIndex);
   window.cardTablePress(xy[0], xy[1], 0);
   Assert.Equal(new byte[] { cardIndex, 127 }, table.engine.cardsGetDragCards());
   // The card is dragged away, yet after release it is back at 0, 25.
   window.cardTableDrag(xy[0] + 100, xy[1] + 200);
   window.cardTableDrop(xy[0] + 100, xy[1] + 200);
   Assert.Null(table.engine.cardsGetDragCards());
   Assert.Equal(new[] { 0, 25, 0 }, table.where(cardIndex));
}

[Fact]
public void aWonGameIsFollowedByANewDealAndTheTitleShowsScoresAndGoal() {
   testTable table    = new testTable();
   cardTable window   = open(table, savePath());
   table.layTable(new byte[] { testTable.card(8, 3) }, new byte[] { testTable.card(13, 1) },
                  new byte[] { testTable.card(7, 0) }, new bool[] { false }, testTable.card(1, 2), new byte[0]);
   // Starting at 119 for you, one press brings the title to 121, the goal.
   table.restore(119, 50, new bool[] { false }, 1, 0, 0, true, true);
   window.cardTablePress(table.pixel(testTable.card(8, 3))[0], table.pixel(testTable.card(8, 3))[1], 0);
   window.cardTableTick();
   Assert.Equal("Cribbage - you 121, computer 50, goal 121", window.Text);
   // A press anywhere, then two ticks, start a new deal with both scores back to 0 and the goal
   // kept.
   window.cardTablePress(0, 0, 0);
   window.cardTableTick();
   window.cardTableTick();
   Assert.Equal("Cribbage - you 0, computer 0, goal 121", window.Text);
}
}
