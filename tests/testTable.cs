using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using tools.common;
using solitaire.engine;
using solitaire.games;

/// <summary>
/// The game on the card engine, joined as the program joins them, with the board spots of
/// cribbage.cs and the calls the tests share.
/// </summary>
internal class testTable {

public const int WASTE_Y                      = 125;
public const int STOCK_X                      = 432;

public cards            engine                        = new cards();
public render           surface                       = new render();
public cribbage         game;
public int              time;

public testTable() {
   game               = new cribbage(new appStrings(), engine);
   engine.cardsSetWindowSize(800, 540);
   surface.renderSetSize(800, 540);
}

public static byte card(int rank, int suit) {
   return (byte)( suit * 13 + rank - 1 );
}

public gameProc send(gameProc command) {
   game.cribbageMain(command, time);
   return command;
}

public gameProc send(int action) {
   gameProc command   = new gameProc();
   command.action     = action;
   return send(command);
}

public gameProc newGame(int variation) {
   gameProc command   = new gameProc();
   command.action     = 1;
   command.variation  = variation;
   return send(command);
}

public gameProc tick(int ticks = 1) {
   gameProc command   = null;
   for ( int i = 0; i < ticks; i++ ) {
      time++;
      command         = send(4);
   }
   return command;
}

public gameProc clickAt(int x, int y) {
   gameProc command   = new gameProc();
   command.action     = 8;
   command.x          = x;
   command.y          = y;
   return send(command);
}

/// <summary>
/// A click on the card, at the window pixel where the engine draws it.
/// </summary>
public gameProc click(byte cardIndex) {
   int[] xy           = pixel(cardIndex);
   return clickAt(xy[0], xy[1]);
}

/// <summary>
/// A window pixel on the card's left edge, where the cards of the waste row show.
/// </summary>
public int[] pixel(byte cardIndex) {
   int[] xy           = where(cardIndex);
   engine.cardsGridToRealPosition(xy);
   engine.cards3DPointTo2D(xy);
   xy[0]             += 8;
   xy[1]             += 40;
   return xy;
}

/// <summary>
/// The undo of the program: the engine goes back a step and hands the game its values. False when
/// there was nothing to go back to.
/// </summary>
public bool undo() {
   int[] userData     = new int[2];
   if ( engine.cardsUndo(userData) == false )
      return false;
   gameProc command   = new gameProc();
   command.action     = 9;
   command.userData1  = userData[0];
   command.userData2  = userData[1];
   send(command);
   return true;
}

public int[] where(byte cardIndex) {
   int[] xy           = new int[3];
   engine.cardsGetCardPosition(xy, cardIndex, 0);
   return xy;
}

/// <summary>
/// The top card at a board point, or 127.
/// </summary>
public byte at(int x, int y) {
   byte top           = 127;
   for ( byte deck = 0; deck < 52; deck++ ) {
      int[] xy        = where(engine.cardsDeckToCardIndex(deck));
      if ( xy[0] == x && xy[1] == y )
         top          = engine.cardsDeckToCardIndex(deck);
   }
   return top;
}

/// <summary>
/// The pixels of a rectangle of the bitmap that are near the colour.
/// </summary>
public static int countColour(Bitmap bitmap, int left, int top, int right, int bottom, Color colour) {
   int count          = 0;
   for ( int x = left; x < right; x++ ) {
      for ( int y = top; y < bottom; y++ ) {
         Color pixel  = bitmap.GetPixel(x, y);
         if ( Math.Abs(pixel.R - colour.R) + Math.Abs(pixel.G - colour.G) + Math.Abs(pixel.B - colour.B) < 60 )
            count++;
      }
   }
   return count;
}

public T field<T>(string name) {
   return (T)typeof(cribbage).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
}

/// <summary>
/// Stacks the deck after a new game so that the deal gives these hands, the non-dealer's first
/// card first, and the starter.
/// </summary>
public void stackDeal(byte[] nonDealer, byte[] dealer, byte starter) {
   byte[] order       = new byte[13];
   for ( int i = 0; i < 6; i++ ) {
      order[i * 2]     = nonDealer[i];
      order[i * 2 + 1] = dealer[i];
   }
   order[12]          = starter;
   for ( int i = 12; i >= 0; i-- )
      engine.cardsMoveCardInDeck(engine.cardsCardToDeckIndex(order[i]), 52);
}

public void lay(byte cardIndex, int x, int y, bool faceUp) {
   engine.cardsSetCardPosition(0, x, y, cardIndex, 0);
   engine.cardsSetCardFaceDir(faceUp, cardIndex, 0);
}

/// <summary>
/// A new game with the player dealing, then this table laid with the engine's own calls: the
/// hands in their columns, the waste row in play order (the player's cards one unit below the
/// row), the starter on the stock and the crib in its place.
/// </summary>
public void layTable(byte[] player, byte[] computer, byte[] waste, bool[] owners, byte starter, byte[] crib) {
   int i;
   newGame(0);
   for ( i = 0; i < player.Length; i++ )
      lay(player[i], 72 * i, 225, true);
   for ( i = 0; i < computer.Length; i++ )
      lay(computer[i], 72 * i, 25, false);
   for ( i = 0; i < waste.Length; i++ )
      lay(waste[i], 21 * i, owners[i] ? WASTE_Y + 1 : WASTE_Y, true);
   foreach ( byte cribCard in crib )
      lay(cribCard, STOCK_X, 225, false);
   lay(starter, STOCK_X, WASTE_Y, true);
}

/// <summary>
/// Restores the game's own state in the order of its save (action 11), then the tick that ends
/// the restore.
/// </summary>
public void restore(int score, int dealerScore, bool[] owners, int cardIndex, int pic, int breakdown,
                    bool playersDeal, bool playersTurn) {
   MemoryStream data  = new MemoryStream();
   prefsStream prefs  = new prefsStream(data);
   prefs.writeInt32(null, score);
   prefs.writeInt32(null, dealerScore);
   for ( int i = 0; i < 4; i++ )
      prefs.writeInt32(null, -1);
   for ( int i = 0; i < 8; i++ )
      prefs.writeBoolean(null, i < owners.Length && owners[i]);
   prefs.writeByte(null, (byte)cardIndex);
   prefs.writeByte(null, (byte)pic);
   for ( int i = 0; i < 10; i++ )
      prefs.writeByte(null, 0);
   prefs.writeByte(null, (byte)breakdown);
   prefs.writeBoolean(null, playersDeal);
   prefs.writeBoolean(null, playersDeal);
   prefs.writeBoolean(null, playersTurn);
   data.Position      = 0;
   gameProc command   = new gameProc();
   command.action     = 11;
   command.prefs      = prefs;
   send(command);
   tick();
}
}
