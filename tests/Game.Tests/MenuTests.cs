using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        [Fact]
        public void MenuShowsThePuzzlesWithThePremiumOnesDimmedWhileLocked()
        {
            using (Session game = new Session().Start())
            {
                string look = game.Look();
                Assert.Contains("Puzzle1 at (150, 220) drawn, size 200x150", look);
                Assert.Contains("Puzzle2 at (400, 220) drawn, alpha 0.5", look);
                Assert.Contains("Puzzle3 at (650, 220) drawn, alpha 0.5", look);
                Assert.Contains("InfoButton", look);
            }
        }
    }
}
