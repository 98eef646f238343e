using Xunit;
using tools.common;
using solitaire.engine;
using solitaire.games;

public class smokeTests {
   [Fact]
   public void newGame() {
      cards engine = new cards();
      cribbage game = new cribbage(new appStrings(), engine);
      gameProc command = new gameProc();
      command.action = 1;
      game.cribbageMain(command, 0);
      Assert.True(command.usesEasy);
   }
}
