using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using tools.common;
using tools.platform;
using solitaire.engine;
using solitaire.games;

namespace solitaire {

/// <summary>
/// The program's window. Main creates the strings, the card engine, the render and the cribbage
/// game; the window ticks the game, draws it, and hands it the player's clicks, drags and menu
/// commands.
/// </summary>
internal class cardTable : Form {

private const int CARD_TABLE_TICK_MS          = 33;
private const int CARD_TABLE_AUTO_MOVE        = -8888;

private cards           cardTableCards;
private render          cardTableRender;
private cribbage        cardTableGame;
private Timer           cardTableTimer;
private MenuItem        cardTableEasyItem;
private string          cardTableSavePath;
private int             cardTableTicks;
private int             cardTableVariation;
private int             cardTableGoal;
private bool            cardTableSplash               = true;

[STAThread]
public static void Main() {
   appStrings strings = new appStrings();
   cards cardsEngine  = new cards();
   Application.Run(new cardTable(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                              "cribbage", "cribbage.sav"),
                                 cardsEngine, new render(), new cribbage(strings, cardsEngine)));
}

/// <summary>
/// Shows the game that plays on cardsEngine; restores the one saved at savePath, else deals a
/// new one.
/// </summary>
public cardTable(string savePath, cards cardsEngine, render renderEngine, cribbage game) {
   cardTableSavePath  = savePath;
   cardTableCards     = cardsEngine;
   cardTableRender    = renderEngine;
   cardTableGame      = game;
   cardTableEasyItem  = new MenuItem("&Easy", (sender, e) => cardTableEasy());
   Menu               = new MainMenu(new MenuItem[] { new MenuItem("&Game", new MenuItem[] {
      new MenuItem("&New game", (sender, e) => cardTableNewGame(0)),
      new MenuItem("&Short game", (sender, e) => cardTableNewGame(1)),
      new MenuItem("&Undo", (sender, e) => cardTableUndo()),
      new MenuItem("&Auto move", (sender, e) => cardTablePress(CARD_TABLE_AUTO_MOVE, CARD_TABLE_AUTO_MOVE, 0)),
      cardTableEasyItem,
      new MenuItem("E&xit", (sender, e) => Close()) }) });
   Text               = "Cribbage";
   DoubleBuffered     = true;
   ClientSize         = new Size(800, 540);
   if ( File.Exists(cardTableSavePath) ) {
      using ( FileStream file = File.OpenRead(cardTableSavePath) ) {
         gameProc command  = cardTableCommand(11);
         command.prefs     = new prefsStream(file);
         cardTableCards.cardsRestore(command.prefs);
         cardTableRun(command);
      }
      cardTableSendEasy();
   }
   else
      cardTableNewGame(0);
   gameProc goal      = cardTableCommand(14);
   goal.doingSetData  = false;
   goal.whatData      = 2;
   cardTableGoal      = cardTableRun(goal).whatValue;
   cardTableTimer     = new Timer();
   cardTableTimer.Interval = CARD_TABLE_TICK_MS;
   cardTableTimer.Tick += (sender, e) => cardTableTick();
   cardTableTimer.Start();
}

private gameProc cardTableCommand(int action) {
   gameProc command   = new gameProc();
   command.action     = action;
   return command;
}

private gameProc cardTableRun(gameProc command) {
   cardTableGame.cribbageMain(command, cardTableTicks);
   return command;
}

/// <summary>
/// One tick: the game moves on, the title shows the scores and the goal, and a game that is won
/// or lost is followed by a new one.
/// </summary>
internal void cardTableTick() {
   cardTableTicks++;
   gameProc command   = cardTableRun(cardTableCommand(4));
   string title       = string.Format("Cribbage - you {0}, computer {1}, goal {2}",
                                      command.curScore, command.mouseX, cardTableGoal);
   if ( Text != title )
      Text            = title;
   if ( command.gameWon || command.gameLost )
      cardTableNewGame(cardTableVariation);
   Invalidate();
}

internal void cardTableNewGame(int variation) {
   cardTableVariation = variation;
   gameProc command   = cardTableCommand(1);
   command.variation  = variation;
   cardTableRun(command);
   cardTableEasyItem.Enabled = command.usesEasy;
   cardTableSendEasy();
   Invalidate();
}

internal void cardTableEasy() {
   cardTableEasyItem.Checked = !cardTableEasyItem.Checked;
   cardTableSendEasy();
}

private void cardTableSendEasy() {
   gameProc command   = cardTableCommand(3);
   command.easy       = cardTableEasyItem.Checked;
   cardTableRun(command);
}

internal void cardTableUndo() {
   int[] userData     = new int[2];
   if ( cardTableCards.cardsUndo(userData) == false )
      return;
   gameProc command   = cardTableCommand(9);
   command.userData1  = userData[0];
   command.userData2  = userData[1];
   cardTableRun(command);
   Invalidate();
}

/// <summary>
/// A press at a window pixel; the first one only ends the splash.
/// </summary>
internal void cardTableClick(int x, int y, byte modifier) {
   if ( cardTableSplash ) {
      cardTableSplash = false;
      Invalidate();
      return;
   }
   if ( cardTableGame.cribbage2DClick(x, y, 0) == false )
      cardTablePress(x, y, modifier);
}

/// <summary>
/// The game's click at a window pixel, or its auto move at -8888, -8888. A refused card's alert
/// is shown to the player.
/// </summary>
internal void cardTablePress(int x, int y, byte modifier) {
   cardTableSplash    = false;
   gameProc command   = cardTableCommand(8);
   command.x          = x;
   command.y          = y;
   command.clickUp    = false;
   command.modifier   = modifier;
   cardTableRun(command);
   Invalidate();
   if ( command.text != null )
      MessageBox.Show(this, command.text, "Cribbage");
}

protected override void OnMouseDown(MouseEventArgs e) {
   base.OnMouseDown(e);
   cardTableClick(e.X, e.Y, (byte)( (int)ModifierKeys >> 16 ));
}

protected override void OnMouseMove(MouseEventArgs e) {
   base.OnMouseMove(e);
   cardTableDrag(e.X, e.Y);
}

protected override void OnMouseUp(MouseEventArgs e) {
   base.OnMouseUp(e);
   cardTableDrop(e.X, e.Y);
}

/// <summary>
/// Cards that the game started to drag follow the pointer.
/// </summary>
internal void cardTableDrag(int x, int y) {
   if ( cardTableCards.cardsGetDragCards() == null )
      return;
   cardTableGame.cribbage2DClick(x, y, 1);
   cardTableCards.cardsDragCards(x, y);
   Invalidate();
}

/// <summary>
/// Ends a drag: the game says whether the cards may move and where they land, and they are laid
/// there.
/// </summary>
internal void cardTableDrop(int x, int y) {
   byte[] list        = cardTableCards.cardsGetDragCards();
   if ( list == null )
      return;
   cardTableGame.cribbage2DClick(x, y, 2);
   gameProc command   = cardTableCommand(8);
   command.x          = x;
   command.y          = y;
   command.clickUp    = true;
   cardTableRun(command);
   gameProc canMove   = cardTableCommand(5);
   canMove.cardIndex  = list[0];
   canMove.cardArray  = list;
   canMove.noDrop     = new bool[1];
   cardTableRun(canMove);
   gameProc legalize  = cardTableCommand(6);
   legalize.cardArray = list;
   legalize.moveXY    = new int[3];
   legalize.count     = 0;
   legalize.bestPos   = 127;
   cardTableRun(legalize);
   cardTableCards.cardsDropCards(canMove.result && legalize.resultByte != 0 ? legalize.moveXY : null);
   cardTableGame.cribbageAnimEndProc(list);
   Invalidate();
}

protected override void OnPaint(PaintEventArgs e) {
   cardTableCards.cardsDraw(cardTableRender);
   cardTableGame.cribbage2DDraw(cardTableRender, 0, 0, ClientSize.Height, ClientSize.Width, cardTableSplash);
   if ( cardTableSplash ) {
      myString title  = new myString(cardTableRender.renderGL, "Cribbage", ClientSize.Height / 8, new float[] { 1.0f, 1.0f, 0.8f, 1.0f }, true);
      title.draw((int)( ClientSize.Width - title.getWidth(false) ) / 2, ClientSize.Height / 2, 0, null);
      title.dispose();
   }
   e.Graphics.DrawImageUnscaled(cardTableRender.renderBitmap, 0, 0);
}

/// <summary>
/// A new size gets a drawing surface of its own, and the game lets go of the text made for the
/// old one; a minimized window lets go of what its text holds.
/// </summary>
protected override void OnResize(EventArgs e) {
   base.OnResize(e);
   if ( cardTableGame == null )
      return;
   if ( WindowState == FormWindowState.Minimized )
      cardTableGame.unload();
   else
      cardTableResize();
}

private void cardTableResize() {
   int width          = Math.Max(1, ClientSize.Width);
   int height         = Math.Max(1, ClientSize.Height);
   cardTableRender.renderSetSize(width, height);
   cardTableCards.cardsSetWindowSize(width, height);
   cardTableRun(cardTableCommand(2));
   Invalidate();
}

/// <summary>
/// Saves the engine's table and then the game in one file, and lets the game go.
/// </summary>
protected override void OnFormClosed(FormClosedEventArgs e) {
   cardTableTimer.Stop();
   Directory.CreateDirectory(Path.GetDirectoryName(cardTableSavePath));
   using ( FileStream file = File.Create(cardTableSavePath) ) {
      gameProc command   = cardTableCommand(10);
      command.prefs      = new prefsStream(file);
      cardTableCards.cardsSave(command.prefs);
      cardTableRun(command);
   }
   cardTableGame.dispose();
   base.OnFormClosed(e);
}
}
}
