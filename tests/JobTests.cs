using Xunit;

namespace RollAndJump.Tests
{
    /// <summary>
    /// One test for each job of the game, through the real Game.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void StartOpensFullScreenOnMenuWithSavedBest()
        {
            using (Game game = Play.Start("42"))
            {
                Assert.Equal("Menu", Play.State(game));
                Assert.Equal(42, Play.Get<int>(game, "score"));
                Assert.Equal(800, game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(480, game.GraphicsDevice.PresentationParameters.BackBufferHeight);
            }
            using (Game game = Play.Start(null))
            {
                Assert.Equal(0, Play.Get<int>(game, "score"));
            }
        }
    }
}
