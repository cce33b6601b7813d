/*
 * Checks the rules with fixed 33 ms frames. Player and Obstacle are built on blank textures and
 * stepped through their own Update, while the game's loop runs through its private NewGame and
 * Update, called via Play. Each test starts a real Game first, because the textures need its
 * GraphicsDevice.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace RollAndJump.Tests
{
    /// <summary>
    /// The rules that the jobs rest on, frame by frame, with frames of 33 ms.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void BallRisesToPeakHangsFallsAndLandsIgnoringJumpWhileFalling()
        {
            using (Game game = Play.Start(null))
            {
                Player player = new Player(new Texture2D(game.GraphicsDevice, 30, 30));
                player.Jumping = true;
                for (int i = 0; i < 30 && player.Jumping; i++)
                    player.Update(Play.Frame);
                // The loop stops once Jumping clears, after at most 30 frames (990 ms); the peak
                // must be at least 125 px above the ground at 430.
                int peak = player.CollisionRect.Y;
                Assert.True(peak <= 305);

                // It hangs for two frames, the first that reach 50 ms.
                player.Update(Play.Frame);
                player.Update(Play.Frame);
                Assert.Equal(peak, player.CollisionRect.Y);

                // Then it falls 16.5 px a frame, and a jump while it falls is ignored.
                player.Update(Play.Frame);
                // 16.5 px per 33 ms frame is 0.5 px/ms; the range allows for rounding to whole
                // pixels.
                Assert.InRange(player.CollisionRect.Y - peak, 16, 17);
                player.Jumping = true;
                player.Update(Play.Frame);
                Assert.InRange(player.CollisionRect.Y - peak, 32, 34);

                // Twelve falling frames cover 198 px, enough from any peak down to Y 232.
                for (int i = 0; i < 10; i++)
                    player.Update(Play.Frame);
                Assert.Equal(430, player.CollisionRect.Y);
            }
        }

        [Fact]
        public void ObstacleStartsInBandAndIsOutOnlyOnceItsRightEdgePassesZero()
        {
            using (Game game = Play.Start(null))
            {
                Texture2D texture = new Texture2D(game.GraphicsDevice, 30, 100);
                List<int> tops = new List<int>();
                for (int i = 0; i < 200; i++)
                {
                    Obstacle obstacle = new Obstacle(texture);
                    // A zero GameTime moves nothing, so X reads the start at 800 and Y the random
                    // top. Across 200 samples, both ends of the band are expected to show.
                    obstacle.Update(new Microsoft.Xna.Framework.GameTime());
                    Assert.Equal(800, obstacle.CollisionRect.X);
                    tops.Add(obstacle.CollisionRect.Y);
                }
                Assert.InRange(tops.Min(), 360, 379);
                Assert.InRange(tops.Max(), 430, 449);

                // 6.6 px a frame: the right edge, 830 px from x 0, passes it on frame 126.
                Obstacle sliding = new Obstacle(texture);
                int frames = 0;
                // Counts Update calls until OutOfBounds; the right edge is then below 0, not at
                // it.
                while (!sliding.OutOfBounds)
                {
                    sliding.Update(Play.Frame);
                    frames++;
                }
                Assert.Equal(126, frames);
                Assert.True(sliding.CollisionRect.Right < 0);
            }
        }

        [Fact]
        public void ObstaclesEnterAfterOneSecondAndOneOutOfBoundsIsRemoved()
        {
            using (Game game = Play.Start(null))
            {
                Play.Call(game, "NewGame");
                List<Obstacle> obstacles = Play.Get<List<Obstacle>>(game, "obstacles");
                // 30 frames are 990 ms, short of one second; the 31st reaches 1023 ms and adds the
                // first obstacle.
                Play.Update(game, 30);
                Assert.Empty(obstacles);
                Play.Update(game, 1);
                Assert.Single(obstacles);
                Assert.InRange(Play.Get<int>(game, "obstacleMaxTimer"), 900, 1499);

                Obstacle first = obstacles[0];
                // The obstacle is moved by hand until OutOfBounds; one game Update must then drop
                // it from the list.
                while (!first.OutOfBounds)
                    first.Update(Play.Frame);
                Play.Update(game, 1);
                Assert.DoesNotContain(first, obstacles);
            }
        }

        [Fact]
        public void ScoreRisesOneEveryTwentyOneFrames()
        {
            using (Game game = Play.Start(null))
            {
                Play.Call(game, "NewGame");
                // 20 frames (660 ms) score nothing; the 21st (693 ms) adds the first point, and 21
                // more add the second.
                Play.Update(game, 20);
                Assert.Equal(0, Play.Get<int>(game, "score"));
                Play.Update(game, 1);
                Assert.Equal(1, Play.Get<int>(game, "score"));
                Play.Update(game, 21);
                Assert.Equal(2, Play.Get<int>(game, "score"));
            }
        }

        [Fact]
        public void HitEndsRunAndOnlyABetterScoreIsSaved()
        {
            using (Game game = Play.Start(null))
            {
                // Without a tap, the first obstacle is expected to end the run within 300 frames
                // and clear the list.
                RunUntilHit(game);
                Assert.Empty(Play.Get<List<Obstacle>>(game, "obstacles"));
                int score = Play.Get<int>(game, "score");
                Assert.True(score > 0);
                Assert.Equal(score.ToString(), Play.SavedBest());
            }
            using (Game game = Play.Start("1000"))
            {
                RunUntilHit(game);
                // Against a saved 1000 the run loses: the file keeps 1000, and the score reads
                // 1000 again.
                Assert.Equal(1000, Play.Get<int>(game, "score"));
                Assert.Equal("1000", Play.SavedBest());
            }
        }

        static void RunUntilHit(Game game)
        {
            Play.Call(game, "NewGame");
            // Single frames let the loop stop on the frame the state leaves Game; the bound of 300
            // frames (9.9 s) ends a run that never hits.
            for (int i = 0; i < 300 && Play.State(game) == "Game"; i++)
                Play.Update(game, 1);
            Assert.Equal("Menu", Play.State(game));
        }
    }
}
