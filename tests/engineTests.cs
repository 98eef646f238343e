/*
 * Checks the card engine on its own: deck order and face bits, hit testing, undo markers, and a
 * save read back into a fresh engine.
 */
using System.IO;
using Xunit;
using tools.common;
using solitaire.engine;

/// <summary>
/// The rules of the card engine that the game's piles, undo and save rest on.
/// </summary>
public class engineTests {

/// <summary>
/// The deck is laid at 432,125, the stock point that the undo test finds card 4 back at.
/// </summary>
private static cards dealt() {
   cards engine       = new cards();
   engine.cardsSetWindowSize(504, 350);
   engine.cardsShuffleDeck(432, 125, 1);
   return engine;
}

[Fact]
public void aMovedCardBecomesTheTopOfItsPileAndTheFlipBitTurnsIt() {
   cards engine       = dealt();
   // Setting a position lifts the card to the top of the deck, so card 9, set last, sits in slot
   // 51; flag 6 leaves card 5 face up and flag 2 leaves card 9 face down.
   engine.cardsSetCardPosition(0, 0, 125, 5, 6);
   engine.cardsSetCardPosition(0, 0, 125, 9, 2);
   Assert.Equal(9, engine.cardsDeckToCardIndex(51));
   Assert.Equal(5, engine.cardsDeckToCardIndex(50));
   Assert.True(engine.cardsGetCardFaceDir(5));
   Assert.False(engine.cardsGetCardFaceDir(9));
   engine.cardsMoveCardInDeck(50, 52);
   Assert.Equal(5, engine.cardsDeckToCardIndex(51));
   // A card index is suit times 13 plus rank minus 1, so 43 = 3 * 13 + 5 - 1.
   Assert.Equal(new byte[] { 3, 5 }, new[] { engine.cardsIndexToSuit(43), engine.cardsIndexToRank(43) });
   Assert.Equal(new byte[] { 0, 0 }, new[] { engine.cardsIndexToSuit(127), engine.cardsIndexToRank(127) });
}

[Fact]
public void theHitTestPicksTheTopCardUnderAPixel() {
   cards engine       = dealt();
   engine.cardsSetCardPosition(0, 0, 125, 7, 0);
   engine.cardsSetCardPosition(0, 21, 125, 8, 0);
   int[] xy           = { 30, 150, 0 };
   engine.cardsGridToRealPosition(xy);
   engine.cards3DPointTo2D(xy);
   // Card 8 lies 21 grid units right of card 7 and was set later, so the point over both hits 8,
   // 20 pixels left hits only 7, and 200 pixels right hits nothing, which gives 127.
   Assert.Equal(8, engine.cardsDeckToCardIndex(engine.cardsPointToDeckIndex(xy[0], xy[1])));
   Assert.Equal(7, engine.cardsDeckToCardIndex(engine.cardsPointToDeckIndex(xy[0] - 20, xy[1])));
   Assert.Equal(127, engine.cardsPointToDeckIndex(xy[0] + 200, xy[1]));
}

[Fact]
public void undoGoesBackOneStepAnd999FoldsTwoStepsIntoOne() {
   cards engine       = dealt();
   int[] userData     = new int[2];
   engine.cardsMakeUndo(1, 10);
   engine.cardsSetCardPosition(0, 0, 225, 3, 6);
   engine.cardsMakeUndo(2, 20);
   engine.cardsSetCardPosition(0, 72, 225, 4, 6);
   engine.cardsMakeUndo(999, 999);
   engine.cardsSetCribbageScore(5, false, false);
   engine.cardsMakeUndo(3, 30);
   // One undo answers the first marker's 1,10 and also puts card 4 back on the stock and card 3
   // face down; a second undo has nothing left.
   Assert.True(engine.cardsUndo(userData));
   Assert.Equal(new[] { 1, 10 }, userData);
   int[] xy           = new int[2];
   engine.cardsGetCardPosition(xy, 4, 0);
   Assert.Equal(new[] { 432, 125 }, xy);
   Assert.False(engine.cardsGetCardFaceDir(3));
   Assert.False(engine.cardsUndo(userData));
}

[Fact]
public void aSaveReadBackGivesTheSameTable() {
   cards engine       = dealt();
   engine.cardsSetCardPosition(0, 0, 225, 12, 6);
   engine.cardsSetCardHilite(true, 12);
   engine.cardsSetPlacePosition(288, 25, 0, 102);
   engine.cardsSetPlaceType(10, 102);
   engine.cardsSetPlaceVisible(true, 102);
   engine.cardsSetCribbageScore(7, true, false);
   MemoryStream data  = new MemoryStream();
   engine.cardsSave(new prefsStream(data));
   cards again        = new cards();
   data.Position      = 0;
   again.cardsRestore(new prefsStream(data));
   MemoryStream copy  = new MemoryStream();
   again.cardsSave(new prefsStream(copy));
   Assert.Equal(data.ToArray(), copy.ToArray());
   Assert.True(again.cardsGetCardHilite(12));
   // The restore has read the whole save, so a further read meets the end and gives the default
   // -1.
   Assert.Equal(-1, new prefsStream(data).readInt32(null, -1));
}
}
