/*
 * Drives the real Game through Play, which writes highscore.dat, feeds mouse taps and Escape
 * presses as a user would, and reads private fields by reflection. Each test owns one Game in a
 * using block.
 */
using System.Collections.Generic;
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
            // Start writes "42" to highscore.dat before the game exists, so the menu is expected
            // to show it as the score, on an 800×480 back buffer.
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

        [Fact]
        public void TapInPlayAreaStartsRunAtZero()
        {
            using (Game game = Play.Start("7"))
            {
                // A tap at (100,100) must leave the menu and its score untouched; only the tap at
                // (400,360) starts a run at 0.
                Play.Tap(game, 100, 100);
                Assert.Equal("Menu", Play.State(game));
                Assert.Equal(7, Play.Get<int>(game, "score"));

                Play.Tap(game, 400, 360);
                Assert.Equal("Game", Play.State(game));
                Assert.Equal(0, Play.Get<int>(game, "score"));
            }
        }

        [Fact]
        public void TapDuringRunLiftsBall()
        {
            using (Game game = Play.Start(null))
            {
                Play.Tap(game, 400, 360);
                Player player = Play.Get<Player>(game, "player");
                // 430 is the ball's resting Y, the ground that RuleTests also lands on.
                Assert.Equal(430, player.CollisionRect.Y);

                Play.Tap(game, 400, 240);
                Assert.True(player.CollisionRect.Y < 430);
            }
        }

        [Fact]
        public void BackPausesTapResumesAndBackTwiceEndsRun()
        {
            using (Game game = Play.Start(null))
            {
                Play.Tap(game, 400, 360);
                // These frames must bring in at least one obstacle, or reading obstacles[0]
                // throws.
                Play.Frames(game, 35);
                // Back holds Escape for two frames, but GamePad reports Back only on the frame it
                // goes down, so each call is one press.
                Play.Back(game);
                Player player = Play.Get<Player>(game, "player");
                Obstacle obstacle = Play.Get<List<Obstacle>>(game, "obstacles")[0];
                int score = Play.Get<int>(game, "score");
                int ballY = player.CollisionRect.Y;
                int obstacleX = obstacle.CollisionRect.X;

                Play.Frames(game, 30);
                Assert.Equal(score, Play.Get<int>(game, "score"));
                Assert.Equal(ballY, player.CollisionRect.Y);
                Assert.Equal(obstacleX, obstacle.CollisionRect.X);

                // One tap both resumes the run and starts a jump, so the obstacle moves left and
                // the ball rises.
                Play.Tap(game, 400, 240);
                Assert.True(obstacle.CollisionRect.X < obstacleX);
                Assert.True(player.CollisionRect.Y < ballY);

                // The first Back pauses without leaving Game; the second, while paused, returns to
                // the menu.
                Play.Back(game);
                Assert.Equal("Game", Play.State(game));
                Play.Back(game);
                Assert.Equal("Menu", Play.State(game));
            }
        }

        [Fact]
        public void BackOnMenuExits()
        {
            using (Game game = Play.Start(null))
            {
                bool exited = false;
                game.Exiting += (sender, args) => exited = true;
                Play.Back(game);
                Assert.True(exited);
            }
        }
    }
}
