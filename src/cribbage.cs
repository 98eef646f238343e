/*
 * Plays cribbage between the player and the computer, whose fields and methods are named dealer,
 * on top of the shared cards engine. The host sends every tick, press, undo, save and load through
 * cribbageMain, and cribbage2DDraw draws the scores and messages over the board. Pile contents are
 * read back from the engine's card positions on each query, turned into location codes, with a
 * higher deck index treated as lying on top. A hand runs from shuffle and deal, through the toss
 * of two cards each into the crib and the pegging of eight cards scored one by one in
 * cribbageScoreCard, to three breakdown stages that cribbageAddHandScore scores. After moves,
 * cribbageMakeUndo packs scores, labels and stages into two integers that cribbageDoUndo unpacks,
 * and the same move routines act for the player when cribbageDoingAutoMove is set.
 */
using tools.platform;
using tools.common;
using solitaire.engine;

namespace solitaire.games {

/// <summary>
/// Keeps a whole game in instance fields and holds no card list of its own. cribbage2DDraw must run
/// before any text object is created, since it stores theRender, and every myString constructor
/// call here uses its renderGL.
/// </summary>
internal class cribbage {

private const int CRIBBAGE_SCORE_HEIGHT       = 25;

/// <summary>
/// Pieces of each breakdown line, which newStringOfScoreBreakdown joins as label, cribbageStrX,
/// count, cribbageStrE, points and cribbageStrCR.
/// </summary>
private const string cribbageStrCR            = "\n";
private const string cribbageStrX             = " x ";
private const string cribbageStrE             = " = ";

/// <summary>
/// The player's six deal slots lie at y 225, 72 apart, so slot n is at x 72n and slot 5 at 360.
/// Only four of them become engine places, since two cards per side leave for the crib before play.
/// </summary>
private const int CRIBBAGE_NUM_COLUMNS        = 4;
private const int CRIBBAGE_COLUMN_X           = 0;
private const int CRIBBAGE_COLUMN_Y           = 225;
private const int CRIBBAGE_COLUMN_OFF_X       = 72;
private const int CRIBBAGE_COLUMN_OFF_Y       = 0;

/// <summary>
/// The computer's slots mirror the player's on the row at y 25; cribbageGetCardLocation reports
/// them as 60 plus the slot.
/// </summary>
private const int CRIBBAGE_NUM_DEALER         = 4;
private const int CRIBBAGE_DEALER_X           = 0;
private const int CRIBBAGE_DEALER_Y           = 25;
private const int CRIBBAGE_DEALER_OFF_X       = 72;
private const int CRIBBAGE_DEALER_OFF_Y       = 0;

/// <summary>
/// Played cards start at (0, 125) and each next one goes CRIBBAGE_WASTE_SPACE to the right of the
/// top waste card. Eight cards therefore end at x 147, well left of the stock at 432 that bounds
/// the waste search.
/// </summary>
private const int CRIBBAGE_WASTE_X            = 0;
private const int CRIBBAGE_WASTE_Y            = 125;
private const int CRIBBAGE_WASTE_SPACE        = 21;

/// <summary>
/// Both stock positions are the same point, so the stock stays put whoever deals and
/// cribbageGetStockPos returns (432, 125) either way.
/// </summary>
private const int CRIBBAGE_STOCK1_X           = 432;
private const int CRIBBAGE_STOCK1_Y           = 125;
private const int CRIBBAGE_STOCK2_X           = 432;
private const int CRIBBAGE_STOCK2_Y           = 125;

/// <summary>
/// The crib sits on the dealer's row where a seventh slot would be: (432, 225) when the player
/// deals and (432, 25) otherwise, so it never matches a slot position. CRIBBAGE_CRIB_X and _Y
/// position engine place 102.
/// </summary>
private const int CRIBBAGE_CRIB1_X            = 432;
private const int CRIBBAGE_CRIB1_Y            = 225;
private const int CRIBBAGE_CRIB2_X            = 432;
private const int CRIBBAGE_CRIB2_Y            = 25;
private const int CRIBBAGE_CRIB_X             = 288;
private const int CRIBBAGE_CRIB_Y             = 25;

private const int CRIBBAGE_NUM_CARDS          = 52;

/// <summary>
/// Board size handed to cardsSetBoardSize for both pairs of its arguments.
/// </summary>
private const int CRIBBAGE_GAME_X             = 504;
private const int CRIBBAGE_GAME_Y             = 350;

/// <summary>
/// Values 0 to 5 are what cribbageCurPic holds and draws. Values 6 to 8 are only commands given to
/// cribbageDrawPicMessage and are never stored.
/// </summary>
private const int PIC_NONE                    = 0;
private const int PIC_TOSS_CARDS              = 1;
private const int PIC_DEALER_SAYS_GO          = 2;
private const int PIC_PLAYER_SAYS_GO          = 3;
private const int PIC_YOU_WIN                 = 4;
private const int PIC_YOU_LOSE                = 5;
private const int PIC_REFRESH                 = 6;
private const int PIC_RESET                   = 7;
private const int PIC_DRAW                    = 8;

/// <summary>
/// These constants serve as string indexes and label values.
/// </summary>
private const int SCORE_15                    = 0;
private const int SCORE_2_OF_A_KIND           = 1;
private const int SCORE_3_OF_A_KIND           = 2;
private const int SCORE_4_OF_A_KIND           = 3;
private const int SCORE_SEQUENCE_3            = 4;
private const int SCORE_SEQUENCE_4            = 5;
private const int SCORE_SEQUENCE_5            = 6;
private const int SCORE_SEQUENCE_6            = 7;
private const int SCORE_SEQUENCE_7            = 8;
private const int SCORE_SEQUENCE_8            = 9;
private const int SCORE_FLUSH_4               = 10;
private const int SCORE_FLUSH_5               = 11;
/// <summary>
/// SCORE_JACK_START is the 2 points the dealer gets when the turned starter is a jack.
/// SCORE_JACK_STARTER_SUIT labels the hand count's 1 point per jack matching the starter's suit.
/// </summary>
private const int SCORE_JACK_START            = 12;
private const int SCORE_JACK_STARTER_SUIT     = 13;
/// <summary>
/// The pegging scores for reaching 31 and for the last card of a count that stopped short of 31,
/// worth 2 and 1 in cribbageAddScore.
/// </summary>
private const int SCORE_31                    = 14;
private const int SCORE_LAST_CARD             = 15;
/// <summary>
/// From here on the entries are headings for the total and the breakdown titles; cribbageAddScore
/// maps them to 0 points.
/// </summary>
private const int SCORE_TOTAL                 = 16;
private const int SCORE_PLAYER_HAND           = 17;
private const int SCORE_DEALER_HAND           = 18;
private const int SCORE_PLAYER_CRIB_HAND      = 19;
private const int SCORE_DEALER_CRIB_HAND      = 20;
/// <summary>
/// SCORE_END has the same value as STR_PIC_FIRST, where the message strings begin.
/// </summary>
private const int SCORE_END                   = 21;

/// <summary>
/// String index of PIC_TOSS_CARDS's text. A message n reads string n - 1 + 21, so PIC_YOU_LOSE
/// reads 25, the last index cribbageGetString accepts.
/// </summary>
private const int STR_PIC_FIRST               = 21;

private appStrings      theStrings;
private cards           theCards;
private render          theRender;

/// <summary>
/// Text objects are made on their first draw and then reused through setString and setFontSize.
/// dispose and command 2 free them, while unload only calls trash on them.
/// </summary>
private myString        cribbageMyStrPicMsg;
private myString        cribbageMyStrWaste;
private myString        cribbageMyStrBreakdown;
private myString        cribbageMyStrSubScore;
/// <summary>
/// Slot 0 holds the computer's score text and slot 1 the player's.
/// </summary>
private myString[]      cribbageMyStrScore            = new myString[2];

/// <summary>
/// Filled by cribbageIsGameWon for the host: the player's score measured against 121.
/// </summary>
private int             gameCurScore;
private int             gameMaxScore;

/// <summary>
/// Set by cribbageClick when a card would push the count past 31. Case 8 of cribbageMain returns it
/// once in command.text and then clears it.
/// </summary>
private string          cribbageAlertText;
/// <summary>
/// Tick passed to the latest cribbageMain call; message timing compares against it.
/// </summary>
private int             cribbageCurTicks;

/// <summary>
/// Screen anchors for the count and breakdown text, converted from board positions on every tick in
/// case 4 of cribbageMain.
/// </summary>
private int             cribbageWasteX;
private int             cribbageWasteY;
private int             cribbageBreakdownX;
private int             cribbageBreakdownY;
/// <summary>
/// Points of the player and the computer. Several methods clamp them to 121, which also keeps each
/// within the seven bits it gets in the undo data.
/// </summary>
private int             cribbageScore;
private int             cribbageDealerScore;
/// <summary>
/// Score labels shown beside each total. Each holds the SCORE_ index of a recent pegging score, -1
/// when empty, or -2 after a hand count was added. Only two fit, so a third score in one turn adds
/// points but no label.
/// </summary>
private int             cribbageLastScorePlayer1;
private int             cribbageLastScorePlayer2;
private int             cribbageLastScoreDealer1;
private int             cribbageLastScoreDealer2;
/// <summary>
/// Nonzero while a wait runs: the tick state machine does nothing until cribbageCurTicks reaches
/// it. The player's go message sets it 120 ticks ahead, and any click clears it.
/// </summary>
private int             cribbageWaitTick;
/// <summary>
/// Ticks since the eighth card was played; at 45 the hand goes back to the slots. A click sets it
/// to 9999 so the next tick passes the limit at once.
/// </summary>
private int             cribbageFinishCountdown;
/// <summary>
/// Tick of the last move. An automatic move waits until more than 45 ticks have passed since then.
/// </summary>
private int             cribbageAutoDelayPlayer;
private int             cribbageAutoDelayDealer;
/// <summary>
/// Besides choosing the text, it steers play: the toss stage is recognised by PIC_TOSS_CARDS and
/// the game end by PIC_YOU_WIN and PIC_YOU_LOSE.
/// </summary>
private int             cribbageCurPic;
/// <summary>
/// Number of cards played to the waste this hand, 0 to 8, which is also the next free entry of
/// cribbageCardOwner.
/// </summary>
private byte            cribbageCardIndex;
/// <summary>
/// Counts from the latest cribbageAddHandScore run. The computer's toss search runs it for every
/// candidate keep and overwrites them, and newStringOfScoreBreakdown reads whatever they hold.
/// </summary>
private int             num15;
private int             num2Kind;
private int             num3Kind;
private int             num4Kind;
private int             numSeq3;
private int             numSeq4;
private int             numSeq5;
private int             numFlush4;
private int             numFlush5;
private int             numJackMatch;
/// <summary>
/// Breakdown stage: 0 none, 1 the non-dealer's hand, 2 the dealer's hand, 3 the crib. Each click or
/// auto move goes one step on, and leaving 3 starts the next hand. cribbagePrevBreakdownOn is the
/// stage the current text was built for.
/// </summary>
private byte            cribbageScoreBreakdownOn;
private byte            cribbagePrevBreakdownOn;

/// <summary>
/// 0 during play, 1 while the deal waits, 2 while the computer's toss waits, and 9 for one tick
/// after a load. Any nonzero value blocks clicks and undo snapshots.
/// </summary>
private byte            cribbageNewGame;

/// <summary>
/// Set by a click on the win or lose message; case 4 then clears the message and lets the result
/// reach the host.
/// </summary>
private bool            cribbageEndTheGame;
private bool            cribbageEasy;
/// <summary>
/// Flipped by every cribbageInitGame, so the first dealer alternates between games.
/// </summary>
private bool            cribbagePlayerStarts;
/// <summary>
/// Picks the crib's side, who gets the first dealt card, who pegs first and which titles the
/// breakdown shows. It flips after each crib breakdown.
/// </summary>
private bool            cribbagePlayersDeal;
private bool            cribbagePlayersTurn;
/// <summary>
/// True only inside cribbageDoAutoMove. While it is set, cribbageBeginPlay and
/// cribbageHaveDealerPlayCard act for the player instead of the computer.
/// </summary>
private bool            cribbageDoingAutoMove;
/// <summary>
/// Set by each undo snapshot and cleared when cribbageAddScore starts a new label set.
/// cribbageEnd31 hands it to the engine together with a check that both labels are used.
/// </summary>
private bool            cribbageAppendPegScore;

/// <summary>
/// Filled from the engine on every cribbageMain call.
/// </summary>
private int[]           gameSizeBack                  = new int[2];
private int[]           gameSizeCard                  = new int[2];
private int[]           gameSizeMarg                  = new int[2];
/// <summary>
/// Visible area as top, left, bottom, right, set by cribbage2DDraw. All font sizes and text
/// positions derive from it.
/// </summary>
private int[]           cribbage2DBounds              = new int[4];

/// <summary>
/// Card lists ended by 127. cribbageBuildCardArray writes a drag pile into it, and the reshuffle
/// uses the first 53 entries.
/// </summary>
private byte[]          cribbageCardArray             = new byte[64];
/// <summary>
/// One entry per card played this hand, in play order: true for the player's cards and false for
/// the computer's.
/// </summary>
private bool[]          cribbageCardOwner             = new bool[8];
/// <summary>
/// One-element out parameter for cribbageCardCanMove.
/// </summary>
private bool[]          cribbageCantDrop              = new bool[1];

/// <summary>
/// RGBA colours; cribbage2DDraw rewrites the alpha of each on every draw.
/// </summary>
private float[]         cribbageColorWhite            = { 1.0f, 1.0f, 1.0f, 1.0f };
private float[]         cribbageColorGreen            = { 0.0f, 0.875f, 0.0f, 1.0f };
private float[]         cribbageColorAmber            = { 0.875f, 0.75f, 0.125f, 1.0f };
private float[]         cribbageColorFrame            = { 0.0f, 0.0f, 0.0f, 1.0f };
private float[]         cribbageColorShadow           = { 0.0f, 0.0f, 0.0f, 0.5f };
private float[]         cribbageColorPegA             = { 0.0f, 0.0f, 0.7f, 1.0f };
private float[]         cribbageColorPegB             = { 0.7f, 0.0f, 0.0f, 1.0f };

/// <summary>
/// Only stores the two engines; theRender stays unset until cribbage2DDraw runs.
/// </summary>
public cribbage(appStrings strings, cards cardsEngine) {
   theStrings    = strings;
   theCards      = cardsEngine;
}

/// <summary>
/// Writes the board position of a player slot into xy. Out-of-range values leave the base point,
/// which is slot 0's position. Example: slot 3 gives (216, 225).
/// </summary>
private void cribbageGetColumnPos(int column, int[] xy) {
   xy[0] = CRIBBAGE_COLUMN_X;
   xy[1] = CRIBBAGE_COLUMN_Y;
   if ( column < 0 || column >= 6 ) 
      return;
   xy[0] += column * CRIBBAGE_COLUMN_OFF_X;
   xy[1] += 0      * CRIBBAGE_COLUMN_OFF_Y;
}

/// <summary>
/// Same for the computer's row: slot 2 gives (144, 25).
/// </summary>
private void cribbageGetDealerPos(int column, int[] xy) {
   xy[0] = CRIBBAGE_DEALER_X;
   xy[1] = CRIBBAGE_DEALER_Y;
   if ( column < 0 || column >= 6 ) 
      return;
   xy[0] += column * CRIBBAGE_DEALER_OFF_X;
   xy[1] += 0      * CRIBBAGE_DEALER_OFF_Y;
}

private void cribbageGetStockPos(int[] xy) {
   if ( cribbagePlayersDeal ) {
      xy[0] = CRIBBAGE_STOCK1_X;
      xy[1] = CRIBBAGE_STOCK1_Y;
   }
   else {
      xy[0] = CRIBBAGE_STOCK2_X;
      xy[1] = CRIBBAGE_STOCK2_Y;
   }
}

private void cribbageGetWastePos(int[] xy) {
   xy[0] = CRIBBAGE_WASTE_X;
   xy[1] = CRIBBAGE_WASTE_Y;
}

/// <summary>
/// The crib follows the deal, so callers must read it again after cribbagePlayersDeal changes, as
/// cribbageDoShuffle and cribbageDoUndo do for place 101.
/// </summary>
private void cribbageGetCribPos(int[] xy) {
   if ( cribbagePlayersDeal ) {
      xy[0] = CRIBBAGE_CRIB1_X;
      xy[1] = CRIBBAGE_CRIB1_Y;
   }
   else {
      xy[0] = CRIBBAGE_CRIB2_X;
      xy[1] = CRIBBAGE_CRIB2_Y;
   }
}

/// <summary>
/// Scans all 52 cards for those in the slot and keeps the highest deck index as the card on top. It
/// returns that card's index, or 127 when the slot is empty or outside 0 to 5. Each call runs every
/// card through cribbageGetCardLocation, so loops that call it repeatedly make many full passes.
/// </summary>
private byte cribbageGetTopColumn(int column) {
   if ( column < 0 || column >= 6 ) 
      return 127;
   byte cur;
   byte i, temp = 127;
   for ( i = 0; i < CRIBBAGE_NUM_CARDS; i++ ) {
      if ( cribbageGetCardLocation(i) == column ) {
         cur = theCards.cardsCardToDeckIndex(i);
         if ( temp == 127 || cur > temp )
            temp = cur;
      }
   }
   if ( temp != 127 )
      temp = theCards.cardsDeckToCardIndex(temp);
   return temp;
}

/// <summary>
/// Same for the computer's row, whose location codes are 60 plus the slot.
/// </summary>
private byte cribbageGetTopDealer(int column) {
   if ( column < 0 || column >= 6 ) 
      return 127;
   byte cur;
   byte i, temp = 127;
   for ( i = 0; i < CRIBBAGE_NUM_CARDS; i++ ) {
      if ( cribbageGetCardLocation(i) == column + 60 ) {
         cur = theCards.cardsCardToDeckIndex(i);
         if ( temp == 127 || cur > temp )
            temp = cur;
      }
   }
   if ( temp != 127 )
      temp = theCards.cardsDeckToCardIndex(temp);
   return temp;
}

/// <summary>
/// Matches the crib position exactly instead of using a location code, and otherwise works like
/// cribbageGetTopColumn.
/// </summary>
private byte cribbageGetTopCrib() {
   int[] xy          = new int[2];
   cribbageGetCribPos(xy);
   int x             = xy[0];
   int y             = xy[1];
   byte cur;
   byte i, temp = 127;
   for ( i = 0; i < CRIBBAGE_NUM_CARDS; i++ ) {
      theCards.cardsGetCardPosition(xy , i, 0);
      if ( xy[0] == x && xy[1] == y ) {
         cur = theCards.cardsCardToDeckIndex(i);
         if ( temp == 127 || cur > temp )
            temp = cur;
      }
   }
   if ( temp != 127 )
      temp = theCards.cardsDeckToCardIndex(temp);
   return temp;
}

/// <summary>
/// The top stock card is the starter once cribbageBeginPlay or the last toss click turns it face
/// up, and all scoring reads the starter through this method.
/// </summary>
private byte cribbageGetTopStock() {
   int[] xy          = new int[2];
   cribbageGetStockPos(xy);
   int x             = xy[0];
   int y             = xy[1];
   byte cur;
   byte i, temp = 127;
   for ( i = 0; i < CRIBBAGE_NUM_CARDS; i++ ) {
      theCards.cardsGetCardPosition(xy , i, 0);
      if ( xy[0] == x && xy[1] == y ) {
         cur = theCards.cardsCardToDeckIndex(i);
         if ( temp == 127 || cur > temp )
            temp = cur;
      }
   }
   if ( temp != 127 )
      temp = theCards.cardsDeckToCardIndex(temp);
   return temp;
}

/// <summary>
/// The waste test takes any x from the waste start up to, but not including, the stock's x, and any
/// y within one of 125. Both the computer's row at 125 and the player's at 126 count, while the
/// stock at (432, 125) does not.
/// </summary>
private byte cribbageGetTopWaste() {
   int[] xy          = new int[2];
   cribbageGetWastePos(xy);
   int x             = xy[0];
   int y             = xy[1];
   byte cur;
   byte i, temp = 127;
   for ( i = 0; i < CRIBBAGE_NUM_CARDS; i++ ) {
      theCards.cardsGetCardPosition(xy , i, 0);
      if ( xy[0] >= x && xy[0] < CRIBBAGE_STOCK1_X && xy[1] >= y - 1 && xy[1] <= y + 1 ) {
         cur = theCards.cardsCardToDeckIndex(i);
         if ( temp == 127 || cur > temp )
            temp = cur;
      }
   }
   if ( temp != 127 )
      temp = theCards.cardsDeckToCardIndex(temp);
   return temp;
}

/// <summary>
/// Turns a card's board position into a location code: 100 stock, 98 crib, 99 waste, 0 to 5 player
/// slots, 60 to 65 computer slots, and 127 for anything else. Stock is tested before waste because
/// its y of 125 would also pass the waste test, which has no upper x bound.
/// </summary>
private byte cribbageGetCardLocation(byte cardIndex) {
   int[] xy             = new int[2];
   theCards.cardsGetCardPosition(xy, cardIndex, 0);
   int x                = xy[0];
   int y                = xy[1];
   cribbageGetStockPos(xy);
   if ( x == xy[0] && y == xy[1] )
      return 100;
   cribbageGetCribPos(xy);
   if ( x == xy[0] && y == xy[1] )
      return 98;
   cribbageGetWastePos(xy);
   if ( x >= xy[0] && y >= xy[1] - 1 && y <= xy[1] + 1 )
      return 99;
   byte i;
   for ( i = 0; i < 6; i++ ) {
      cribbageGetColumnPos(i, xy);
      if ( x == xy[0] && y == xy[1] )
         return i;
   }
   for ( i = 0; i < 6; i++ ) {
      cribbageGetDealerPos(i, xy);
      if ( x == xy[0] && y == xy[1] )
         return (byte)(i + 60);
   }
   return 127;
}

/// <summary>
/// Among cards sharing this card's location code, finds the one with the next higher deck index,
/// the card lying directly on it. CRIBBAGE_NUM_CARDS + 5 marks that no candidate has been found
/// yet, since it is above any deck index. It returns 127 when the card is on top or has no
/// location.
/// </summary>
private byte cribbageGetCardAbove(byte cardIndex) {
   byte cur, cmpIndex, i, temp;
   byte myLoc        = cribbageGetCardLocation(cardIndex);
   if ( myLoc == 127 )
      return 127;
   cur               = theCards.cardsCardToDeckIndex(cardIndex);
   temp              = CRIBBAGE_NUM_CARDS + 5;
   for ( i=0; i<CRIBBAGE_NUM_CARDS; i++ ) {
      cmpIndex       = cribbageGetCardLocation(i);
      if ( cmpIndex == myLoc ) {
         cmpIndex    = theCards.cardsCardToDeckIndex(i);
         if ( cmpIndex > cur && cmpIndex < temp )
            temp     = cmpIndex;
      }
   }
   if ( temp == CRIBBAGE_NUM_CARDS + 5 )
      temp           = 127;
   if ( temp == 127 )
      return 127;
   return theCards.cardsDeckToCardIndex(temp);
}

/// <summary>
/// Mirror of cribbageGetCardAbove: finds the nearest lower deck index at the same location, using
/// 127 as the no-candidate mark. It returns 127 when the card lies at the bottom.
/// </summary>
private byte cribbageGetCardBelow(byte cardIndex) {
   byte cur, cmpIndex, i, temp;
   byte myLoc        = cribbageGetCardLocation(cardIndex);
   if ( myLoc == 127 )
      return 127;
   cur               = theCards.cardsCardToDeckIndex(cardIndex);
   temp              = 127;
   for ( i=0; i<CRIBBAGE_NUM_CARDS; i++ ) {
      cmpIndex       = cribbageGetCardLocation(i);
      if ( cmpIndex == myLoc ) {
         cmpIndex    = theCards.cardsCardToDeckIndex(i);
         if ( cmpIndex < cur ) {
            if ( temp == 127 || cmpIndex > temp )
               temp  = cmpIndex;
         }
      }
   }
   if ( temp == 127 )
      return 127;
   return theCards.cardsDeckToCardIndex(temp);
}

/// <summary>
/// Fills cardArray with the card and every card above it, bottom first, ending with 127. A stock
/// card, or one with no location, gives just itself. Example: in a slot holding cards at deck
/// indexes 10, 14 and 20, starting from 14 gives the cards at 14 and 20, then 127.
/// </summary>
private void cribbageBuildCardArray(byte[] cardArray, byte cardIndex) {
   cardArray[0] = cardIndex;
   cardArray[1] = 127;
   
   byte firstCardLoc          = cribbageGetCardLocation(cardIndex);
   if ( firstCardLoc == 127 )
      return;
   if ( firstCardLoc == 100 )
      return;
   byte index        = 1;
   while ( (cardIndex = cribbageGetCardAbove(cardIndex)) != 127 ) {
      cardArray[index]  = cardIndex;
      index++;
      cardArray[index]  = 127;
   }
}

/// <summary>
/// Indexes outside 0 to 25 return null. The string id is APP_STR_CRIB_SCORE_01 plus the index.
/// </summary>
private string cribbageGetString(int index) {
   if ( index < 0 || index >= 26 )
      return null;
   return theStrings.getString(appStrings.APP_STR_CRIB_SCORE_01 + index);
}

/// <summary>
/// The running count of the current pegging sequence. It sums from the top waste card downwards and
/// stops at the first highlighted card, because cribbageEnd31 highlights every card of a finished
/// count. Ranks 11-13 count 10. Example: 7, K, 4 since the last reset gives 21.
/// </summary>
private byte cribbageGetWasteScore() {
   byte index, count, value;
   count               = 0;
   index               = cribbageGetTopWaste();
   // When the top card is itself highlighted, the last count has closed, so the result stays 0
   // until a new card lands.
   if ( index != 127 && theCards.cardsGetCardHilite(index) == true )
      index            = 127;
   while ( index != 127 ) {
      value            = theCards.cardsIndexToRank(index);
      if ( value >= 11 && value <= 13 )
         value         = 10;
      count           += value;
      index            = cribbageGetCardBelow(index);
      if ( index != 127 && theCards.cardsGetCardHilite(index) == true )
         index         = 127;
   }
   return count;
}

/// <summary>
/// Builds the breakdown text for the current stage, or returns null at stage 0. Stage 1 is the
/// non-dealer's hand and stage 2 the dealer's, so when the player deals, stage 2 is titled as the
/// player's hand. Each nonzero count adds a line, and the total is recomputed with the weights
/// cribbageAddHandScore uses, so it matches the points that were added.
/// </summary>
private string newStringOfScoreBreakdown() {
   int     total;
   string  newstr;
   
   if ( cribbageScoreBreakdownOn == 0 )
      return null;
   if ( cribbageScoreBreakdownOn == 3 ) {
      if ( cribbagePlayersDeal == true )
         newstr        = cribbageGetString(SCORE_PLAYER_CRIB_HAND);
      else
         newstr        = cribbageGetString(SCORE_DEALER_CRIB_HAND);
   }
   else if ( ( cribbageScoreBreakdownOn == 2 && cribbagePlayersDeal == true )  ||
             ( cribbageScoreBreakdownOn == 1 && cribbagePlayersDeal == false ) )
      newstr           = cribbageGetString(SCORE_PLAYER_HAND);
   else
      newstr           = cribbageGetString(SCORE_DEALER_HAND);
   newstr              += cribbageStrCR;
   total                = 0;
   // Example: num15 of 3 adds the fifteen label, " x 3 = 6" and a newline. Integer operands become
   // their decimal text through string concatenation.
   if ( num15 != 0 ) {
      newstr           += cribbageGetString(SCORE_15);
      newstr           += cribbageStrX;
      newstr           += num15;
      newstr           += cribbageStrE;
      newstr           += num15 * 2;
      total            += num15 * 2;
      newstr           += cribbageStrCR;
   }
   if ( num2Kind != 0 ) {
      newstr           += cribbageGetString(SCORE_2_OF_A_KIND);
      newstr           += cribbageStrX;
      newstr           += num2Kind;
      newstr           += cribbageStrE;
      newstr           += num2Kind * 2;
      total            += num2Kind * 2;
      newstr           += cribbageStrCR;
   }
   if ( num3Kind != 0 ) {
      newstr           += cribbageGetString(SCORE_3_OF_A_KIND);
      newstr           += cribbageStrX;
      newstr           += num3Kind;
      newstr           += cribbageStrE;
      newstr           += num3Kind * 6;
      total            += num3Kind * 6;
      newstr           += cribbageStrCR;
   }
   if ( num4Kind != 0 ) {
      newstr           += cribbageGetString(SCORE_4_OF_A_KIND);
      newstr           += cribbageStrX;
      newstr           += num4Kind;
      newstr           += cribbageStrE;
      newstr           += num4Kind * 12;
      total            += num4Kind * 12;
      newstr           += cribbageStrCR;
   }
   if ( numSeq3 != 0 ) {
      newstr           += cribbageGetString(SCORE_SEQUENCE_3);
      newstr           += cribbageStrX;
      newstr           += numSeq3;
      newstr           += cribbageStrE;
      newstr           += numSeq3 * 3;
      total            += numSeq3 * 3;
      newstr           += cribbageStrCR;
   }
   if ( numSeq4 != 0 ) {
      newstr           += cribbageGetString(SCORE_SEQUENCE_4);
      newstr           += cribbageStrX;
      newstr           += numSeq4;
      newstr           += cribbageStrE;
      newstr           += numSeq4 * 4;
      total            += numSeq4 * 4;
      newstr           += cribbageStrCR;
   }
   if ( numSeq5 != 0 ) {
      newstr           += cribbageGetString(SCORE_SEQUENCE_5);
      newstr           += cribbageStrX;
      newstr           += numSeq5;
      newstr           += cribbageStrE;
      newstr           += numSeq5 * 5;
      total            += numSeq5 * 5;
      newstr           += cribbageStrCR;
   }
   if ( numFlush4 != 0 ) {
      newstr           += cribbageGetString(SCORE_FLUSH_4);
      newstr           += cribbageStrX;
      newstr           += numFlush4;
      newstr           += cribbageStrE;
      newstr           += numFlush4 * 4;
      total            += numFlush4 * 4;
      newstr           += cribbageStrCR;
   }
   if ( numFlush5 != 0 ) {
      newstr           += cribbageGetString(SCORE_FLUSH_5);
      newstr           += cribbageStrX;
      newstr           += numFlush5;
      newstr           += cribbageStrE;
      newstr           += numFlush5 * 5;
      total            += numFlush5 * 5;
      newstr           += cribbageStrCR;
   }
   // Each matching jack is worth one point, so the count and the points print the same number.
   if ( numJackMatch != 0 ) {
      newstr           += cribbageGetString(SCORE_JACK_STARTER_SUIT);
      newstr           += cribbageStrX;
      newstr           += numJackMatch;
      newstr           += cribbageStrE;
      newstr           += numJackMatch;
      total            += numJackMatch;
      newstr           += cribbageStrCR;
   }
   newstr              += cribbageGetString(SCORE_TOTAL);
   newstr              += " ";
   newstr              += total;
   
   return newstr;
}

/// <summary>
/// Calls with update true return at once, so only cribbage2DDraw's call draws anything. The font
/// steps up with screen size, and either dimension alone can pick the smaller size: 800 wide by 600
/// high misses the first three tests and gets 22.
/// </summary>
private void cribbageDrawScoreBreakdown(bool update) {
   if ( update == true )
      return;
   
   int px, py;
   px = cribbageBreakdownX;
   py = cribbageBreakdownY;
   
   int fontSize;
   // Width is bounds[3] - bounds[1] and height bounds[2] - bounds[0].
   if ( cribbage2DBounds[3] - cribbage2DBounds[1] <= 480 || cribbage2DBounds[2] - cribbage2DBounds[0] <= 320 )
      fontSize           = 14;
   else if ( cribbage2DBounds[3] - cribbage2DBounds[1] <  600 || cribbage2DBounds[2] - cribbage2DBounds[0] <  400 )
      fontSize           = 18;
   else if ( cribbage2DBounds[3] - cribbage2DBounds[1] <  800 || cribbage2DBounds[2] - cribbage2DBounds[0] <  600 )
      fontSize           = 20;
   else if ( cribbage2DBounds[3] - cribbage2DBounds[1] < 1024 || cribbage2DBounds[2] - cribbage2DBounds[0] <  768 )
      fontSize           = 22;
   else
      fontSize           = 24;
   // A font change discards the text object, so the block below creates it anew with a box 18 by 9
   // font sizes.
   if ( cribbageMyStrBreakdown != null && fontSize != cribbageMyStrBreakdown.textFontSize ) {
      cribbageMyStrBreakdown.dispose();
      cribbageMyStrBreakdown  = null;
   }
   
   string     newstr;
   // The text is rebuilt only when the stage changed or no object exists. Stage 0 frees the object
   // and draws nothing.
   if ( cribbageScoreBreakdownOn != cribbagePrevBreakdownOn || cribbageMyStrBreakdown == null ) {
      cribbagePrevBreakdownOn    = cribbageScoreBreakdownOn;
      if ( cribbageScoreBreakdownOn == 0 ) {
         if ( cribbageMyStrBreakdown != null ) {
            cribbageMyStrBreakdown.dispose();
            cribbageMyStrBreakdown = null;
         }
         return;
      }
      newstr                     = newStringOfScoreBreakdown();
      if ( newstr == null )
         return;
      if ( cribbageMyStrBreakdown == null )
         cribbageMyStrBreakdown  = new myString(theRender.renderGL, newstr, fontSize * 18, fontSize * 9, fontSize, true);
      else {
         cribbageMyStrBreakdown.setString(newstr);
         cribbageMyStrBreakdown.setFontSize(fontSize);
      }
      newstr  = null;
   }
   if ( cribbageMyStrBreakdown != null ) {
      // Shifts the baseline so the block's vertical middle sits at cribbageBreakdownY.
      py -= cribbageMyStrBreakdown.getHeight(false) / 2 - cribbageMyStrBreakdown.getAscent();

      // Eight copies, each one pixel off in a different direction, in the frame colour form an
      // outline around the amber text drawn last.
      cribbageMyStrBreakdown.draw(px + 1, py + 1, 0, cribbageColorFrame);
      cribbageMyStrBreakdown.draw(px    , py + 1, 0, cribbageColorFrame);
      cribbageMyStrBreakdown.draw(px - 1, py + 1, 0, cribbageColorFrame);
      
      cribbageMyStrBreakdown.draw(px - 1, py    , 0, cribbageColorFrame);
      cribbageMyStrBreakdown.draw(px - 1, py - 1, 0, cribbageColorFrame);
      
      cribbageMyStrBreakdown.draw(px    , py - 1, 0, cribbageColorFrame);
      cribbageMyStrBreakdown.draw(px + 1, py - 1, 0, cribbageColorFrame);
      
      cribbageMyStrBreakdown.draw(px + 1, py    , 0, cribbageColorFrame);
   
      cribbageMyStrBreakdown.draw(px    , py    , 0, cribbageColorAmber);
   }
}

/// <summary>
/// Draws one side's total with a peg mark and up to two score labels; calls with update true return
/// at once. Scores over 121 are clamped here as well as before undo snapshots.
/// </summary>
private void cribbageDrawScore(bool playerScore, bool update) {
   if ( update == true )
      return;
   
   string newString;

   if ( playerScore == true )
      newString               = theStrings.getString(appStrings.APP_STR_CRIB_YOUR_SCORE);
   else
      newString               = theStrings.getString(appStrings.APP_STR_CRIB_OPP_SCORE);
   newString                 += " ";
   if ( cribbageScore > 121 )
      cribbageScore           = 121;
   if ( cribbageDealerScore > 121 )
      cribbageDealerScore     = 121;

   int scoreSize, fontSize, margin;
   // Sizes step up with the screen as in the other draw methods. scoreSize is the total's font,
   // fontSize the labels' font, and margin the gap from the edge.
   if ( cribbage2DBounds[3] - cribbage2DBounds[1] <= 480 || cribbage2DBounds[2] - cribbage2DBounds[0] <= 320 ) {
      scoreSize         = 20;
      fontSize          = 14;
      margin            = 6;
   }
   else if ( cribbage2DBounds[3] - cribbage2DBounds[1] <  600 || cribbage2DBounds[2] - cribbage2DBounds[0] <  400 ) {
      scoreSize         = 24;
      fontSize          = 18;
      margin            = 8;
   }
   else if ( cribbage2DBounds[3] - cribbage2DBounds[1] <  800 || cribbage2DBounds[2] - cribbage2DBounds[0] <  600 ) {
      scoreSize         = 26;
      fontSize          = 20;
      margin            = 12;
   }
   else if ( cribbage2DBounds[3] - cribbage2DBounds[1] < 1024 || cribbage2DBounds[2] - cribbage2DBounds[0] <  768 ) {
      scoreSize         = 30;
      fontSize          = 24;
      margin            = 20;
   }
   else {
      scoreSize         = 32;
      fontSize          = 26;
      margin            = 24;
   }
   // Fixed to true here, so two labels stack one below the other instead of sitting side by side.
   bool easternStyle    = true;

   int score;
   if ( playerScore == true )
      score                   = cribbageScore;
   else
      score                   = cribbageDealerScore;
   newString                 += score;
   
   int py, slot, left;
   // The player's score goes near the bottom and the computer's near the top.
   if ( playerScore == true ) {
      left                    = cribbage2DBounds[1] + margin;
      py                      = cribbage2DBounds[2] - scoreSize * 8 / 10 - margin;
   }
   else {
      left                    = cribbage2DBounds[1] + margin;
      py                      = cribbage2DBounds[0] + margin;
   }
   py                        += scoreSize * 2 / 3;
   
   // Score text objects are kept per side.
   slot = playerScore == true ? 1 : 0;
   if ( cribbageMyStrScore[slot] == null )
      cribbageMyStrScore[slot]  = new myString(theRender.renderGL, newString, scoreSize, null, false);
   else {
      cribbageMyStrScore[slot].setString(newString);
      cribbageMyStrScore[slot].setFontSize(scoreSize);
   }
   newString               = null;
   
   // Builds a peg triangle with points (left - h, py - h), (left, py) and (left - h, py + h),
   // pointing right at the score text. Example: scoreSize 24 moves left back by 4 and py up by 8,
   // with h 12.
   int[] pegArray          = new int[6];
   left                     -= scoreSize / 6;
   py                       -= scoreSize / 3;
   int halfWidth             = scoreSize / 2;
   pegArray[0]               = left - halfWidth;
   pegArray[1]               = py   - halfWidth;
   pegArray[2]               = left;
   pegArray[3]               = py;
   pegArray[4]               = left - halfWidth;
   pegArray[5]               = py   + halfWidth;
   // The text then starts 2 right of the triangle's tip, at the baseline from before the shift.
   left                     += 2;
   py                       += scoreSize / 3;
   if ( playerScore == true )
      theRender.renderDrawPolyArray(pegArray,
                                    3,
                                    cribbageColorPegA,
                                    0);
   else
      theRender.renderDrawPolyArray(pegArray,
                                    3,
                                    cribbageColorPegB,
                                    0);
   
   cribbageMyStrScore[slot].draw(left + 1, py + 1, 0, cribbageColorShadow);
   cribbageMyStrScore[slot].draw(left,     py,     0, cribbageColorGreen);
   // Counts the label slots that hold a score type. Both -1 and -2 count as empty, so after a hand
   // count no labels show.
   int numPoints;
   if ( ( playerScore == true  && cribbageLastScorePlayer1  >= 0 ) ||
        ( playerScore == false && cribbageLastScoreDealer1  >= 0 ) ) {
      numPoints            = 1;
      if ( ( playerScore == true  && cribbageLastScorePlayer2  >= 0 ) ||
           ( playerScore == false && cribbageLastScoreDealer2  >= 0 ) )
         numPoints         = 2;
   }
   else
      numPoints            = 0;
   
   // On screens 400 wide or less, the labels take their own line, 1.2 score sizes toward the
   // middle of the screen, starting five score sizes in from the left. Wider screens put them to
   // the right of the total.
   if ( cribbage2DBounds[3] - cribbage2DBounds[1] <= 400 ) {
      if ( playerScore == true )
         py                -= scoreSize * 12 / 10;
      else
         py                += scoreSize * 12 / 10;
      left                 = cribbage2DBounds[1] + margin + scoreSize * 5;
   }
   else
      left                 += (int)(cribbageMyStrScore[slot].getWidth(false) + scoreSize * 12 / 10);
   
   // Aligns the label font to the total's baseline. Two stacked labels start higher to make room
   // for the second line.
   if ( easternStyle == true && numPoints == 2 ) {
      py                   = py - scoreSize * 6 / 8 + fontSize * 3 / 8;
      if ( fontSize <= 14 && playerScore == false )
         py               += 2;
   }
   else
      py                   = py - scoreSize / 4 + fontSize / 4;
   if ( numPoints != 0 ) {
      if ( playerScore )
         score          = cribbageLastScorePlayer1;
      else
         score          = cribbageLastScoreDealer1;
      // The label text is the SCORE_ string of the recorded type. One text object serves both
      // labels of both sides and is reset before each draw.
      newString         = cribbageGetString(score);
      if ( cribbageMyStrSubScore == null )
         cribbageMyStrSubScore = new myString(theRender.renderGL, newString, fontSize, null, easternStyle);
      else {
         cribbageMyStrSubScore.setString(newString);
         cribbageMyStrSubScore.setFontSize(fontSize);
      }

      cribbageMyStrSubScore.draw(left + 1, py + 1, 0, cribbageColorShadow);
      cribbageMyStrSubScore.draw(left,     py,     0, cribbageColorAmber);
      
      if ( numPoints > 1 ) {
         if ( easternStyle == true )
            py          += fontSize * 11 / 10;
         else
            left        += (int)cribbageMyStrSubScore.getWidth(false) + fontSize * 12 / 10;
         if ( playerScore )
            score       = cribbageLastScorePlayer2;
         else
            score       = cribbageLastScoreDealer2;
         newString       = cribbageGetString(score);
         if ( cribbageMyStrSubScore == null )
            cribbageMyStrSubScore = new myString(theRender.renderGL, newString, fontSize, null, easternStyle);
         else {
            cribbageMyStrSubScore.setString(newString);
            cribbageMyStrSubScore.setFontSize(fontSize);
         }
         cribbageMyStrSubScore.draw(left + 1, py + 1, 0, cribbageColorShadow);
         cribbageMyStrSubScore.draw(left,     py,     0, cribbageColorAmber);
      }
   }
}

/// <summary>
/// Shows the running count as a white outlined total near the waste, and nothing when the count is
/// 0, as after cribbageEnd31. easternStyle is false at every size, so only the font changes between
/// tiers.
/// </summary>
private void cribbageDrawWasteScore(bool update) {
   if ( update == true )
      return;
   
   int fontSize;
   bool easternStyle;
   if ( cribbage2DBounds[3] - cribbage2DBounds[1] <= 480 || cribbage2DBounds[2] - cribbage2DBounds[0] <= 320 ) {
      fontSize          = 20;
      easternStyle      = false;
   }
   else if ( cribbage2DBounds[3] - cribbage2DBounds[1] <  600 || cribbage2DBounds[2] - cribbage2DBounds[0] <  400 ) {
      fontSize          = 24;
      easternStyle      = false;
   }
   else if ( cribbage2DBounds[3] - cribbage2DBounds[1] <  800 || cribbage2DBounds[2] - cribbage2DBounds[0] <  600 ) {
      fontSize          = 26;
      easternStyle      = false;
   }
   else if ( cribbage2DBounds[3] - cribbage2DBounds[1] < 1024 || cribbage2DBounds[2] - cribbage2DBounds[0] <  768 ) {
      fontSize          = 30;
      easternStyle      = false;
   }
   else {
      fontSize          = 32;
      easternStyle      = false;
   }

   string newstring;
   byte value;
   value             = cribbageGetWasteScore();
   if ( value != 0 ) {
      newstring      = theStrings.getString(appStrings.APP_STR_CRIB_TOTAL);
      newstring     += " ";
      newstring     += value;
      int refY;
      refY           = cribbageWasteY;
      int px         = cribbageWasteX;
      // Narrow screens shift the text left: by 24 at width 320 or less, 16 up to 400, and 8 up to
      // 480.
      if ( cribbage2DBounds[3] - cribbage2DBounds[1] <= 320 )
         px         -= 24;
      else if ( cribbage2DBounds[3] - cribbage2DBounds[1] <= 400 )
         px         -= 16;
      else if ( cribbage2DBounds[3] - cribbage2DBounds[1] <= 480 )
         px         -= 8;
      
      if ( cribbageMyStrWaste == null )
         cribbageMyStrWaste = new myString(theRender.renderGL, newstring, fontSize, null, easternStyle);
      else {
         cribbageMyStrWaste.setString(newstring);
         cribbageMyStrWaste.setFontSize(fontSize);
      }
      newstring      = null;
      
      cribbageMyStrWaste.draw(px + 1, refY + 1, 0, cribbageColorFrame);
      cribbageMyStrWaste.draw(px + 0, refY + 1, 0, cribbageColorFrame);
      cribbageMyStrWaste.draw(px - 1, refY + 1, 0, cribbageColorFrame);
                              
      cribbageMyStrWaste.draw(px - 1, refY    , 0, cribbageColorFrame);
                                        
      cribbageMyStrWaste.draw(px - 1, refY - 1, 0, cribbageColorFrame);
      cribbageMyStrWaste.draw(px + 0, refY - 1, 0, cribbageColorFrame);
      cribbageMyStrWaste.draw(px + 1, refY - 1, 0, cribbageColorFrame);
      
      cribbageMyStrWaste.draw(px + 1, refY    , 0, cribbageColorFrame);
      cribbageMyStrWaste.draw(px + 0, refY    , 0, cribbageColorWhite);
   }
}

/// <summary>
/// Both sets and draws the message. PIC_REFRESH does nothing, PIC_RESET clears the message,
/// PIC_DRAW draws the stored one, and any other value is stored without drawing. PIC_PLAYER_SAYS_GO
/// also starts a 120-tick wait, which holds back the tick state machine and so delays the
/// computer's next move.
/// </summary>
private void cribbageDrawPicMessage(int index) {
   if ( index == PIC_PLAYER_SAYS_GO )
      cribbageWaitTick    = cribbageCurTicks + 120;
   
   if ( index == PIC_REFRESH )
      return;
   if ( index == PIC_RESET ) {
      cribbageCurPic       = PIC_NONE;
      return;
   }
   if ( index != PIC_DRAW ) {
      cribbageCurPic       = index;
      return;
   }
   int arrayIndex;
   string newString;
   
   arrayIndex              = cribbageCurPic;
   if ( arrayIndex == PIC_NONE )
      return;
   // The player's go message shows only while more than 20 ticks of its wait remain. Once case 4
   // resets cribbageWaitTick to 0, this test is true for any tick above -20, so the message stays
   // hidden though still stored.
   if ( arrayIndex == PIC_PLAYER_SAYS_GO && cribbageCurTicks > cribbageWaitTick - 20 )
      return;
   
   int fontSize;
   if ( cribbage2DBounds[3] - cribbage2DBounds[1] <= 480 || cribbage2DBounds[2] - cribbage2DBounds[0] <= 320 )
      fontSize          = 14;
   else if ( cribbage2DBounds[3] - cribbage2DBounds[1] <  600 || cribbage2DBounds[2] - cribbage2DBounds[0] <  400 )
      fontSize          = 18;
   else if ( cribbage2DBounds[3] - cribbage2DBounds[1] <  800 || cribbage2DBounds[2] - cribbage2DBounds[0] <  600 )
      fontSize          = 24;
   else if ( cribbage2DBounds[3] - cribbage2DBounds[1] < 1024 || cribbage2DBounds[2] - cribbage2DBounds[0] <  768 )
      fontSize          = 28;
   else
      fontSize          = 32;
   
   // The dealer's go message sits a quarter of the way down, the player's three quarters down and
   // others in the middle.
   int px;
   // Messages start one font size in from the left edge.
   px                     = cribbage2DBounds[1] + fontSize;
   
   int py;
   if ( arrayIndex == PIC_DEALER_SAYS_GO )
      py                  = ( cribbage2DBounds[2] - cribbage2DBounds[0] ) / 4 + cribbage2DBounds[0] + fontSize / 4;
   else if ( arrayIndex == PIC_PLAYER_SAYS_GO )
      py                  = ( cribbage2DBounds[2] - cribbage2DBounds[0] ) * 3 / 4 + cribbage2DBounds[0] + fontSize / 2;
   else
      py                  = ( cribbage2DBounds[2] + cribbage2DBounds[0] ) / 2 + fontSize / 4;
   // Example: PIC_DEALER_SAYS_GO, value 2, reads string 22.
   newString              = cribbageGetString(cribbageCurPic - 1 + STR_PIC_FIRST);
   if ( cribbageMyStrPicMsg == null )
      cribbageMyStrPicMsg   = new myString(theRender.renderGL, newString, fontSize, null, false);
   else {
      cribbageMyStrPicMsg.setString(newString);
      cribbageMyStrPicMsg.setFontSize(fontSize);
   }
   
   cribbageMyStrPicMsg.draw(px + 1, py + 1, 0, cribbageColorFrame);
   cribbageMyStrPicMsg.draw(px    , py + 1, 0, cribbageColorFrame);
   cribbageMyStrPicMsg.draw(px - 1, py + 1, 0, cribbageColorFrame);
                         
   cribbageMyStrPicMsg.draw(px - 1, py    , 0, cribbageColorFrame);
                         
   cribbageMyStrPicMsg.draw(px - 1, py - 1, 0, cribbageColorFrame);
   cribbageMyStrPicMsg.draw(px    , py - 1, 0, cribbageColorFrame);
   cribbageMyStrPicMsg.draw(px + 1, py - 1, 0, cribbageColorFrame);
   
   cribbageMyStrPicMsg.draw(px + 1, py    , 0, cribbageColorFrame);
   cribbageMyStrPicMsg.draw(px    , py    , 0, cribbageColorWhite);
}

/// <summary>
/// Adds points to one side and records labels for cribbageDrawScore. With valIsType false, val is a
/// raw total and both labels become -2. With a score type, its points are added and the type goes
/// into the first free label slot. A type worth 0, such as the -1 that cribbageScoreCard passes,
/// clears both labels. The engine learns the new score in cribbageMakeUndo or cribbageEnd31, not
/// here.
/// </summary>
private void cribbageAddScore(int val, bool player, bool valIsType) {
   if ( valIsType == false ) {
      // The -1 set here for raw totals is replaced by -2 below.
      if ( player == true )
         cribbageLastScorePlayer1   = cribbageLastScorePlayer2 = -1;
      else
         cribbageLastScoreDealer1   = cribbageLastScoreDealer2 = -1;
   }

   int val2;
   if ( valIsType == true ) {
      if ( val == SCORE_15 )                    val2  = 2;
      else if ( val == SCORE_2_OF_A_KIND )      val2  = 2;
      else if ( val == SCORE_3_OF_A_KIND )      val2  = 6;
      else if ( val == SCORE_4_OF_A_KIND )      val2  = 12;
      else if ( val == SCORE_SEQUENCE_3 )       val2  = 3;
      else if ( val == SCORE_SEQUENCE_4 )       val2  = 4;
      else if ( val == SCORE_SEQUENCE_5 )       val2  = 5;
      else if ( val == SCORE_SEQUENCE_6 )       val2  = 6;
      else if ( val == SCORE_SEQUENCE_7 )       val2  = 7;
      else if ( val == SCORE_SEQUENCE_8 )       val2  = 8;
      else if ( val == SCORE_FLUSH_4 )          val2  = 4;
      else if ( val == SCORE_FLUSH_5 )          val2  = 5;
      else if ( val == SCORE_JACK_START )       val2  = 2;
      else if ( val == SCORE_31 )               val2  = 2;
      else if ( val == SCORE_LAST_CARD )        val2  = 1;
      else                                      val2  = 0;
   }
   else
      val2           = val;
   
   // Example: playing a 5 onto a count of 10 that ends in a 5 records SCORE_15 in slot 1 and
   // SCORE_2_OF_A_KIND in slot 2, adding 4 points.
   if ( player == true ) {
      if ( valIsType == false ) {
         cribbageLastScorePlayer1   = cribbageLastScorePlayer2 = -2;
         cribbageAppendPegScore     = false;
      }
      else if ( val2 == 0 ) {
         cribbageLastScorePlayer1   = cribbageLastScorePlayer2 = -1;
         cribbageAppendPegScore     = false;
      }
      else if ( cribbageLastScorePlayer1 < 0 )
         cribbageLastScorePlayer1   = val;
      else if ( cribbageLastScorePlayer2 < 0 )
         cribbageLastScorePlayer2   = val;

      cribbageScore                += val2;
      cribbageDrawScore(true, true);
   }
   else {
      if ( valIsType == false ) {
         cribbageLastScoreDealer1   = cribbageLastScoreDealer2 = -2;
         cribbageAppendPegScore     = false;
      }
      else if ( val2 == 0 ) {
         cribbageLastScoreDealer1   = cribbageLastScoreDealer2 = -1;
         cribbageAppendPegScore     = false;
      }
      else if ( cribbageLastScoreDealer1 < 0 )
         cribbageLastScoreDealer1   = val;
      else if ( cribbageLastScoreDealer2 < 0 )
         cribbageLastScoreDealer2   = val;
      
      cribbageDealerScore          += val2;
      cribbageDrawScore(false, true);
   }
}

/// <summary>
/// Scoring hook shared by real and trial scoring. A calc of -1 applies the score through
/// cribbageAddScore and passes -1 back. Any other calc gets the type's points added, using the same
/// weights as cribbageAddScore, and unknown types add 0.
/// </summary>
private int cribbageAddScore2(int val, bool player, bool valIsType, int calc) {
   if ( calc == -1 ) {
      cribbageAddScore(val, player, valIsType);
      return calc;
   }
   if ( val == SCORE_15 )                    calc += 2;
   else if ( val == SCORE_2_OF_A_KIND )      calc += 2;
   else if ( val == SCORE_3_OF_A_KIND )      calc += 6;
   else if ( val == SCORE_4_OF_A_KIND )      calc += 12;
   else if ( val == SCORE_SEQUENCE_3 )       calc += 3;
   else if ( val == SCORE_SEQUENCE_4 )       calc += 4;
   else if ( val == SCORE_SEQUENCE_5 )       calc += 5;
   else if ( val == SCORE_SEQUENCE_6 )       calc += 6;
   else if ( val == SCORE_SEQUENCE_7 )       calc += 7;
   else if ( val == SCORE_SEQUENCE_8 )       calc += 8;
   else if ( val == SCORE_FLUSH_4 )          calc += 4;
   else if ( val == SCORE_FLUSH_5 )          calc += 5;
   else if ( val == SCORE_JACK_START )       calc += 2;
   else if ( val == SCORE_31 )               calc += 2;
   else if ( val == SCORE_LAST_CARD )        calc += 1;
   return calc;
}

/// <summary>
/// Pushes both clamped scores to the engine, with the second argument true for the computer, and
/// stores the game's fields in the two integers of an engine undo entry. It is skipped while
/// cribbageNewGame is nonzero, so no snapshot is taken between the shuffle and the computer's toss.
/// </summary>
private void cribbageMakeUndo() {
   if ( cribbageNewGame != 0 )
      return;
   
   int userData1, userData2;
   userData1               = userData2 = 0;
   
   if ( cribbageScore > 121 )
      cribbageScore           = 121;
   if ( cribbageDealerScore > 121 )
      cribbageDealerScore     = 121;
   
   theCards.cardsSetCribbageScore((byte)cribbageScore,
                                  false,
                                  false);
   theCards.cardsSetCribbageScore((byte)cribbageDealerScore,
                                  true,
                                  false);
   cribbageAppendPegScore = true;
   
   // userData1 bits: message at 28 to 30, cards played at 24 to 27 (0 to 8 fits in four bits),
   // breakdown stage at 22 and 23, deal at 21, turn at 20, then the labels in five bits each.
   userData1              |= ( cribbageCurPic << 28 );
   userData1              |= ( cribbageCardIndex << 24 );
   userData1              |= ( cribbageScoreBreakdownOn << 22 );
   if ( cribbagePlayersDeal == true ) userData1 |= 0x00200000;
   if ( cribbagePlayersTurn == true ) userData1 |= 0x00100000;
   // Labels are stored plus 2 so the -2 and -1 markers pack as 0 and 1.
   userData1              |= ( ( cribbageLastScorePlayer1 + 2 ) << 15 );
   userData1              |= ( ( cribbageLastScorePlayer2 + 2 ) << 10 );
   userData1              |= ( ( cribbageLastScoreDealer1 + 2 ) << 5 );
   userData1              |= ( cribbageLastScoreDealer2 + 2 );
   
   // userData2 layout: fifteens at 27-30, pairs 25-26, three and four of a kind at 24 and 23, runs
   // of three 20-22 and runs of four 18-19. Single bits follow for run of five (17), four flush
   // (16), five flush (15) and jack (14). Each count must fit the width cribbageDoUndo masks to.
   userData2              |= ( num15 << 27 );
   userData2              |= ( num2Kind << 25 );
   userData2              |= ( num3Kind << 24 );
   userData2              |= ( num4Kind << 23 );
   userData2              |= ( numSeq3 << 20 );
   userData2              |= ( numSeq4 << 18 );
   userData2              |= ( numSeq5 << 17 );
   userData2              |= ( numFlush4 << 16 );
   userData2              |= ( numFlush5 << 15 );
   userData2              |= ( numJackMatch << 14 );
   // Scores take seven bits each, the player's at 7 to 13 and the computer's at 0 to 6. The clamp
   // to 121 above keeps them under 128.
   userData2              |= ( cribbageScore << 7 );
   userData2              |= cribbageDealerScore;
   
   theCards.cardsMakeUndo(userData1, userData2);
}

/// <summary>
/// Reverses cribbageMakeUndo. Each mask must match the width given by the shifts there, and the
/// labels lose their +2.
/// </summary>
private void cribbageDoUndo(int data1, int data2) {
   int     i;
   int[]   loc       = new int[2];
   cribbageCurPic                = ( data1 >> 28 ) & 0x07;
   cribbageCardIndex             = (byte)( ( data1 >> 24 ) & 0x0f );
   cribbageScoreBreakdownOn      = (byte)( ( data1 >> 22 ) & 0x03 );
   if ( ( data1 & 0x00200000 ) != 0 )
      cribbagePlayersDeal        = true;
   else
      cribbagePlayersDeal        = false;
   if ( ( data1 & 0x00100000 ) != 0 )
      cribbagePlayersTurn        = true;
   else
      cribbagePlayersTurn        = false;
   cribbageLastScorePlayer1      = ( ( data1 >> 15 ) & 0x1f ) - 2;
   cribbageLastScorePlayer2      = ( ( data1 >> 10 ) & 0x1f ) - 2;
   cribbageLastScoreDealer1      = ( ( data1 >> 5 ) & 0x1f ) - 2;
   cribbageLastScoreDealer2      = ( data1 & 0x1f ) - 2;
   
   num15                         = ( data2 >> 27 ) & 0x0f;
   num2Kind                      = ( data2 >> 25 ) & 0x03;
   num3Kind                      = ( data2 >> 24 ) & 0x01;
   num4Kind                      = ( data2 >> 23 ) & 0x01;
   numSeq3                       = ( data2 >> 20 ) & 0x07;
   numSeq4                       = ( data2 >> 18 ) & 0x03;
   numSeq5                       = ( data2 >> 17 ) & 0x01;
   numFlush4                     = ( data2 >> 16 ) & 0x01;
   numFlush5                     = ( data2 >> 15 ) & 0x01;
   numJackMatch                  = ( data2 >> 14 ) & 0x01;
   cribbageScore                 = ( data2 >> 7 ) & 0x007f;
   cribbageDealerScore           = data2 & 0x007f;

   // Who played each waste card is not in the packed data; it is rebuilt from where the cards lie.
   // The player's cards, clicked or auto-moved, sit at y 126 and the computer's at 125, so a y
   // above the row's marks the player. The walk starts at the bottom card so slot i matches play
   // order.
   for ( i = 0; i < 8; i++ )
      cribbageCardOwner[i]       = false;
   cribbageGetWastePos(loc);
   int temp                      = loc[1];
   byte cardIndex                = cribbageGetTopWaste();
   // Steps down to the bottom waste card, highlighted or not, so the loop below sees the whole
   // hand's play. With no waste card, every owner stays false.
   while ( cardIndex != 127 && cribbageGetCardBelow(cardIndex) != 127 )
      cardIndex                  = cribbageGetCardBelow(cardIndex);
   for ( i = 0; i < 8 && cardIndex != 127; cardIndex = cribbageGetCardAbove(cardIndex), i++ ) {
      theCards.cardsGetCardPosition(loc, cardIndex, 0);
      if ( loc[1] > temp )
         cribbageCardOwner[i]    = true;
   }
   // The restored deal may have moved the crib, so place 101 follows it.
   cribbageGetCribPos(loc);
   theCards.cardsSetPlacePosition(loc[0], loc[1], 0, 101);
}

/// <summary>
/// Gathers the cards for a new hand and sets cribbageNewGame so the tick loop deals. With
/// startingNewGame the engine's full shuffle is used. Otherwise every card is unhighlighted,
/// stacked at the stock and reordered. Labels, turn and the play count are reset either way.
/// </summary>
private void cribbageDoShuffle(bool startingNewGame) {
   int            i;
   int[]          loc   = new int[2];
   int            x, y;
   
   if ( cribbagePlayersDeal ) {
      x                 = CRIBBAGE_STOCK1_X;
      y                 = CRIBBAGE_STOCK1_Y;
   }
   else {
      x                 = CRIBBAGE_STOCK2_X;
      y                 = CRIBBAGE_STOCK2_Y;
   }
   if ( startingNewGame == true )
      theCards.cardsShuffleDeck(x, y, 1);
   else {
      // Lists all 52 card indexes, with 127 at index 52 as the end mark.
      for ( i = 0; i < CRIBBAGE_NUM_CARDS; i++ )
         cribbageCardArray[i] = (byte)i;
      cribbageCardArray[CRIBBAGE_NUM_CARDS] = 127;
      
      for ( i = 0; i < CRIBBAGE_NUM_CARDS; i++ ) {
         theCards.cardsSetCardHilite(false, cribbageCardArray[i]);
         if ( theCards.cardsGetCardFaceDir(cribbageCardArray[i]) == true )
            theCards.cardsSetCardPosition(0, x, y, cribbageCardArray[i], 5);
         else
            theCards.cardsSetCardPosition(0, x, y, cribbageCardArray[i], 1);
      }
      
      theCards.cardsShuffleDeckPortion(cribbageCardArray);
      
      // Moves each card, in the array's order after cardsShuffleDeckPortion, to deck position
      // CRIBBAGE_NUM_CARDS, so the deck order follows the array.
      for ( i = 0; i < CRIBBAGE_NUM_CARDS; i++ )
         theCards.cardsMoveCardInDeck(theCards.cardsCardToDeckIndex(cribbageCardArray[i]), CRIBBAGE_NUM_CARDS);
   }
   
   if ( cribbageCurPic != PIC_NONE )
      cribbageDrawPicMessage(PIC_RESET);
      
   cribbageLastScorePlayer1   = cribbageLastScorePlayer2 = -1;
   cribbageLastScoreDealer1   = cribbageLastScoreDealer2 = -1;
      
   cribbagePlayersTurn     = false;
   cribbageCardIndex       = 0;
   // State 1 makes the next tick run cribbageDeal.
   cribbageNewGame         = 1;
   // The crib follows the deal, which the caller may have just flipped.
   cribbageGetCribPos(loc);
   theCards.cardsSetPlacePosition(loc[0], loc[1], 0, 101);
}

/// <summary>
/// Deals six cards to each side from the top of the deck and then moves to the toss stage.
/// </summary>
private void cribbageDeal() {
   int            i;
   int[]          loc   = new int[2];
   
   theCards.cardsSetPlaceType(11, 102);

   for ( i = 0; i < CRIBBAGE_NUM_CARDS; i++ )
      theCards.cardsSetCardHilite(false, (byte)i);
   byte   index      = CRIBBAGE_NUM_CARDS-1;
   byte   card;
   // Deals from deck index 51 downward, alternating sides, and moves each card in the deck before
   // the next lower index is read. The non-dealer gets the first card: when the player deals, even
   // i fails the test, so card 0 goes to the computer's slot 0 and card 1 to the player's slot 0.
   // Card i always lands in slot i / 2.
   for ( i = 0; i < 12; i++ ) {
      card           = theCards.cardsDeckToCardIndex(index);
      if ( ( ( i & 1 ) != 0 ) == cribbagePlayersDeal ) {
         cribbageGetColumnPos(i / 2, loc);
         theCards.cardsSetCardPosition(0, loc[0], loc[1], card, 6);
      }
      else {
         cribbageGetDealerPos(i / 2, loc);
         theCards.cardsSetCardPosition(0, loc[0], loc[1], card, 2);
      }
      theCards.cardsMoveCardInDeck(index, CRIBBAGE_NUM_CARDS);
      index--;
   }
   
   // The next tick runs cribbageBeginPlay.
   cribbageNewGame      = 2;
}

/// <summary>
/// Scores a four-card hand together with the starter. With cardIndexes given, it is a trial for the
/// toss search: it adds nothing and returns the points. With null, it scores the top cards of one
/// side's slots, adds the points and opens breakdown stage count. The count fields are overwritten
/// in both modes.
/// </summary>
private int cribbageAddHandScore(byte[] cardIndexes,
                                 bool player,
                                 int count) {
   int      i, j;
   byte[]   rankCounts  = new byte[14];
   byte[]   suits       = new byte[4];
   byte     rank, suit, card;
   int      counter;
   bool     compute;

   // Trial hands in easy mode are scored without the starter, as four cards. Every other run
   // includes the top stock card as a fifth card.
   if ( cribbageEasy == true && cardIndexes != null )
      compute     = true;
   else
      compute     = false;
   
   // Both draw calls return at once for update true.
   if ( cribbageScoreBreakdownOn != 0 )
      cribbageDrawScoreBreakdown(true);
   cribbageDrawWasteScore(true);
   // Real scoring sets the highlight on the other side's four top cards and clears it on the side
   // being scored.
   if ( cardIndexes == null ) {
      for ( i = 0; i < 4; i++ ) {
         theCards.cardsSetCardHilite(!player, this.cribbageGetTopColumn(i));
         theCards.cardsSetCardHilite( player, this.cribbageGetTopDealer(i));
      }
   }
   for ( i = 0; i < 14; i++ )
      rankCounts[i]  = 0;
   for ( i = 0; i < 4; i++ )
      suits[i]       = 0;
   // Tallies rank and suit per card. Ranks 1 to 13 index rankCounts directly, so entry 0 stays 0.
   for ( i = 0; i < 4; i++ ) {
      if ( cardIndexes != null ) {
         rank        = theCards.cardsIndexToRank(cardIndexes[i]);
         suit        = theCards.cardsIndexToSuit(cardIndexes[i]);
      }
      else if ( player == true ) {
         rank        = theCards.cardsIndexToRank(cribbageGetTopColumn(i));
         suit        = theCards.cardsIndexToSuit(cribbageGetTopColumn(i));
      }
      else {
         rank        = theCards.cardsIndexToRank(cribbageGetTopDealer(i));
         suit        = theCards.cardsIndexToSuit(cribbageGetTopDealer(i));
      }
      rankCounts[rank]++;
      suits[suit]++;
   }
   if ( compute == false ) {
      rank           = theCards.cardsIndexToRank(cribbageGetTopStock());
      suit           = theCards.cardsIndexToSuit(cribbageGetTopStock());
      rankCounts[rank]++;
      suits[suit]++;
   }
   
   num15             = 0;
   if ( compute == true ) {
      // Each mask (1-15 for four cards, 1-31 for five) selects a subset, and a subset summing to
      // 15 adds a fifteen. Example: 5, 5, 5, 10, J has seven fifteens, 14 points.
      for ( i = 1; i < 16; i++ ) {
         counter        = 0;
         for ( j = 0; j < 4; j++ ) {
            if ( ( i & ( 1 << j ) ) != 0 ) {
               if ( j < 4 ) {
                  if ( cardIndexes != null )
                     rank  = theCards.cardsIndexToRank(cardIndexes[j]);
                  else if ( player == true )
                     rank  = theCards.cardsIndexToRank(cribbageGetTopColumn(j));
                  else
                     rank  = theCards.cardsIndexToRank(cribbageGetTopDealer(j));
               }
               else
                  rank  = theCards.cardsIndexToRank(cribbageGetTopStock());
               if ( rank >= 11 && rank <= 13 )
                  rank  = 10;
               counter += rank;
            }
         }
         if ( counter == 15 )
            num15++;
      }
   }
   else {
      // Bit 4 of the 31 masks selects the starter, and bits 0 to 3 select the hand cards.
      for ( i = 1; i < 32; i++ ) {
         counter        = 0;
         for ( j = 0; j < 5; j++ ) {
            if ( ( i & ( 1 << j ) ) != 0 ) {
               if ( j < 4 ) {
                  if ( cardIndexes != null )
                     rank  = theCards.cardsIndexToRank(cardIndexes[j]);
                  else if ( player == true )
                     rank  = theCards.cardsIndexToRank(cribbageGetTopColumn(j));
                  else
                     rank  = theCards.cardsIndexToRank(cribbageGetTopDealer(j));
               }
               else
                  rank  = theCards.cardsIndexToRank(cribbageGetTopStock());
               if ( rank >= 11 && rank <= 13 )
                  rank  = 10;
               counter += rank;
            }
         }
         if ( counter == 15 )
            num15++;
      }
   }
   
   // Counts by exact multiplicity: a rank held three times is one three of a kind, not three
   // pairs, and its weight of 6 equals the points of three pairs.
   num2Kind          = 0;
   for ( i = 1; i < 14; i++ ) {
      if ( rankCounts[i] == 2 )
         num2Kind++;
   }
   
   num3Kind          = 0;
   for ( i = 1; i < 14; i++ ) {
      if ( rankCounts[i] == 3 )
         num3Kind++;
   }
   
   num4Kind          = 0;
   for ( i = 1; i < 14; i++ ) {
      if ( rankCounts[i] == 4 )
         num4Kind++;
   }
   
   // A run counts only at its full length: the rank below must be empty and the rank above must be
   // empty too. The i == 1 and i == 11 tests short-circuit before indexing, so rankCounts[0] and
   // [14] are never read. Duplicates multiply: 3, 3, 4, 5 gives numSeq3 2, which is 6 points.
   numSeq3           = 0;
   for ( i = 1; i < 12; i++ ) {
      if ( rankCounts[i] != 0 && rankCounts[(i + 1)] != 0 && rankCounts[(i + 2)] != 0 ) {
         if ( i == 1 || rankCounts[(i - 1)] == 0 ) {
            if ( i == 11 || rankCounts[(i + 3)] == 0 )
               numSeq3  += rankCounts[i] * rankCounts[(i + 1)] * rankCounts[(i + 2)];
         }
      }
   }
   
   numSeq4           = 0;
   for ( i = 1; i < 11; i++ ) {
      if ( rankCounts[i] != 0 && rankCounts[(i + 1)] != 0 &&
           rankCounts[(i + 2)] != 0 && rankCounts[(i + 3)] != 0 ) {
         if ( i == 1 || rankCounts[(i - 1)] == 0 ) {
            if ( i == 10 || rankCounts[(i + 4)] == 0 )
               numSeq4  += rankCounts[i] * rankCounts[(i + 1)] *
                           rankCounts[(i + 2)] * rankCounts[(i + 3)];
         }
      }
   }

   numSeq5           = 0;
   for ( i = 1; i < 10; i++ ) {
      if ( rankCounts[i] != 0 && rankCounts[(i + 1)] != 0 &&
           rankCounts[(i + 2)] != 0 && rankCounts[(i + 3)] != 0 && rankCounts[(i + 4)] != 0 ) {
         if ( i == 1 || rankCounts[(i - 1)] == 0 ) {
            if ( i == 9 || rankCounts[(i + 5)] == 0 )
               numSeq5  += rankCounts[i] * rankCounts[(i + 1)] *
                           rankCounts[(i + 2)] * rankCounts[(i + 3)] * rankCounts[(i + 4)];
         }
      }
   }

   // A five-card flush needs the starter's suit too, so it never occurs in a four-card trial.
   numFlush5         = 0;
   for ( i = 0; i < 4; i++ ) {
      if ( suits[i] == 5 )
         numFlush5++;
   }
   
   // The starter's suit is read in every mode for the jack test. It is taken back out of the suit
   // counts so the four-card flush checks only the hand. The crib, count 3, gets no four-card
   // flush, and a five-card flush already includes it.
   suit              = theCards.cardsIndexToSuit(cribbageGetTopStock());
   if ( compute == false )
      suits[suit]--;
   numFlush4         = 0;
   if ( numFlush5 == 0 && count != 3 ) {
      for ( i = 0; i < 4; i++ ) {
         if ( suits[i] == 4 )
            numFlush4++;
      }
   }
   
   // Adds one point for each jack in the hand whose suit matches the starter.
   numJackMatch      = 0;
   for ( i = 0; i < 4; i++ ) {
      if ( cardIndexes != null ) {
         card        = theCards.cardsIndexToRank(cardIndexes[i]);
         counter     = theCards.cardsIndexToSuit(cardIndexes[i]);
      }
      else if ( player == true ) {
         card        = theCards.cardsIndexToRank(cribbageGetTopColumn(i));
         counter     = theCards.cardsIndexToSuit(cribbageGetTopColumn(i));
      }
      else {
         card        = theCards.cardsIndexToRank(cribbageGetTopDealer(i));
         counter     = theCards.cardsIndexToSuit(cribbageGetTopDealer(i));
      }
      if ( card == 11 && counter == suit )
         numJackMatch++;
   }
      
   // Example: 4, 5, 6, 6 with a king as starter gives three fifteens (4+5+6 twice, and 5+K) for 6,
   // a pair for 2, and numSeq3 of 2 for 6, 14 in all.
   counter           = 0;
   counter          += this.num15 * 2;
   counter          += this.num2Kind * 2;
   counter          += this.num3Kind * 6;
   counter          += this.num4Kind * 12;
   counter          += this.numSeq3 * 3;
   counter          += this.numSeq4 * 4;
   counter          += this.numSeq5 * 5;
   counter          += this.numFlush4 * 4;
   counter          += this.numFlush5 * 5;
   counter          += this.numJackMatch;
   
   // Only real scoring adds the points, as a raw total, and sets the breakdown stage, which
   // appears at the next cribbage2DDraw.
   if ( cardIndexes == null )
      cribbageAddScore(counter, player, false);
   
   if ( cardIndexes == null ) {
      cribbageScoreBreakdownOn  = (byte)count;
      cribbageDrawScoreBreakdown(true);
   }
   
   return counter;
}

/// <summary>
/// True if any of the side's four slot tops fits: its rank, with face cards as 10, added to the
/// running count gives at most 31.
/// </summary>
private bool cribbageCanPlayCard(bool player) {
   byte index;
   byte card;
   byte val, wasteVal;
   wasteVal    = cribbageGetWasteScore();
   for ( index = 0; index < 4; index++ ) {
      if ( player == true )
         card  = cribbageGetTopColumn(index);
      else
         card  = cribbageGetTopDealer(index);
      if ( card != 127 ) {
         val   = theCards.cardsIndexToRank(card);
         if ( val >= 11 && val <= 13 )
            val = 10;
         if ( (wasteVal + val) <= 31 )
            return true;
      }
   }
   return false;
}

/// <summary>
/// Closes the running count. It highlights the count's cards so cribbageGetWasteScore restarts at
/// 0, pays the last-card point when the count stopped short of 31, and hands the turn to the side
/// that did not play last. It needs at least one card played this hand, because it reads
/// cribbageCardOwner at cribbageCardIndex - 1.
/// </summary>
private void cribbageEnd31() {
   int       points;
   byte      card, prev;
   points         = cribbageGetWasteScore();
   if ( cribbageCurPic != PIC_NONE )
      cribbageDrawPicMessage(PIC_RESET);
   // Walks down from the top waste card to the lowest card not yet highlighted, which is the first
   // card of this count. An already closed count leaves nothing to mark.
   card           = prev = cribbageGetTopWaste();
   if ( card != 127 && theCards.cardsGetCardHilite(card) == true ) {
      prev           = 127;
      card           = 127;
   }
   while ( prev != 127 ) {
      prev           = cribbageGetCardBelow(card);
      if ( prev != 127 && theCards.cardsGetCardHilite(prev) == false )
         card        = prev;
      else
         prev        = 127;
   }
   while ( card != 127 ) {
      theCards.cardsSetCardHilite(true, card);
      card           = cribbageGetCardAbove(card);
   }
   // A count of 31 has already paid its 2 points in cribbageScoreCard, so only a shorter count
   // earns the last-card point here. The engine gets the new score with the append flag true only
   // when both label slots are in use and cribbageAppendPegScore is set.
   if ( points != 31 ) {
      cribbageAddScore(SCORE_LAST_CARD, cribbageCardOwner[(cribbageCardIndex-1)], true);
      if ( cribbageCardOwner[(cribbageCardIndex-1)] )
         theCards.cardsSetCribbageScore((byte)cribbageScore, false, (cribbageLastScorePlayer1 >= 0 && cribbageLastScorePlayer2 >= 0 && cribbageAppendPegScore) );
      else
         theCards.cardsSetCribbageScore((byte)cribbageDealerScore, true, (cribbageLastScoreDealer1 >= 0 && cribbageLastScoreDealer2 >= 0 && cribbageAppendPegScore));
   }
   cribbageDrawWasteScore(true);
   // If the player should go next but cannot fit a card while cards remain, the player's go
   // message shows and the computer keeps playing.
   cribbagePlayersTurn     = !cribbageCardOwner[(cribbageCardIndex-1)];
   if ( cribbageCardIndex < 8 && cribbagePlayersTurn && !cribbageCanPlayCard(true) ) {
      cribbageDrawPicMessage(PIC_PLAYER_SAYS_GO);
      cribbagePlayersTurn = false;
   }
}

/// <summary>
/// Runs on every tick with false, and with true after the eighth card. Once all eight cards are
/// down, it waits 45 ticks, then returns each card to its owner's slot and scores the non-dealer's
/// hand, opening breakdown stage 1. Nothing moves once either side has 121.
/// </summary>
private void cribbageFinishHand(bool justPlayedLastCard) {
   int      i;
   int[]    loc;
   byte     card;
   byte     x, y;
   
   if ( justPlayedLastCard == true ) {
      cribbageEnd31();
      cribbageDrawWasteScore(true);
   }
   
   if ( cribbageCardIndex < 8 ) {
      cribbageFinishCountdown = 0;
      return;
   }
   // A click sets the countdown to 9999, so the next tick's increment passes 45 at once.
   cribbageFinishCountdown++;
   if ( cribbageFinishCountdown < 45 )
      return;
   cribbageFinishCountdown    = 0;
   // At game end the countdown restarts from 0 and the cards stay on the waste.
   if ( cribbageScore >= 121 || cribbageDealerScore >= 121 )
      return;
   loc            = new int[2];
   x              = y = 3;
   // Walks back from the last card played, taking the top waste card as card i and sending it to
   // its owner's highest free slot. Each side played four, so if the player played cards 0, 2, 4
   // and 6, card 6 goes to slot 3 and card 0 to slot 0.
   for ( i = cribbageCardIndex - 1; i >= 0; i-- ) {
      cribbageCardIndex = (byte)i;
      if ( cribbageCardOwner[cribbageCardIndex] == true ) {
         cribbageGetColumnPos(x, loc);
         x--;
      }
      else {
         cribbageGetDealerPos(y, loc);
         y--;
      }
      card           = cribbageGetTopWaste();
      if ( theCards.cardsGetCardHilite(card) == true )
         theCards.cardsSetCardHilite(false, card);
      theCards.cardsSetCardPosition(0, loc[0], loc[1], card, 2);
   }
   cribbageCardIndex      = 0;
   
   cribbageAddHandScore(null, !cribbagePlayersDeal, 1);
   // An extra engine undo entry with 999, 999 is pushed before the game's own snapshot.
   theCards.cardsMakeUndo(999, 999);
   cribbageMakeUndo();
}

/// <summary>
/// Scores the pegging of one card. With a card index, it is a trial for the computer's choice:
/// nothing is added and the points are returned. With 127, it scores the top waste card, just
/// played by the side whose turn it is, adds the points and returns 0.
/// </summary>
private int cribbageScoreCard(byte cardIndex) {
   byte[] ranks      = new byte[8];
   byte[] suits      = new byte[8];
   int i, j, k, calc;
   if ( cardIndex != 127 )
      calc        = 0;
   else
      calc        = -1;
   if ( calc == -1 )
      cribbageDrawWasteScore(true);
   // Real scoring first clears that side's labels, since a score type of -1 is worth 0.
   if ( calc == -1 )
      cribbageAddScore(-1, cribbagePlayersTurn, true);
   byte card;
   byte numCards     = 0;
   if ( calc != -1 )
      card           = cardIndex;
   else
      card           = cribbageGetTopWaste();
   if ( card != 127 && theCards.cardsGetCardHilite(card) == true )
      card           = 127;
   // Fills ranks newest first: the trial card, then the count from the top down. The walk stops at
   // a highlighted card, which ends an earlier count. Ranks keep 11 to 13 here, so runs use the
   // true order.
   while ( card != 127 ) {
      ranks[numCards] = theCards.cardsIndexToRank(card);
      suits[numCards] = theCards.cardsIndexToSuit(card);
      if ( card == cardIndex )
         card        = cribbageGetTopWaste();
      else
         card        = cribbageGetCardBelow(card);
      if ( card != 127 && theCards.cardsGetCardHilite(card) == true )
         card        = 127;
      numCards++;
   }
   if ( calc != -1 ) {
      int myVal      = theCards.cardsIndexToRank(cardIndex);
      if ( myVal >= 11 && myVal <= 13 )
         myVal       = 10;
      // A trial adds the card's value to the count, while real scoring reads the count, which
      // already includes the card.
      if ( cribbageGetWasteScore() + myVal == 15 )
         calc        = cribbageAddScore2(SCORE_15, cribbagePlayersTurn, true, calc);   // yes, this is a 15
   }
   else if ( cribbageGetWasteScore() == 15 )
      calc           = cribbageAddScore2(SCORE_15, cribbagePlayersTurn, true, calc);   // yes, this is a 15
   // Matches sets only among the newest cards in an unbroken row: four equal give 12, three give 6
   // and two give 2.
   if ( numCards >= 4 &&
        ranks[0] == ranks[1] && ranks[0] == ranks[2] &&
        ranks[0] == ranks[3] )
      calc           = cribbageAddScore2(SCORE_4_OF_A_KIND, cribbagePlayersTurn, true, calc);
   else if ( numCards >= 3 &&
             ranks[0] == ranks[1] && ranks[0] == ranks[2] )
      calc           = cribbageAddScore2(SCORE_3_OF_A_KIND, cribbagePlayersTurn, true, calc);
   else if ( numCards >= 2 &&
             ranks[0] == ranks[1] )
      calc           = cribbageAddScore2(SCORE_2_OF_A_KIND, cribbagePlayersTurn, true, calc);
   // Tries the longest window of newest cards first. i + 1 cards form a run if all differ and high
   // - lo equals i; that pays SCORE_SEQUENCE_3 + (i - 2) and ends the loop. Example: playing 4, 6,
   // then 5 gives ranks 5, 6, 4; at i 2 they all differ and 6 - 4 is 2, a run of three for 3
   // points.
   if ( numCards >= 3 ) {
      for ( i = numCards - 1; i > 1; i-- ) {
         byte lo, high;
         bool success;
         lo    = high = ranks[i];
         success       = true;
         for ( j = i - 1; j >= 0; j-- ) {
            for ( k = j + 1; k <= i; k++ ) {
               if ( ranks[k] == ranks[j] )
                  success = false;
            }
            if ( ranks[j] < lo )
               lo   = ranks[j];
            if ( ranks[j] > high )
               high = ranks[j];
         }
         if ( success == true && high - lo == i ) {
            calc    = cribbageAddScore2(SCORE_SEQUENCE_3 + ( i - 2 ), cribbagePlayersTurn, true, calc);
            i       = 0;
         }
      }
   }
   // A trial adds the trial card's value, with face cards as 10, to test for 31.
   if ( calc == -1 && cribbageGetWasteScore() == 31 )
      cribbageAddScore(SCORE_31, cribbagePlayersTurn, true);
   else if ( calc != -1 && numCards > 0 &&
             cribbageGetWasteScore() + ( ranks[0] >= 11 ? 10 : ranks[0] ) == 31 )
      calc           = cribbageAddScore2(SCORE_31, cribbagePlayersTurn, true, calc);
   if ( calc != -1 )
      return calc;
   return 0;
}

/// <summary>
/// Plays one card for the computer, or for the player when cribbageDoingAutoMove is set, picking
/// the fitting slot top that scores most. If no card fits, it handles the go: the turn passes, and
/// the go message shows when the other side can still play; otherwise the count closes. It returns
/// at once when it is not that side's turn.
/// </summary>
private void cribbageHaveDealerPlayCard() {
   byte[] possibles      = null;
   if ( cribbageDoingAutoMove == true ) {
      if ( cribbagePlayersTurn == false )
         return;
   }
   else if ( cribbagePlayersTurn == true )
         return;
   // At game end it only shows the lose message, and only when the computer reached 121 first.
   if ( cribbageScore >= 121 || cribbageDealerScore >= 121 ) {
      if ( cribbageDealerScore >= 121 && cribbageScore < 121 && cribbageCurPic != PIC_YOU_LOSE ) {
         cribbageDrawPicMessage(PIC_YOU_LOSE);
         cribbageMakeUndo();
      }
      return;
   }
   int[]  tempLoc        = new int[2];
   possibles             = new byte[4];
   int i, wasteScore;
   byte cardIndex, rank;
   wasteScore = cribbageGetWasteScore();
   int numPossibles = 0;
   for ( i = 0; i < 4; i++ ) {
      if ( cribbageDoingAutoMove == true )
         cardIndex       = cribbageGetTopColumn(i);
      else
         cardIndex       = cribbageGetTopDealer(i);
      if ( cardIndex != 127 ) {
         rank  = theCards.cardsIndexToRank(cardIndex);
         if ( rank >= 11 && rank <= 13 )
            rank = 10;
         // Slot tops that would push the count past 31 drop out.
         if ( wasteScore + rank > 31 )
            cardIndex    = 127;
      }
      if ( cardIndex != 127 ) {
         possibles[numPossibles]             = cardIndex;
         numPossibles++;
      }
   }
   if ( numPossibles == 0 ) {
      if ( cribbageDoingAutoMove == true ) {
         cribbagePlayersTurn    = false;
         if ( cribbageCanPlayCard(false) ) {
            cribbageDrawPicMessage(PIC_PLAYER_SAYS_GO);
            cribbageMakeUndo();
         }
         else
            cribbageEnd31();
      }
      else {
         cribbagePlayersTurn    = true;
         if ( cribbageCanPlayCard(true) ) {
            cribbageDrawPicMessage(PIC_DEALER_SAYS_GO);
            cribbageMakeUndo();
         }
         else
            cribbageEnd31();
      }
      return;
   }
   // The first card with the highest trial score wins. When every fitting card scores 0, a random
   // fitting card is played instead.
   cardIndex      = possibles[0];
   if ( numPossibles > 1 ) {
      int bestScore = -1, score;
      for ( i = 0; i < numPossibles; i++ ) {
         score    = cribbageScoreCard(possibles[i]);
         if ( score > bestScore ) {
            cardIndex      = possibles[i];
            bestScore      = score;
         }
      }
      if ( bestScore == 0 )
         cardIndex = possibles[theCards.cardsRandom(0, numPossibles-1)];
   }
   // The card goes 21 to the right of the top waste card, or to the waste start when the waste is
   // empty.
   byte wasteCard;
   wasteCard      = cribbageGetTopWaste();
   if ( wasteCard != 127 ) {
      theCards.cardsGetCardPosition(tempLoc, wasteCard, 0);
      tempLoc[0]            += CRIBBAGE_WASTE_SPACE;
   }
   else
      cribbageGetWastePos(tempLoc);
   int movePosX             = tempLoc[0];
   // The player's cards are placed at y 126 instead of 125, which is how cribbageDoUndo tells the
   // owners apart.
   int movePosY             = cribbageDoingAutoMove ? CRIBBAGE_WASTE_Y + 1 : CRIBBAGE_WASTE_Y;
   // When the mover also played the previous card, an extra engine undo entry with 999, 999 is
   // pushed first.
   if ( cribbageDoingAutoMove == true ) {
      if ( cribbageCardIndex != 0 && cribbageCardOwner[cribbageCardIndex-1] == true )
         theCards.cardsMakeUndo(999, 999);
   }
   else {
      if ( cribbageCardIndex != 0 && cribbageCardOwner[cribbageCardIndex-1] == false )
         theCards.cardsMakeUndo(999, 999);
   }
   if ( theCards.cardsGetCardFaceDir(cardIndex) == true )
      theCards.cardsSetCardPosition(0, movePosX, movePosY, cardIndex, 2);
   else
      theCards.cardsSetCardPosition(0, movePosX, movePosY, cardIndex, 6);
   if ( cribbageDoingAutoMove == true )
      cribbageCardOwner[cribbageCardIndex]   = true;
   else
      cribbageCardOwner[cribbageCardIndex]   = false;
   // The card is owned and counted before scoring, since cribbageEnd31 and the follow-up below
   // read the owner of card cribbageCardIndex - 1.
   cribbageCardIndex++;
   cribbageScoreCard(127);
   // After the move, the eighth card finishes the hand and 31 closes the count. Otherwise the turn
   // passes if the other side can fit a card; if it cannot, the mover keeps the turn and the other
   // side's go message shows.
   if ( cribbageCardIndex >= 8 )
      cribbageFinishHand(true);
   else if ( cribbageGetWasteScore() == 31 )
      cribbageEnd31();
   else if ( cribbageDoingAutoMove == true && cribbageCanPlayCard(false) )
      cribbagePlayersTurn = false;
   else if ( cribbageDoingAutoMove == false && cribbageCanPlayCard(true) )
      cribbagePlayersTurn = true;
   else {
      if ( cribbageDoingAutoMove == true )
         cribbageDrawPicMessage(PIC_DEALER_SAYS_GO);
      else
         cribbageDrawPicMessage(PIC_PLAYER_SAYS_GO);
   }
   cribbageMakeUndo();
}

/// <summary>
/// Chooses the two cards to toss to the crib, for the computer or for the player when
/// cribbageDoingAutoMove is set, by trying every pair of the six slots. Afterwards the remaining
/// cards close up into slots 0 to 3.
/// </summary>
private void cribbageBeginPlay() {
   int[] loc           = new int[2];
   byte[] cardIndexes  = new byte[5];
   int i, j, score, bestScore;
   int counter, counter2;
   
   // Clearing the deal stage first lets cribbageMakeUndo record the snapshot at the end.
   cribbageNewGame   = 0;
   cardIndexes[4]    = cribbageGetTopStock();
   counter     = 0;
   bestScore   = -1;
   byte cardIndex, bestCut, bestCut2;
   bestCut  = bestCut2 = 0;
   // Tries all fifteen pairs (i, j) of the six slots. The other four cards form the trial keep,
   // scored with count 0 so a four-card flush counts.
   for ( i = 0; i < 5; i++ ) {
      for ( j = i + 1; j < 6; j++ ) {
         counter2 = 0;
         for ( counter = 0; counter < 6; counter++ ) {
            if ( counter != i && counter != j ) {
               if ( cribbageDoingAutoMove == true )
                  cardIndexes[counter2] = cribbageGetTopColumn(counter);
               else
                  cardIndexes[counter2] = cribbageGetTopDealer(counter);
               counter2++;
            }
         }
         if ( cribbageDoingAutoMove == true )
            score                 = cribbageAddHandScore(cardIndexes, true, 0);
         else
            score                 = cribbageAddHandScore(cardIndexes, false, 0);
         // A column the player has already tossed from by click is empty (127); a keep holding it
         // is no keep, so an auto move tosses only the card still owed.
         if ( System.Array.IndexOf(cardIndexes, (byte)127, 0, 4) >= 0 )
            score                 = -1;
         // Strictly greater keeps the first best pair when scores tie.
         if ( score > bestScore ) {
            bestScore      = score;
            bestCut        = (byte)i;
            bestCut2       = (byte)j;
         }
      }
   }
   if ( cribbageDoingAutoMove == true ) {
      bestCut        = cribbageGetTopColumn(bestCut);
      bestCut2       = cribbageGetTopColumn(bestCut2);
   }
   else {
      bestCut        = cribbageGetTopDealer(bestCut);
      bestCut2       = cribbageGetTopDealer(bestCut2);
   }
   cribbageGetCribPos(loc);
   if ( theCards.cardsGetCardFaceDir(bestCut) == true || theCards.cardsGetCardFaceDir(bestCut2) == true ) {
      theCards.cardsSetCardPosition(0, loc[0], loc[1], bestCut, 6);
      theCards.cardsSetCardPosition(0, loc[0], loc[1], bestCut2, 6);
   }
   else {
      theCards.cardsSetCardPosition(0, loc[0], loc[1], bestCut, 2);
      theCards.cardsSetCardPosition(0, loc[0], loc[1], bestCut2, 2);
   }
   // Closes the gaps: for each empty slot among 0 to 3, every later card moves down one slot and
   // the same slot is checked again. With four cards left in six slots, slots 0 to 3 end up full.
   for ( i = 0; i < 4; i++ ) {
      if ( cribbageDoingAutoMove == true )
         cardIndex   = cribbageGetTopColumn(i);
      else
         cardIndex   = cribbageGetTopDealer(i);
      if ( cardIndex == 127 ) {
         for ( j = i + 1; j < 6; j++ ) {
            if ( cribbageDoingAutoMove == true )
               cardIndex   = cribbageGetTopColumn(j);
            else
               cardIndex   = cribbageGetTopDealer(j);
            if ( cardIndex != 127 ) {
               if ( cribbageDoingAutoMove == true )
                  cribbageGetColumnPos(j - 1, loc);
               else
                  cribbageGetDealerPos(j - 1, loc);
               theCards.cardsSetCardPosition(0, loc[0], loc[1], cardIndex, 1);
            }
         }
         i--;
      }
   }
   
   // The player's toss completed the crib, so play starts with the non-dealer, the starter turns
   // face up, and a jack starter gives the dealer 2.
   if ( cribbageDoingAutoMove == true ) {
      cribbageDrawPicMessage(PIC_RESET);
      cribbagePlayersTurn    = !cribbagePlayersDeal;
      theCards.cardsSetPlaceType(10, 102);
      cardIndex               = cribbageGetTopStock();
      theCards.cardsSetCardFaceDir(true, cardIndex, 1);
      cardIndex               = theCards.cardsIndexToRank(cardIndex);
      if ( cardIndex == 11 )
         cribbageAddScore(SCORE_JACK_START, cribbagePlayersDeal, true);
      if ( cribbagePlayersTurn == true )
        cribbageMakeUndo();
      return;
   }
   // After the computer's toss the player is asked to toss, and clicks on slot cards are then
   // taken as tosses.
   cribbageDrawPicMessage(PIC_TOSS_CARDS);
   cribbagePlayersTurn    = true;
   cribbageMakeUndo();
}

/// <summary>
/// Clamps both scores to 0 to 121 and reports a win only while no other message and no breakdown is
/// showing. A loss is read from PIC_YOU_LOSE instead.
/// </summary>
private bool cribbageIsGameWon() {
   if ( cribbageScore < 0 )
      cribbageScore     = 0;
   if ( cribbageDealerScore < 0 )
      cribbageDealerScore = 0;
   
   if ( cribbageScore > 121 )
      cribbageScore     = 121;
   if ( cribbageDealerScore > 121 )
      cribbageDealerScore = 121;
   
   gameMaxScore         = 121;
   gameCurScore         = cribbageScore;
   if ( cribbageCurPic != PIC_NONE && cribbageCurPic != PIC_YOU_WIN )
      return false;
   if ( cribbageScoreBreakdownOn != 0 )
      return false;
   return ( gameCurScore >= gameMaxScore );
}

/// <summary>
/// Starts a new game: zeroes scores and stages, alternates the first dealer, shuffles, and lays out
/// the engine places: 100 for the stock, 101 for the crib, 102 at CRIBBAGE_CRIB_X and _Y, 1 to 4
/// for computer slots and 5 to 8 for player slots.
/// </summary>
private void cribbageInitGame() {
   int     i;
   int[]   loc        = new int[2];
   
   cribbageScore                     = 0;
   cribbageDealerScore            = 0;
   cribbageScoreBreakdownOn = 0;
   cribbageWaitTick              = 0;
   cribbageFinishCountdown             = 0;
   cribbageCurPic                  = PIC_NONE;
   cribbageAutoDelayPlayer       = cribbageAutoDelayDealer = 0;
   cribbageEndTheGame                 = false;
   cribbageEasy                = false;
   
   theCards.cardsSetBoardSize(CRIBBAGE_GAME_X,
                              CRIBBAGE_GAME_Y,
                              CRIBBAGE_GAME_X,
                              CRIBBAGE_GAME_Y);
   
   cribbagePlayerStarts    = !cribbagePlayerStarts;
   cribbagePlayersDeal     = cribbagePlayerStarts;
   
   theCards.cardsSetCribbageScore(0, false, false);
   theCards.cardsSetCribbageScore(0, true, false);

   cribbageDoShuffle(true);
   
   // All 104 places are cleared after the shuffle, so place 101, set by cribbageDoShuffle, is set
   // again below.
   for ( i = 0; i < 104; i++ ) {
      theCards.cardsSetPlaceVisible(false, (byte)i);
      theCards.cardsSetPlacePosition(0, 0, 0, (byte)i);
      theCards.cardsSetPlaceAngle(0, 0, 0, (byte)i);
      theCards.cardsSetPlaceType(0, (byte)i);
      theCards.cardsSetPlaceBuild(127, (byte)i);
   }
   
   cribbageGetStockPos(loc);
   theCards.cardsSetPlacePosition(loc[0], loc[1], 0, 100);
   theCards.cardsSetPlaceType(0, 100);
   theCards.cardsSetPlaceVisible(true, 100);
   
   cribbageGetCribPos(loc);
   theCards.cardsSetPlacePosition(loc[0], loc[1], 0, 101);
   theCards.cardsSetPlaceType(0, 101);
   theCards.cardsSetPlaceVisible(true, 101);

   theCards.cardsSetPlacePosition(CRIBBAGE_CRIB_X, CRIBBAGE_CRIB_Y, 0, 102);
   theCards.cardsSetPlaceType(11, 102);
   theCards.cardsSetPlaceVisible(true, 102);
   
   for ( i = 0; i < CRIBBAGE_NUM_DEALER; i++ ) {
      cribbageGetDealerPos(i, loc);
      theCards.cardsSetPlacePosition(loc[0], loc[1], 0, (byte)(i + 1));
      theCards.cardsSetPlaceType(0, (byte)(i + 1));
      theCards.cardsSetPlaceVisible(true, (byte)(i + 1));
   }
   
   for ( i = 0; i < CRIBBAGE_NUM_COLUMNS; i++ ) {
      cribbageGetColumnPos(i, loc);
      theCards.cardsSetPlacePosition(loc[0], loc[1], 0, (byte)(i + 4 + 1));
      theCards.cardsSetPlaceType(0, (byte)(i + 4 + 1));
      theCards.cardsSetPlaceVisible(true, (byte)(i + 4 + 1));
   }
}

/// <summary>
/// Any drag request with an out array is allowed but marked as not droppable; without one, the card
/// cannot move.
/// </summary>
private bool cribbageCardCanMove(byte cardIndex, byte[] cardArray,
                                 bool[] noDrop) {
   if ( noDrop != null ) {
      noDrop[0] = true;
      cribbageCantDrop[0] = true;
      return true;
   }
   return false;
}

/// <summary>
/// A drop is accepted only with count 0, and then the first card's current position is given back
/// as the move target.
/// </summary>
private byte cribbageLegalizeMove(byte[] cardArray,
                                  int[] moveXY,
                                  int count,
                                  byte bestPos) {
   if ( count != 0 )
      return 0;
   theCards.cardsGetCardPosition(moveXY, cardArray[0], 0);
   return 1;
}

/// <summary>
/// Handles a press on the board. It acknowledges the game end, skips pauses, advances breakdowns,
/// passes a turn the player cannot use, tosses during PIC_TOSS_CARDS and plays a slot card to the
/// waste. Any other press starts a drag that cannot drop.
/// </summary>
private void cribbageClick(int theTime, int x, int y, byte modifier) {
   int       loc1;
   byte      card, card1, card2;
   bool      suppress, noDrag;
   if ( cribbageNewGame != 0 )
      return;
   // A click on the win or lose message ends the game at the next tick.
   if ( cribbageCurPic == PIC_YOU_WIN || cribbageCurPic == PIC_YOU_LOSE ) {
      cribbageEndTheGame           = true;
      return;
   }
   // noDrag blocks the drag at the end while a wait or countdown was running.
   if ( cribbageWaitTick != 0 )
      noDrag         = true;
   else if ( cribbageFinishCountdown != 0 ) {
      // During the end-of-hand pause, a click only shortens the pause.
      if ( cribbageScore < 121 && cribbageDealerScore < 121 ) {
         cribbageFinishCountdown = 9999;
         return;
      }
      noDrag         = true;
   }
   else
      noDrag         = false;
   // The click clears both timers, so it also cuts short the player's go wait.
   cribbageWaitTick              = 0;
   cribbageFinishCountdown             = 0;
   // At game end, a click closes any breakdown and shows the lose message when the computer won.
   if ( cribbageScore >= 121 || cribbageDealerScore >= 121 ) {
      if ( cribbageScoreBreakdownOn != 0 ) {
         cribbageDrawScoreBreakdown(true);
         cribbageScoreBreakdownOn = 0;
      }
      if ( cribbageDealerScore >= 121 && cribbageScore < 121 &&
           cribbageCurPic != PIC_YOU_LOSE ) {
         cribbageDrawPicMessage(PIC_YOU_LOSE);
         cribbageMakeUndo();
      }
      return;
   }
   int[] tempLoc         = new int[2];
   // Breakdown clicks: stage 1 scores the dealer's hand. Stage 2 lays the crib's cards on the
   // dealer's slots 0 to 3, so the slot tops become the crib, and scores them as stage 3. Stage 3
   // closes, passes the deal and reshuffles.
   if ( cribbageScoreBreakdownOn != 0 ) {
      if ( cribbageScoreBreakdownOn == 1 ) {
         cribbageAddHandScore(null, cribbagePlayersDeal, 2);
         cribbageMakeUndo();
         return;
      }
      if ( cribbageScoreBreakdownOn == 2 ) {
         for ( byte i = 0; i < 4; i++ ) {
            if ( cribbagePlayersDeal == true )
               this.cribbageGetColumnPos(i, tempLoc);
            else
                this.cribbageGetDealerPos(i, tempLoc);
            theCards.cardsSetCardPosition(0, tempLoc[0], tempLoc[1], cribbageGetTopCrib(), 6);
         }
         cribbageAddHandScore(null, cribbagePlayersDeal, 3);
         cribbageMakeUndo();
         return;
      }
      cribbageDrawScoreBreakdown(true);
      cribbageScoreBreakdownOn = 0;
      cribbagePlayersDeal      = !cribbagePlayersDeal;
      cribbageDoShuffle(false);
      return;
   }
   // A player whose turn it is but who cannot fit a card loses the turn with this click. If the
   // computer cannot play either, the count closes.
   if ( cribbagePlayersTurn == true && !cribbageCanPlayCard(true) ) {
      cribbagePlayersTurn = false;
      if ( !cribbageCanPlayCard(false) )
         cribbageEnd31();
      return;
   }
   cribbageCantDrop[0]     = false;
   // The point maps to a deck index and then to a card index; 127 means no card there.
   card1          = theCards.cardsPointToDeckIndex(x, y);
   if ( card1 == 127 )
      return;
   card2          = theCards.cardsDeckToCardIndex(card1);
   loc1           = cribbageGetCardLocation(card2);
   // During the toss, any player slot card goes to the crib. When the crib holds 4 cards, the
   // computer's two and the player's two, the slots close up, play starts with the non-dealer, and
   // the starter is turned.
   if ( cribbageCurPic == PIC_TOSS_CARDS &&
        loc1 >= 0 && loc1 < 60 ) {
      cribbageGetCribPos(tempLoc);
      theCards.cardsSetCardPosition(0, tempLoc[0], tempLoc[1], card2, 6);
      byte cr = 0;
      card = cribbageGetTopCrib();
      // Counts the crib cards by walking down from the top.
      while ( card != 127 ) {
         cr++;
         card        = cribbageGetCardBelow(card);
      }
      if ( cr == 4 ) {
         for ( byte i = 0; i < 4; i++ ) {
            if ( cribbageGetTopColumn(i) == 127 ) {
               for ( byte j = (byte)(i + 1); j < 6; j++ ) {
                  card  = cribbageGetTopColumn(j);
                  if ( card != 127 ) {
                     cribbageGetColumnPos(j - 1, tempLoc);
                     theCards.cardsSetCardPosition(0, tempLoc[0], tempLoc[1], card, 1);
                  }
               }
               i--;
            }
         }
         cribbageDrawPicMessage(PIC_RESET);
         cribbagePlayersTurn     = !cribbagePlayersDeal;
         // Starting both delays at this click makes the computer wait 45 ticks before its first
         // play.
         cribbageAutoDelayPlayer = cribbageAutoDelayDealer = theTime;
         theCards.cardsSetPlaceType(10, 102);
         card           = cribbageGetTopStock();
         theCards.cardsSetCardFaceDir(true, card, 1);
         card           = theCards.cardsIndexToRank(card);
         if ( card == 11 )
            cribbageAddScore(SCORE_JACK_START, cribbagePlayersDeal, true);
         if ( cribbagePlayersTurn == true )
            cribbageMakeUndo();
      }
      else {
         cribbageMakeUndo();
      }
      return;
   }
   // Plays are blocked while a message other than the computer's go shows, or when it is not the
   // player's turn.
   suppress     = false;
   if ( cribbageCurPic != PIC_NONE && cribbageCurPic != PIC_DEALER_SAYS_GO )
      suppress  = true;
   if ( cribbagePlayersTurn == false )
      suppress  = true;
   if ( suppress == false && loc1 < 60 && loc1 != 127 ) {
      byte wasteVal  = cribbageGetWasteScore();
      byte myVal     = theCards.cardsIndexToRank(card2);
      if ( myVal >= 11 && myVal <= 13 )
         myVal = 10;
      // A card that would take the count past 31 is refused with an alert.
      if ( wasteVal + myVal > 31 ) {
         cribbageAlertText = theStrings.getString(appStrings.APP_STR_CRIB_ALERT_31);
         return;
      }
   }
   if ( suppress == false && loc1 < 60 && loc1 != 127 ) {
      if ( cribbageCurPic != PIC_NONE )
         cribbageDrawPicMessage(PIC_RESET);
      card           = cribbageGetTopWaste();
      if ( card != 127 ) {
         theCards.cardsGetCardPosition(tempLoc, card, 0);
         tempLoc[0]            += CRIBBAGE_WASTE_SPACE;
      }
      else
         cribbageGetWastePos(tempLoc);
      // Player cards go at y 126, which cribbageDoUndo reads as ownership.
      tempLoc[1]  = 126;
      theCards.cardsSetCardPosition(0, tempLoc[0], tempLoc[1], card2, 2);
      cribbageCardOwner[cribbageCardIndex]        = true;
      cribbageCardIndex++;
      cribbageScoreCard(127);
      // The eighth card finishes the hand, with a snapshot unless someone has 121. A count of 31
      // closes the count; otherwise the turn passes to the computer.
      if ( cribbageCardIndex >= 8 ) {
         cribbageFinishHand(true);
         if ( cribbageScore < 121 && cribbageDealerScore < 121 )
            cribbageMakeUndo();
      }
      else if ( cribbageGetWasteScore() == 31 )
         cribbageEnd31();
      else
         cribbagePlayersTurn = false;
      cribbageAutoDelayPlayer = cribbageAutoDelayDealer = theTime;
      return;
   }
   // While a wait or countdown was running, a press that played nothing does not start a drag.
   if ( noDrag )
      return;
   if ( !cribbageCardCanMove(card2, null, cribbageCantDrop) )
      return;
   // The drag pile runs from the pressed card to the top of its pile; cribbageCardCanMove above
   // has already flagged it as not droppable.
   cribbageBuildCardArray(cribbageCardArray, card2);
   if ( cribbageCurPic != PIC_NONE || cribbagePlayersTurn == false )
      theCards.cardsAnimateCards(cribbageCardArray, cribbageCurTicks, x, y, 1, true, false);
   else
      theCards.cardsAnimateCards(cribbageCardArray, cribbageCurTicks, x, y, 1, true, true);
}

/// <summary>
/// Runs one step for the player when the host asks for an auto move. Breakdown stages step as a
/// click would, the toss stage tosses for the player, and a finished game restarts with the deal
/// passed on. During play, a tick runs with cribbageDoingAutoMove set, so the state machine plays
/// the player's card.
/// </summary>
private void cribbageDoAutoMove() {
   gameProc command           = null;
   int[]    loc               = null;
   if ( cribbageScoreBreakdownOn != 0 ) {
      if ( cribbageScoreBreakdownOn == 1 ) {
         cribbageAddHandScore(null, cribbagePlayersDeal, 2);
         cribbageMakeUndo();
         return;
      }
      if ( cribbageScoreBreakdownOn == 2 ) {
         byte i;
         loc  = new int[2];
         for ( i = 0; i < 4; i++ ) {
            if ( cribbagePlayersDeal == true )
               cribbageGetColumnPos(i, loc);
            else
               cribbageGetDealerPos(i, loc);
            theCards.cardsSetCardPosition(0, loc[0], loc[1], cribbageGetTopCrib(), 6);
         }
         cribbageAddHandScore(null, cribbagePlayersDeal, 3);
         cribbageMakeUndo();
         loc  = null;
         return;
      }
      cribbageDrawScoreBreakdown(true);
      cribbageScoreBreakdownOn = 0;
      cribbagePlayersDeal      = !cribbagePlayersDeal;
      cribbageDoShuffle(false);
      return;
   }
   if ( cribbageCurPic == PIC_TOSS_CARDS ) {
      cribbageDoingAutoMove = true;
      cribbageBeginPlay();
      cribbageDoingAutoMove = false;
   }
   else if ( cribbageScore >= 121 || cribbageDealerScore >= 121 ) {
      // Unlike cribbageInitGame, this keeps cribbagePlayerStarts and the engine places, and resets
      // only the scores, the message and the end flag.
      cribbageScore = cribbageDealerScore = 0;
      cribbageCurPic = PIC_NONE;
      cribbageEndTheGame = false;
      cribbagePlayersDeal = !cribbagePlayersDeal;
      cribbageDoShuffle(false);
   }
   else if ( cribbageNewGame == 0 ) {
      // The made-up tick command uses action 4 and the current tick, so the player's card is
      // played only if more than 45 ticks have passed since the last move.
      command                = new gameProc();
      command.action         = 4;
      command.curScore       = 0;
      command.maxScore       = 0;
      command.mouseX         = 0;
      command.mouseY         = 0;
      command.gameWon        = false;
      command.gameLost       = false;
      cribbageDoingAutoMove  = true;
      cribbageMain(command, cribbageCurTicks);
      cribbageDoingAutoMove  = false;
   }
}

/// <summary>
/// Frees the text objects and drops the array and engine references; calls that use theCards fail
/// after this.
/// </summary>
public void dispose() {
   if ( cribbageMyStrPicMsg != null ) {
      cribbageMyStrPicMsg.dispose();
      cribbageMyStrPicMsg    = null;
   }
   if ( cribbageMyStrWaste != null ) {
      cribbageMyStrWaste.dispose();
      cribbageMyStrWaste     = null;
   }
   if ( cribbageMyStrBreakdown != null ) {
      cribbageMyStrBreakdown.dispose();
      cribbageMyStrBreakdown = null;
   }
   if ( cribbageMyStrSubScore != null ) {
      cribbageMyStrSubScore.dispose();
      cribbageMyStrSubScore  = null;
   }
   if ( cribbageMyStrScore != null ) {
      if ( cribbageMyStrScore[0] != null ) {
         cribbageMyStrScore[0].dispose();
         cribbageMyStrScore[0] = null;
      }
      if ( cribbageMyStrScore[1] != null ) {
         cribbageMyStrScore[1].dispose();
         cribbageMyStrScore[1] = null;
      }
      cribbageMyStrScore     = null;
   }
   
   if ( cribbageColorWhite != null )
      cribbageColorWhite     = null;
   if ( cribbageColorGreen != null )
      cribbageColorGreen     = null;
   if ( cribbageColorAmber != null )
      cribbageColorAmber     = null;
   if ( cribbageColorFrame != null )
      cribbageColorFrame     = null;
   if ( cribbageColorShadow != null )
      cribbageColorShadow    = null;
   if ( gameSizeBack != null )
      gameSizeBack           = null;
   if ( gameSizeCard != null )
      gameSizeCard           = null;
   if ( gameSizeMarg != null )
      gameSizeMarg           = null;
   if ( cribbage2DBounds != null )
      cribbage2DBounds       = null;
   
   if ( this.cribbageCardArray != null )
      cribbageCardArray       = null;
   if ( this.cribbageCardOwner != null )
      cribbageCardOwner       = null;
   if ( cribbageCantDrop != null )
      cribbageCantDrop        = null;
   
   theStrings                = null;
   theCards                  = null;
}

/// <summary>
/// Calls trash on every text object but keeps the objects, unlike dispose and command 2.
/// </summary>
public void unload() {
   if ( cribbageMyStrPicMsg != null )
      cribbageMyStrPicMsg.trash(true, false, false);
   if ( cribbageMyStrWaste != null )
      cribbageMyStrWaste.trash(true, false, false);
   if ( cribbageMyStrBreakdown != null )
      cribbageMyStrBreakdown.trash(true, false, false);
   if ( cribbageMyStrSubScore != null )
      cribbageMyStrSubScore.trash(true, false, false);
   if ( cribbageMyStrScore != null ) {
      if ( cribbageMyStrScore[0] != null )
         cribbageMyStrScore[0].trash(true, false, false);
      if ( cribbageMyStrScore[1] != null )
         cribbageMyStrScore[1].trash(true, false, false);
   }
}

/// <summary>
/// Draws the overlay for one frame and stores the render engine and bounds that every text method
/// reads. In the splash view all alphas drop near zero and the peg marks vanish.
/// </summary>
public void cribbage2DDraw(render renderEngine,
                           int top,
                           int left,
                           int bottom,
                           int right,
                           bool inSplash) {
   theRender                        = renderEngine;

   if ( inSplash == true ) {
      cribbageColorWhite[3]  = cribbageColorGreen[3] = cribbageColorAmber[3] = 0.1f;
      cribbageColorShadow[3] = 0.075f;
      cribbageColorFrame[3]  = 0.025f;

      cribbageColorPegA[3]   = cribbageColorPegB[3] = 0.0f;
   }
   else {
      cribbageColorWhite[3]  = cribbageColorGreen[3] = cribbageColorAmber[3] = 1.0f;
      cribbageColorShadow[3] = 0.5f;
      cribbageColorFrame[3]  = 1.0f;

      cribbageColorPegA[3]   = cribbageColorPegB[3] = 1.0f;
   }
   
   cribbage2DBounds[0]        = top;
   cribbage2DBounds[1]        = left;
   cribbage2DBounds[2]        = bottom;
   cribbage2DBounds[3]        = right;
   
   cribbageDrawScore(false, false);
   cribbageDrawScore(true, false);
   cribbageDrawWasteScore(false);
   cribbageDrawScoreBreakdown(false);
   if ( cribbageCurPic != PIC_NONE )
      cribbageDrawPicMessage(PIC_DRAW);
}

/// <summary>
/// Returns false for every action.
/// </summary>
public bool cribbage2DClick(int x,
                            int y,
                            int action) {
   if ( action == 0 )
      return false;
   if ( action == 1 )
      return false;
   if ( action == 2 ) {
      return false;
   }
   return false;
}

public void cribbageAnimEndProc(byte[] cardArray) {
}

public void cribbageAlertProc(bool resultIsYes) {
}

/// <summary>
/// Entry point for host commands, dispatched on command.action. The engine's background, card and
/// margin sizes are fetched first on every call.
/// </summary>
public void cribbageMain(gameProc command, int theTime) {
   cribbageCurTicks              = theTime;

   theCards.cardsGetBackgroundSize(gameSizeBack);
   theCards.cardsGetCardSize(gameSizeCard);
   theCards.cardsGetMarginSize(gameSizeMarg);
   
   int[]   tempLoc;
   int     i, temp;
   
   switch ( command.action ) {
      // 1 starts a game and declares which options the game uses. A nonzero variation starts both
      // sides at 60.
      case 1                                 : {
         command.usesEasy              = true;
         command.usesAutoPlay          = false;
         command.usesPlayFromFoun      = false;
         command.usesAutoFlip          = false;

         cribbageInitGame();
         if ( command.variation != 0 )
            cribbageScore = cribbageDealerScore = 60;
         break;
      }
      // 2 frees the text objects; the next draw makes them again.
      case 2                                 : {
         if ( cribbageMyStrPicMsg != null ) {
            cribbageMyStrPicMsg.dispose();
            cribbageMyStrPicMsg = null;
         }
         if ( cribbageMyStrWaste != null ) {
            cribbageMyStrWaste.dispose();
            cribbageMyStrWaste  = null;
         }
         if ( cribbageMyStrBreakdown != null ) {
            cribbageMyStrBreakdown.dispose();
            cribbageMyStrBreakdown = null;
         }
         if ( cribbageMyStrSubScore != null ) {
            cribbageMyStrSubScore.dispose();
            cribbageMyStrSubScore  = null;
         }
         if ( cribbageMyStrScore != null ) {
            if ( cribbageMyStrScore[0] != null ) {
               cribbageMyStrScore[0].dispose();
               cribbageMyStrScore[0] = null;
            }
            if ( cribbageMyStrScore[1] != null ) {
               cribbageMyStrScore[1].dispose();
               cribbageMyStrScore[1] = null;
            }
         }
         break;
      }
      // 3 takes the easy setting, which changes only the toss search's trial scoring.
      case 3                                 : {
         cribbageEasy             = command.easy;
         break;
      }
      // 4 is the tick: it places the text anchors, reports a win or loss, advances the end-of-hand
      // pause and runs the stage machine.
      case 4                                 : {
         // The count text anchors 50 units from player slot 3's position, and the breakdown text
         // at computer slot 0's position plus (9, 145); both are turned into screen points.
         tempLoc        = new int[3];
         tempLoc[2]     = 0;
         this.cribbageGetColumnPos(3, tempLoc);
         tempLoc[1]  -= 50;
         theCards.cardsGridToRealPosition(tempLoc);
         theCards.cards3DPointTo2D(tempLoc);
         cribbageWasteX     = tempLoc[0];
         cribbageWasteY     = tempLoc[1];
         
         tempLoc[2]  = 0;
         this.cribbageGetDealerPos(0, tempLoc);
         tempLoc[0] += 9;
         tempLoc[1] += 145;
         theCards.cardsGridToRealPosition(tempLoc);
         theCards.cards3DPointTo2D(tempLoc);
         cribbageBreakdownX     = tempLoc[0];
         cribbageBreakdownY     = tempLoc[1];
         
         command.gameWon                  = cribbageIsGameWon();
         command.curScore                 = gameCurScore;
         command.maxScore                 = gameMaxScore;
         if ( cribbageCurPic == PIC_YOU_LOSE )
            command.gameLost              = true;
         else
            command.gameLost              = false;
         // A result reaches the host only after the player has clicked the message, which sets
         // cribbageEndTheGame. Before that, the message is shown once, a snapshot is taken, and
         // both flags are cleared.
         if ( command.gameWon == true || command.gameLost == true ) {
            if ( cribbageEndTheGame == true ) {
               cribbageDrawPicMessage(PIC_RESET);
            }
            else {
               if ( cribbageCurPic != PIC_YOU_WIN && cribbageCurPic != PIC_YOU_LOSE ) {
                  if ( command.gameWon == true )
                     cribbageDrawPicMessage(PIC_YOU_WIN);
                  else
                     cribbageDrawPicMessage(PIC_YOU_LOSE);
                  cribbageMakeUndo();
               }
               command.gameWon       = command.gameLost = false;
            }
         }
         // command.mouseX carries the computer's score back to the host.
         command.mouseX      = cribbageDealerScore;
         
         cribbageFinishHand(false);
         // An expired wait is reset to 0 first, so a stored player's go message stops drawing.
         if ( cribbageCurTicks >= cribbageWaitTick )
            cribbageWaitTick     = 0;
         // Stage machine, one step per tick: 9 after a load returns to play, 1 deals and 2 runs
         // the computer's toss. Otherwise the side to move plays once 45 ticks have passed. The
         // player's branch runs only inside cribbageDoAutoMove, and the computer's branch waits
         // while the toss message shows.
         if ( cribbageCurTicks < cribbageWaitTick ) {
            // still waiting
         }
         else if ( cribbageNewGame == 9 )
            cribbageNewGame      = 0;
         else if ( cribbageNewGame == 1 )
            cribbageDeal();
         else if ( cribbageNewGame == 2 )
            cribbageBeginPlay();
         else if ( cribbageDoingAutoMove == true &&
                   cribbagePlayersTurn == true &&
                   cribbageScoreBreakdownOn == 0 && cribbageCardIndex < 8 ) {
            if ( theTime > cribbageAutoDelayPlayer + 45 ) {
               cribbageHaveDealerPlayCard();
               cribbageAutoDelayPlayer = cribbageAutoDelayDealer = theTime;
            }
         }
         else if ( cribbageDoingAutoMove == false &&
                   cribbagePlayersTurn == false &&
                   cribbageScoreBreakdownOn == 0 &&
                   cribbageCardIndex < 8 &&
                   cribbageCurPic != PIC_TOSS_CARDS ) {
            if ( theTime > cribbageAutoDelayDealer + 45 ) {
               cribbageHaveDealerPlayCard();
               cribbageAutoDelayDealer = cribbageAutoDelayPlayer = theTime;
            }
         }
         break;
      }
      // 5 and 6 answer the engine's drag questions, and 7 always answers false.
      case 5                                 : {
         command.result = cribbageCardCanMove(command.cardIndex,
                                               command.cardArray,
                                               command.noDrop);
         break;
      }
      case 6                                 : {
         command.resultByte = cribbageLegalizeMove(command.cardArray,
                                                    command.moveXY,
                                                    command.count,
                                                    command.bestPos);
         break;
      }
      case 7                                 : {
         command.result = false;
         break;
      }
      // 8 is a press, where x and y of -8888 ask for an auto move. The alert text goes back on
      // every command 8 and is then cleared.
      case 8                                 : {
         if ( command.clickUp == false ) {
            if ( command.x == -8888 && command.y == -8888 )
               cribbageDoAutoMove();
            else
               cribbageClick(theTime,
                              command.x, command.y,
                              command.modifier);
         }
         command.text = cribbageAlertText;
         command.queryUser = false;
         cribbageAlertText = null;
         break;
      }
      // 9 restores a snapshot and sets place 102's type to match the toss stage.
      case 9                                 : {
         cribbageDoUndo(command.userData1,
                         command.userData2);
         if ( cribbageCurPic == PIC_TOSS_CARDS )
            theCards.cardsSetPlaceType(11, 102);
         else
            theCards.cardsSetPlaceType(10, 102);
         break;
      }
      // 10 saves and 11 loads, and both must keep the same order: six integers, eight booleans,
      // thirteen bytes, then three booleans.
      case 10                                : {
         command.prefs.writeInt32(null, cribbageScore);
         command.prefs.writeInt32(null, cribbageDealerScore);
         command.prefs.writeInt32(null, cribbageLastScorePlayer1);
         command.prefs.writeInt32(null, cribbageLastScorePlayer2);
         command.prefs.writeInt32(null, cribbageLastScoreDealer1);
         command.prefs.writeInt32(null, cribbageLastScoreDealer2);
         for ( i = 0; i < 8; i++ )
            command.prefs.writeBoolean(null, cribbageCardOwner[i]);
         command.prefs.writeByte(null, cribbageCardIndex);
         command.prefs.writeByte(null, (byte)cribbageCurPic);
         command.prefs.writeByte(null, (byte)num15);
         command.prefs.writeByte(null, (byte)num2Kind);
         command.prefs.writeByte(null, (byte)num3Kind);
         command.prefs.writeByte(null, (byte)num4Kind);
         command.prefs.writeByte(null, (byte)numSeq3);
         command.prefs.writeByte(null, (byte)numSeq4);
         command.prefs.writeByte(null, (byte)numSeq5);
         command.prefs.writeByte(null, (byte)numFlush4);
         command.prefs.writeByte(null, (byte)numFlush5);
         command.prefs.writeByte(null, (byte)numJackMatch);
         command.prefs.writeByte(null, cribbageScoreBreakdownOn);
         command.prefs.writeBoolean(null, cribbagePlayerStarts);
         command.prefs.writeBoolean(null, cribbagePlayersDeal);
         command.prefs.writeBoolean(null, cribbagePlayersTurn);
         break;
      }
      case 11                                : {
         cribbageScore           = command.prefs.readInt32(null, 0);
         cribbageDealerScore     = command.prefs.readInt32(null, 0);
         cribbageLastScorePlayer1 = command.prefs.readInt32(null, 0);
         cribbageLastScorePlayer2 = command.prefs.readInt32(null, 0);
         cribbageLastScoreDealer1 = command.prefs.readInt32(null, 0);
         cribbageLastScoreDealer2 = command.prefs.readInt32(null, 0);
         for ( i = 0; i < 8; i++ )
            cribbageCardOwner[i] = command.prefs.readBoolean(null, false);
         cribbageCardIndex    = command.prefs.readByte(null, 0);
         temp                 = command.prefs.readByte(null, 0);
         num15                = command.prefs.readByte(null, 0);
         num2Kind             = command.prefs.readByte(null, 0);
         num3Kind             = command.prefs.readByte(null, 0);
         num4Kind             = command.prefs.readByte(null, 0);
         numSeq3              = command.prefs.readByte(null, 0);
         numSeq4              = command.prefs.readByte(null, 0);
         numSeq5              = command.prefs.readByte(null, 0);
         numFlush4            = command.prefs.readByte(null, 0);
         numFlush5            = command.prefs.readByte(null, 0);
         numJackMatch         = command.prefs.readByte(null, 0);
         cribbageScoreBreakdownOn
                              = command.prefs.readByte(null, 0);
         cribbagePlayerStarts = command.prefs.readBoolean(null, false);
         cribbagePlayersDeal  = command.prefs.readBoolean(null, false);
         cribbagePlayersTurn  = command.prefs.readBoolean(null, false);
         // The saved message goes back through cribbageDrawPicMessage, which restarts the 120-tick
         // wait if it was the player's go. Stage 9 blocks clicks and snapshots until the next
         // tick.
         cribbageCurPic       = PIC_NONE;
         if ( temp != 0 )
            cribbageDrawPicMessage(temp);
         cribbageNewGame      = 9;
         tempLoc              = new int[2];
         cribbageGetCribPos(tempLoc);
         theCards.cardsSetPlacePosition(tempLoc[0], tempLoc[1], 0, 101);
         if ( cribbageCurPic == PIC_TOSS_CARDS )
            theCards.cardsSetPlaceType(11, 102);
         else
            theCards.cardsSetPlaceType(10, 102);
         break;
      }
      case 12                                : {
         break;
      }
      // 13 returns no text.
      case 13                                : {
         command.text               = null;
         break;
      }
      // 14 reports 121 as the value for data kind 2 when the host reads it.
      case 14                                : {
         if ( command.doingSetData == false &&
              command.whatData == 2 )
            command.whatValue = 121;
         break;
      }
      default                                : {
         break;
      }
   }
}
}
}
