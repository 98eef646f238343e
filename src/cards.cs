using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using tools.common;

namespace solitaire.engine {

/// <summary>
/// The card engine: where each of the 52 cards lies, which way it faces, the stacking order, the
/// places, the peg board and the undo history, and the drawing of all of them. Positions are board
/// points, the top-left corners of cards, in the units of cardsSetBoardSize.
/// </summary>
internal class cards {

private const int CARDS_NUM                   = 52;
private const int CARDS_NUM_PLACES            = 104;
private const int CARDS_NO_CARD               = 127;
private const int CARDS_WIDTH                 = 64;
private const int CARDS_HEIGHT                = 90;
private const int CARDS_MARGIN                = 8;
private const int CARDS_FLAG_FLIP             = 4;
private const int CARDS_UNDO_DROP             = 999;
/// <summary>
/// A table is five values a card (x, y, z, face up, hilite), the deck order and the four pegs;
/// an undo snapshot adds the game's two values after it.
/// </summary>
private const int CARDS_TABLE_SIZE            = CARDS_NUM * 5 + CARDS_NUM + 4;
private const int CARDS_PEG_HOLES             = 40;

private static readonly string[] cardsRankText = { "", "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
private static readonly string[] cardsSuitText = { "\u2663", "\u2666", "\u2665", "\u2660" };
/// <summary>
/// Made once, in board units: the board's scale turns them to the window's size.
/// </summary>
private static readonly Font cardsCornerFont  = new Font(FontFamily.GenericSansSerif, 13, FontStyle.Bold, GraphicsUnit.Pixel);
private static readonly Font cardsCentreFont  = new Font(FontFamily.GenericSansSerif, 30, FontStyle.Regular, GraphicsUnit.Pixel);

private int[]           cardsX                        = new int[CARDS_NUM];
private int[]           cardsY                        = new int[CARDS_NUM];
private int[]           cardsZ                        = new int[CARDS_NUM];
private bool[]          cardsFaceUp                   = new bool[CARDS_NUM];
private bool[]          cardsHilite                   = new bool[CARDS_NUM];
/// <summary>
/// cardsDeck[d] is the card at deck index d; deck index 51 lies on top.
/// </summary>
private byte[]          cardsDeck                     = new byte[CARDS_NUM];
/// <summary>
/// The player's front and back peg, then the computer's.
/// </summary>
private int[]           cardsPegs                     = new int[4];

private int[]           cardsPlaceX                   = new int[CARDS_NUM_PLACES];
private int[]           cardsPlaceY                   = new int[CARDS_NUM_PLACES];
private int[]           cardsPlaceZ                   = new int[CARDS_NUM_PLACES];
private int[]           cardsPlaceType                = new int[CARDS_NUM_PLACES];
private bool[]          cardsPlaceVisible             = new bool[CARDS_NUM_PLACES];
private int[]           cardsPlaceAngle               = new int[CARDS_NUM_PLACES * 3];
private byte[]          cardsPlaceBuild               = new byte[CARDS_NUM_PLACES];

private int[]           cardsBoardSize                = { 504, 350, 504, 350 };
private int             cardsWindowWidth              = 504;
private int             cardsWindowHeight             = 350;
private float           cardsScale                    = 1.0f;
private float           cardsOffsetX;
private float           cardsOffsetY;

private List<int[]>     cardsUndoList                 = new List<int[]>();
private byte[]          cardsDragList;
private int[]           cardsDragStart                = new int[2];
private int[]           cardsDragNow                  = new int[2];
private Random          cardsRand                     = new Random();

public cards() {
   for ( int i = 0; i < CARDS_NUM; i++ )
      cardsDeck[i]   = (byte)i;
}

public byte cardsIndexToSuit(byte card) {
   return card < CARDS_NUM ? (byte)( card / 13 ) : (byte)0;
}

/// <summary>
/// 1 is the ace, 11 the jack, 12 the queen and 13 the king; no card gives 0.
/// </summary>
public byte cardsIndexToRank(byte card) {
   return card < CARDS_NUM ? (byte)( card % 13 + 1 ) : (byte)0;
}

public byte cardsCardToDeckIndex(byte card) {
   int index         = card < CARDS_NUM ? Array.IndexOf(cardsDeck, card) : -1;
   return index < 0 ? (byte)CARDS_NO_CARD : (byte)index;
}

public byte cardsDeckToCardIndex(byte deckIndex) {
   return deckIndex < CARDS_NUM ? cardsDeck[deckIndex] : (byte)CARDS_NO_CARD;
}

/// <summary>
/// Moves the card at deck index from to deck index to; 52 means the top.
/// </summary>
public void cardsMoveCardInDeck(int from, int to) {
   if ( from < 0 || from >= CARDS_NUM )
      return;
   List<byte> deck   = new List<byte>(cardsDeck);
   byte card         = deck[from];
   deck.RemoveAt(from);
   deck.Insert(Math.Max(0, Math.Min(to > from ? to - 1 : to, deck.Count)), card);
   deck.CopyTo(cardsDeck);
}

/// <summary>
/// Lays the card at the board point and on top of the deck order; flag 4 also turns it over.
/// </summary>
public void cardsSetCardPosition(int z, int x, int y, byte card, int flags) {
   if ( card >= CARDS_NUM )
      return;
   cardsX[card]      = x;
   cardsY[card]      = y;
   cardsZ[card]      = z;
   if ( ( flags & CARDS_FLAG_FLIP ) != 0 )
      cardsFaceUp[card] = !cardsFaceUp[card];
   cardsMoveCardInDeck(cardsCardToDeckIndex(card), CARDS_NUM);
}

/// <summary>
/// Writes x and y, and z where the array has room; no card writes nothing.
/// </summary>
public void cardsGetCardPosition(int[] xy, byte card, int flags) {
   if ( card >= CARDS_NUM )
      return;
   xy[0]             = cardsX[card];
   xy[1]             = cardsY[card];
   if ( xy.Length > 2 )
      xy[2]          = cardsZ[card];
}

public bool cardsGetCardFaceDir(byte card) {
   return card < CARDS_NUM && cardsFaceUp[card];
}

public void cardsSetCardFaceDir(bool faceUp, byte card, int flags) {
   if ( card < CARDS_NUM )
      cardsFaceUp[card] = faceUp;
}

public bool cardsGetCardHilite(byte card) {
   return card < CARDS_NUM && cardsHilite[card];
}

public void cardsSetCardHilite(bool on, byte card) {
   if ( card < CARDS_NUM )
      cardsHilite[card] = on;
}

/// <summary>
/// Every card to (x, y), face down and plain, in a random deck order; the undo history is
/// emptied. One deck is all the engine holds, so numDecks is not read.
/// </summary>
public void cardsShuffleDeck(int x, int y, int numDecks) {
   for ( int i = 0; i < CARDS_NUM; i++ ) {
      cardsX[i]      = x;
      cardsY[i]      = y;
      cardsZ[i]      = 0;
      cardsFaceUp[i] = false;
      cardsHilite[i] = false;
      cardsDeck[i]   = (byte)i;
   }
   cardsShuffleDeckPortion(cardsDeck);
   cardsUndoList.Clear();
}

/// <summary>
/// Shuffles in place the cards of a list that ends at 127 or at the array's end.
/// </summary>
public void cardsShuffleDeckPortion(byte[] list) {
   int count         = 0;
   while ( count < list.Length && list[count] != CARDS_NO_CARD )
      count++;
   for ( int i = count - 1; i > 0; i-- ) {
      int j          = cardsRandom(0, i);
      byte temp      = list[i];
      list[i]        = list[j];
      list[j]        = temp;
   }
}

/// <summary>
/// A random number from lo to hi, both included.
/// </summary>
public int cardsRandom(int lo, int hi) {
   return cardsRand.Next(lo, hi + 1);
}

/// <summary>
/// The board in board units, for an upright window and for a wide one.
/// </summary>
public void cardsSetBoardSize(int width, int height, int wideWidth, int wideHeight) {
   cardsBoardSize[0] = width;
   cardsBoardSize[1] = height;
   cardsBoardSize[2] = wideWidth;
   cardsBoardSize[3] = wideHeight;
   cardsSetWindowSize(cardsWindowWidth, cardsWindowHeight);
}

/// <summary>
/// Scales the board, with a margin round it, to fit the window's pixels, keeping its shape, and
/// centres it.
/// </summary>
public void cardsSetWindowSize(int width, int height) {
   cardsWindowWidth  = width;
   cardsWindowHeight = height;
   int wide          = width >= height ? 2 : 0;
   int boardWidth    = cardsBoardSize[wide];
   int boardHeight   = cardsBoardSize[wide + 1];
   cardsScale        = Math.Min((float)width / ( boardWidth + 2 * CARDS_MARGIN ),
                                (float)height / ( boardHeight + 2 * CARDS_MARGIN ));
   if ( cardsScale <= 0 )
      cardsScale     = 0.01f;
   cardsOffsetX      = ( width - boardWidth * cardsScale ) / 2;
   cardsOffsetY      = ( height - boardHeight * cardsScale ) / 2;
}

public void cardsGetBackgroundSize(int[] wh) {
   int wide          = cardsWindowWidth >= cardsWindowHeight ? 2 : 0;
   wh[0]             = cardsBoardSize[wide];
   wh[1]             = cardsBoardSize[wide + 1];
}

public void cardsGetCardSize(int[] wh) {
   wh[0]             = CARDS_WIDTH;
   wh[1]             = CARDS_HEIGHT;
}

public void cardsGetMarginSize(int[] wh) {
   wh[0]             = wh[1] = CARDS_MARGIN;
}

/// <summary>
/// A board point to the board's scale in pixels, before it is placed in the window.
/// </summary>
public void cardsGridToRealPosition(int[] xyz) {
   xyz[0]            = (int)Math.Round(xyz[0] * cardsScale);
   xyz[1]            = (int)Math.Round(xyz[1] * cardsScale);
}

/// <summary>
/// A point of cardsGridToRealPosition to the window pixel where the engine draws it.
/// </summary>
public void cards3DPointTo2D(int[] xyz) {
   xyz[0]            = (int)Math.Round(xyz[0] + cardsOffsetX);
   xyz[1]            = (int)Math.Round(xyz[1] + cardsOffsetY);
}

/// <summary>
/// The deck index of the top card under a window pixel, or 127.
/// </summary>
public byte cardsPointToDeckIndex(int px, int py) {
   float x           = ( px - cardsOffsetX ) / cardsScale;
   float y           = ( py - cardsOffsetY ) / cardsScale;
   for ( int i = CARDS_NUM - 1; i >= 0; i-- ) {
      byte card      = cardsDeck[i];
      if ( x >= cardsX[card] && x < cardsX[card] + CARDS_WIDTH &&
           y >= cardsY[card] && y < cardsY[card] + CARDS_HEIGHT )
         return (byte)i;
   }
   return CARDS_NO_CARD;
}

public void cardsSetPlacePosition(int x, int y, int z, byte place) {
   if ( place >= CARDS_NUM_PLACES )
      return;
   cardsPlaceX[place] = x;
   cardsPlaceY[place] = y;
   cardsPlaceZ[place] = z;
}

/// <summary>
/// Type 0 is an empty card outline; 10 shows the peg board and 11 shows it faded.
/// </summary>
public void cardsSetPlaceType(int type, byte place) {
   if ( place < CARDS_NUM_PLACES )
      cardsPlaceType[place] = type;
}

public void cardsSetPlaceVisible(bool on, byte place) {
   if ( place < CARDS_NUM_PLACES )
      cardsPlaceVisible[place] = on;
}

/// <summary>
/// Held and saved with the place; the table is drawn flat, so no angle turns it.
/// </summary>
public void cardsSetPlaceAngle(int x, int y, int z, byte place) {
   if ( place >= CARDS_NUM_PLACES )
      return;
   cardsPlaceAngle[place * 3]     = x;
   cardsPlaceAngle[place * 3 + 1] = y;
   cardsPlaceAngle[place * 3 + 2] = z;
}

/// <summary>
/// Held and saved with the place: the card a pile at the place is built on, 127 for none.
/// </summary>
public void cardsSetPlaceBuild(byte card, byte place) {
   if ( place < CARDS_NUM_PLACES )
      cardsPlaceBuild[place] = card;
}

/// <summary>
/// Moves a side's front peg to a new score, and the back peg to where the front one was; with
/// append only the front peg moves. A lower score, as in a new game, sets both pegs.
/// </summary>
public void cardsSetCribbageScore(byte score, bool computer, bool append) {
   int front         = computer ? 2 : 0;
   if ( score == cardsPegs[front] )
      return;
   if ( score < cardsPegs[front] )
      cardsPegs[front + 1] = score;
   else if ( append == false )
      cardsPegs[front + 1] = cardsPegs[front];
   cardsPegs[front]  = score;
}

private int[] cardsGetTable() {
   int[] table       = new int[CARDS_TABLE_SIZE + 2];
   for ( int i = 0; i < CARDS_NUM; i++ ) {
      table[i * 5]     = cardsX[i];
      table[i * 5 + 1] = cardsY[i];
      table[i * 5 + 2] = cardsZ[i];
      table[i * 5 + 3] = cardsFaceUp[i] ? 1 : 0;
      table[i * 5 + 4] = cardsHilite[i] ? 1 : 0;
      table[CARDS_NUM * 5 + i] = cardsDeck[i];
   }
   Array.Copy(cardsPegs, 0, table, CARDS_NUM * 6, 4);
   return table;
}

private void cardsSetTable(int[] table) {
   for ( int i = 0; i < CARDS_NUM; i++ ) {
      cardsX[i]      = table[i * 5];
      cardsY[i]      = table[i * 5 + 1];
      cardsZ[i]      = table[i * 5 + 2];
      cardsFaceUp[i] = table[i * 5 + 3] != 0;
      cardsHilite[i] = table[i * 5 + 4] != 0;
      cardsDeck[i]   = (byte)table[CARDS_NUM * 5 + i];
   }
   Array.Copy(table, CARDS_NUM * 6, cardsPegs, 0, 4);
}

private bool cardsSameTable(int[] table, int[] other) {
   for ( int i = 0; i < CARDS_TABLE_SIZE; i++ ) {
      if ( table[i] != other[i] )
         return false;
   }
   return true;
}

/// <summary>
/// Records a snapshot of the table with the game's two values; 999, 999 instead drops the newest
/// snapshot, so that the next one stands for both steps.
/// </summary>
public void cardsMakeUndo(int userData1, int userData2) {
   if ( userData1 == CARDS_UNDO_DROP && userData2 == CARDS_UNDO_DROP ) {
      if ( cardsUndoList.Count > 0 )
         cardsUndoList.RemoveAt(cardsUndoList.Count - 1);
      return;
   }
   int[] table       = cardsGetTable();
   table[CARDS_TABLE_SIZE]     = userData1;
   table[CARDS_TABLE_SIZE + 1] = userData2;
   cardsUndoList.Add(table);
}

/// <summary>
/// Goes back to the newest snapshot that differs from the table now, drops those above it and
/// writes its game values to userData. False, and nothing changes, when there is none.
/// </summary>
public bool cardsUndo(int[] userData) {
   int[] now         = cardsGetTable();
   int i             = cardsUndoList.Count - 1;
   while ( i >= 0 && cardsSameTable(cardsUndoList[i], now) )
      i--;
   if ( i < 0 )
      return false;
   cardsSetTable(cardsUndoList[i]);
   userData[0]       = cardsUndoList[i][CARDS_TABLE_SIZE];
   userData[1]       = cardsUndoList[i][CARDS_TABLE_SIZE + 1];
   cardsUndoList.RemoveRange(i + 1, cardsUndoList.Count - i - 1);
   return true;
}

/// <summary>
/// Writes the board size, the table and the places; cardsRestore reads them in the same order.
/// </summary>
public void cardsSave(prefsStream prefs) {
   int i;
   for ( i = 0; i < 4; i++ )
      prefs.writeInt32(null, cardsBoardSize[i]);
   foreach ( int value in cardsGetTable() )
      prefs.writeInt32(null, value);
   for ( i = 0; i < CARDS_NUM_PLACES; i++ ) {
      prefs.writeInt32(null, cardsPlaceX[i]);
      prefs.writeInt32(null, cardsPlaceY[i]);
      prefs.writeInt32(null, cardsPlaceZ[i]);
      prefs.writeInt32(null, cardsPlaceType[i]);
      prefs.writeBoolean(null, cardsPlaceVisible[i]);
      prefs.writeInt32(null, cardsPlaceAngle[i * 3]);
      prefs.writeInt32(null, cardsPlaceAngle[i * 3 + 1]);
      prefs.writeInt32(null, cardsPlaceAngle[i * 3 + 2]);
      prefs.writeByte(null, cardsPlaceBuild[i]);
   }
}

public void cardsRestore(prefsStream prefs) {
   int i;
   for ( i = 0; i < 4; i++ )
      cardsBoardSize[i] = prefs.readInt32(null, cardsBoardSize[i]);
   int[] table       = cardsGetTable();
   for ( i = 0; i < table.Length; i++ )
      table[i]       = prefs.readInt32(null, table[i]);
   cardsSetTable(table);
   for ( i = 0; i < CARDS_NUM_PLACES; i++ ) {
      cardsPlaceX[i]       = prefs.readInt32(null, 0);
      cardsPlaceY[i]       = prefs.readInt32(null, 0);
      cardsPlaceZ[i]       = prefs.readInt32(null, 0);
      cardsPlaceType[i]    = prefs.readInt32(null, 0);
      cardsPlaceVisible[i] = prefs.readBoolean(null, false);
      cardsPlaceAngle[i * 3]     = prefs.readInt32(null, 0);
      cardsPlaceAngle[i * 3 + 1] = prefs.readInt32(null, 0);
      cardsPlaceAngle[i * 3 + 2] = prefs.readInt32(null, 0);
      cardsPlaceBuild[i]   = prefs.readByte(null, CARDS_NO_CARD);
   }
   cardsUndoList.Clear();
   cardsSetWindowSize(cardsWindowWidth, cardsWindowHeight);
}

/// <summary>
/// The listed cards, ending at 127, follow the pointer from window pixel (x, y) until the program
/// drops them. The game's other values do not change how they are dragged.
/// </summary>
public void cardsAnimateCards(byte[] list, int time, int x, int y, int type, bool raise, bool playable) {
   int count         = 0;
   while ( count < list.Length && list[count] != CARDS_NO_CARD )
      count++;
   cardsDragList     = new byte[count + 1];
   Array.Copy(list, cardsDragList, count);
   cardsDragList[count] = CARDS_NO_CARD;
   cardsDragStart[0] = cardsDragNow[0] = x;
   cardsDragStart[1] = cardsDragNow[1] = y;
}

/// <summary>
/// The cards being dragged, ending at 127, or null.
/// </summary>
public byte[] cardsGetDragCards() {
   return cardsDragList;
}

public void cardsDragCards(int x, int y) {
   cardsDragNow[0]   = x;
   cardsDragNow[1]   = y;
}

/// <summary>
/// Ends the drag. With a board point the first card is laid there and the others keep their
/// places beside it; without one, or where they already lie, the cards stay as they were.
/// </summary>
public void cardsDropCards(int[] moveXY) {
   byte[] list       = cardsDragList;
   cardsDragList     = null;
   if ( list == null || list[0] >= CARDS_NUM || moveXY == null )
      return;
   int dx            = moveXY[0] - cardsX[list[0]];
   int dy            = moveXY[1] - cardsY[list[0]];
   if ( dx == 0 && dy == 0 )
      return;
   for ( int i = 0; list[i] != CARDS_NO_CARD; i++ )
      cardsSetCardPosition(cardsZ[list[i]], cardsX[list[i]] + dx, cardsY[list[i]] + dy, list[i], 0);
}

/// <summary>
/// Draws the table, the visible places and the peg board, then the cards bottom to top, and the
/// dragged cards last, where the pointer has taken them.
/// </summary>
public void cardsDraw(render renderEngine) {
   Graphics gl       = renderEngine.renderGL;
   int i;
   gl.ResetTransform();
   gl.Clear(Color.FromArgb(0, 100, 45));
   gl.TranslateTransform(cardsOffsetX, cardsOffsetY);
   gl.ScaleTransform(cardsScale, cardsScale);
   for ( i = 0; i < CARDS_NUM_PLACES; i++ ) {
      if ( cardsPlaceVisible[i] == false )
         continue;
      if ( cardsPlaceType[i] == 0 ) {
         using ( GraphicsPath path = cardsCardPath(cardsPlaceX[i], cardsPlaceY[i]) )
         using ( Pen pen = new Pen(Color.FromArgb(128, 255, 255, 255), 1.5f) )
            gl.DrawPath(pen, path);
      }
      else if ( cardsPlaceType[i] == 10 || cardsPlaceType[i] == 11 )
         cardsDrawPegBoard(gl, cardsPlaceX[i], cardsPlaceY[i], cardsPlaceType[i] == 11 ? 64 : 255);
   }
   for ( i = 0; i < CARDS_NUM; i++ ) {
      byte card      = cardsDeck[i];
      if ( cardsDragList == null || Array.IndexOf(cardsDragList, card) < 0 )
         cardsDrawCard(gl, card, cardsX[card], cardsY[card]);
   }
   if ( cardsDragList != null ) {
      float dx       = ( cardsDragNow[0] - cardsDragStart[0] ) / cardsScale;
      float dy       = ( cardsDragNow[1] - cardsDragStart[1] ) / cardsScale;
      for ( i = 0; cardsDragList[i] != CARDS_NO_CARD; i++ )
         cardsDrawCard(gl, cardsDragList[i], cardsX[cardsDragList[i]] + dx, cardsY[cardsDragList[i]] + dy);
   }
   gl.ResetTransform();
}

private GraphicsPath cardsCardPath(float x, float y) {
   GraphicsPath path = new GraphicsPath();
   float round       = 10;
   path.AddArc(x, y, round, round, 180, 90);
   path.AddArc(x + CARDS_WIDTH - round, y, round, round, 270, 90);
   path.AddArc(x + CARDS_WIDTH - round, y + CARDS_HEIGHT - round, round, round, 0, 90);
   path.AddArc(x, y + CARDS_HEIGHT - round, round, round, 90, 90);
   path.CloseFigure();
   return path;
}

/// <summary>
/// A face shows its rank and suit in the top-left corner, diamonds and hearts in red; a back is
/// cross-hatched; a hilited card is dimmed.
/// </summary>
private void cardsDrawCard(Graphics gl, byte card, float x, float y) {
   using ( GraphicsPath path = cardsCardPath(x, y) ) {
      gl.FillPath(Brushes.White, path);
      if ( cardsFaceUp[card] ) {
         byte suit   = cardsIndexToSuit(card);
         Color color = suit == 1 || suit == 2 ? Color.FromArgb(200, 0, 0) : Color.Black;
         using ( SolidBrush brush = new SolidBrush(color) ) {
            gl.DrawString(cardsRankText[cardsIndexToRank(card)], cardsCornerFont, brush, x + 1, y + 2);
            gl.DrawString(cardsSuitText[suit], cardsCornerFont, brush, x + 2, y + 17);
            gl.DrawString(cardsSuitText[suit], cardsCentreFont, brush, x + 22, y + 30);
         }
      }
      else {
         using ( HatchBrush back = new HatchBrush(HatchStyle.DiagonalCross, Color.FromArgb(130, 160, 230), Color.FromArgb(30, 60, 160)) )
            gl.FillRectangle(back, x + 4, y + 4, CARDS_WIDTH - 8, CARDS_HEIGHT - 8);
      }
      gl.DrawPath(Pens.Gray, path);
      if ( cardsHilite[card] ) {
         using ( SolidBrush dim = new SolidBrush(Color.FromArgb(110, 0, 0, 0)) )
            gl.FillPath(dim, path);
      }
   }
}

/// <summary>
/// A score's hole on the peg board: three rows of 40 for each side, the computer's above, with a
/// start hole before the first row and the 121st after the last.
/// </summary>
private PointF cardsPegPoint(int score, bool computer) {
   int row           = 0;
   int column        = -1;
   if ( score >= 121 ) {
      row            = 2;
      column         = CARDS_PEG_HOLES;
   }
   else if ( score > 0 ) {
      row            = ( score - 1 ) / CARDS_PEG_HOLES;
      column         = ( score - 1 ) % CARDS_PEG_HOLES;
   }
   return new PointF(8 + column * 3.1f, ( computer ? 12 : 56 ) + row * 11);
}

private void cardsDrawPegBoard(Graphics gl, float x, float y, int alpha) {
   int side, score;
   using ( SolidBrush wood = new SolidBrush(Color.FromArgb(alpha, 160, 110, 60)) )
   using ( SolidBrush hole = new SolidBrush(Color.FromArgb(alpha, 60, 35, 15)) ) {
      gl.FillRectangle(wood, x, y, CARDS_WIDTH * 2 + CARDS_MARGIN, CARDS_HEIGHT);
      for ( side = 0; side < 2; side++ ) {
         for ( score = 0; score <= 121; score++ ) {
            PointF point = cardsPegPoint(score, side == 1);
            gl.FillEllipse(hole, x + point.X - 0.8f, y + point.Y - 0.8f, 1.6f, 1.6f);
         }
         Color color = side == 0 ? Color.FromArgb(alpha, 0, 0, 180) : Color.FromArgb(alpha, 180, 0, 0);
         using ( SolidBrush peg = new SolidBrush(color) ) {
            for ( int i = 1; i >= 0; i-- ) {
               PointF point = cardsPegPoint(cardsPegs[side * 2 + i], side == 1);
               gl.FillEllipse(peg, x + point.X - 2.5f, y + point.Y - 2.5f, 5, 5);
            }
         }
      }
   }
}
}
}
