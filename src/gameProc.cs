/*
 * Carries one job between the program and a game: the caller sets action and the inputs that job
 * reads, passes the object in, then reads back the fields the game has filled.
 */
using tools.common;

namespace solitaire.engine {

/// <summary>
/// One command from the program to a game and the answers the game writes back, as plain fields.
/// </summary>
internal class gameProc {

/// <summary>
/// The tests send 1 for a new game in variation, 4 for a tick, 8 for a click at x and y, 9 for an
/// undo with userData1 and userData2, 11 for a restore from prefs and 14 for a query of whatData.
/// </summary>
public int             action;
public int             variation;
public bool            easy;
public bool            usesEasy;
public bool            usesAutoPlay;
public bool            usesPlayFromFoun;
public bool            usesAutoFlip;
public bool            gameWon;
public bool            gameLost;
public int             curScore;
public int             maxScore;
/// <summary>
/// After a tick the tests read the computer's score here.
/// </summary>
public int             mouseX;
public int             mouseY;
public bool            result;
public byte            cardIndex;
public byte[]          cardArray;
public bool[]          noDrop;
public byte            resultByte;
public int[]           moveXY;
public int             count;
public byte            bestPos;
public bool            clickUp;
public int             x;
public int             y;
public byte            modifier;
public string          text;
public bool            queryUser;
public int             userData1;
public int             userData2;
public prefsStream     prefs;
public bool            doingSetData;
public int             whatData;
public int             whatValue;
}
}
