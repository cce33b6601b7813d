/*
 * Runs a landscape endless runner on a fixed 800x480 screen. It switches between a menu that shows
 * the best score and a play state. Each Update reads touch input first; then, while playing and
 * not paused, it moves the Player, spawns and moves Obstacle instances, tests collisions and
 * raises the score. The score field is shared by both states: during play it counts up from zero,
 * and GameOver turns it back into the best score, saving it to isolated storage when it is beaten.
 * Draw renders the active state and centers the score with a one-pixel shadow.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace RollAndJump
{
    public class Game : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Texture2D bgTex;
        Texture2D playerTex;
        Texture2D obstacleTex;
        Texture2D menuTex;

        SpriteFont mainFont;

        Player player;
        List<Obstacle> obstacles;
        /// <summary>
        /// Milliseconds since the last spawn, compared against obstacleMaxTimer, which holds the
        /// current spawn interval.
        /// </summary>
        float obstacleTimer;
        int obstacleMaxTimer;

        /// <summary>
        /// Holds the current run's points during play and the stored best score while on the menu.
        /// </summary>
        int score;
        /// <summary>
        /// Counts Update calls, not milliseconds, between score increments.
        /// </summary>
        int scoreTimer;

        /// <summary>
        /// Set by the Back button during play; while true, Update freezes the player, the obstacles
        /// and the score.
        /// </summary>
        bool pause = false;

        enum GameState
        {
            Menu,
            Game
        }
        GameState gameState;

        /// <summary>
        /// Hit area of the menu's play button, in the same 800x480 coordinates the menu texture is
        /// stretched to.
        /// </summary>
        Rectangle playButton;


        public Game()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            graphics.IsFullScreen = true;
            graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft;
            graphics.ApplyChanges();

            // 333333 ticks of 100 ns is about 33.3 ms, so Update runs at roughly 30 times per
            // second.
            TargetElapsedTime = TimeSpan.FromTicks(333333);
            InactiveSleepTime = TimeSpan.FromSeconds(1);

            gameState = GameState.Menu;

            obstacles = new List<Obstacle>();
            obstacleTimer = 0;
            obstacleMaxTimer = 1000;

            // Loaded here so the menu shows the stored best score from the first frame; it is 0
            // when no file exists yet.
            score = LoadScore();
            scoreTimer = 0;

            playButton = new Rectangle(285, 313, 230, 94);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            bgTex = Content.Load<Texture2D>("graphics/bg");
            playerTex = Content.Load<Texture2D>("graphics/player");
            obstacleTex = Content.Load<Texture2D>("graphics/obstacle");
            menuTex = Content.Load<Texture2D>("graphics/menu");

            mainFont = Content.Load<SpriteFont>("fonts/mainFont");

            player = new Player(playerTex);
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            // Input runs before the switch, so a tap that starts a new game is followed in the
            // same Update by the Game branch.
            Input();

            switch (gameState)
            {
                case GameState.Menu:
                    {
                        if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                        {
                            Exit();
                        }
                        break;
                    }
                case GameState.Game:
                    {
                        // Back works in two steps during play: the first press pauses, and a press
                        // while already paused ends the run through GameOver.
                        if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                        {
                            if (pause)
                                GameOver();
                            else
                                pause = true;
                        }
                        // The player and obstacles move before CollisionCheck, so collisions are
                        // tested against this frame's positions.
                        if (!pause)
                        {
                            player.Update(gameTime);
                            ObstacleGenerator(gameTime);
                            obstacles.ForEach(o => o.Update(gameTime));
                            CollisionCheck();

                            // A point is added every 21 updates, because scoreTimer must exceed 20
                            // before it resets to 0; at about 30 updates per second that is
                            // roughly 1.4 points per second.
                            scoreTimer++;
                            if (scoreTimer > 20)
                            {
                                score++;
                                scoreTimer = 0;
                            }
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Only the first touch point is read, and only in its Pressed phase, so a finger held down
        /// triggers once rather than on every frame.
        /// </summary>
        private void Input()
        {
            TouchCollection touches = TouchPanel.GetState();

            switch (gameState)
            {
                case GameState.Menu:
                    {
                        if (touches.Count > 0)
                        {
                            if (touches[0].State == TouchLocationState.Pressed)
                            {
                                // The touch becomes a 1x1 rectangle, so Rectangle.Intersects acts
                                // as a point-in-rectangle test.
                                if (playButton.Intersects(new Rectangle((int)touches[0].Position.X, (int)touches[0].Position.Y, 1, 1)))
                                {
                                    NewGame();
                                }
                            }
                        }
                        break;
                    }
                case GameState.Game:
                    {
                        if (touches.Count > 0)
                        {
                            if (touches[0].State == TouchLocationState.Pressed)
                            {
                                // A tap while paused both resumes play and requests a jump; Player
                                // ignores the request while it is falling.
                                if (pause) pause = !pause;

                                player.Jumping = true;
                            }
                            
                        }
                        break;
                    }
            }

        }

        private void CollisionCheck()
        {
            foreach (Obstacle o in obstacles)
            {
                if (o.CollisionRect.Intersects(player.CollisionRect))
                {
                    GameOver();
                    // GameOver clears the obstacles list, so the loop must stop here; continuing a
                    // foreach over the modified List would throw InvalidOperationException.
                    break;
                }
            }
        }

        private void ObstacleGenerator(GameTime gameTime)
        {
            // Elapsed milliseconds accumulate here, and the reset to 0 below drops any overshoot
            // past the interval.
            obstacleTimer += gameTime.ElapsedGameTime.Milliseconds;
            if (obstacleTimer >= obstacleMaxTimer)
            {
                obstacles.Add(new Obstacle(obstacleTex));
                obstacleTimer = 0;
                // The next interval is a random value from 900 to 1499 ms, since Random.Next
                // excludes its upper bound; the first spawn uses the initial 1000 ms.
                obstacleMaxTimer = new Random().Next(900, 1500);
            }

            for (int i = 0; i < obstacles.Count; i++)
            {
                if (obstacles[i].OutOfBounds)
                {
                    obstacles.RemoveAt(i);
                    // Removing an item shifts the later items down one place, so i steps back to
                    // check the item that moved into this index.
                    i--;
                }
            }
        }

        /// <summary>
        /// Writes the score as one text line; FileMode.Create replaces any earlier high score file.
        /// </summary>
        private void SaveScore()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream file = new IsolatedStorageFileStream("highscore.dat", FileMode.Create, store))
                {
                    using (StreamWriter writer = new StreamWriter(file))
                    {
                        writer.WriteLine(score.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Parses the first line of the high score file; with no file the result is 0, and a line
        /// that is not an integer makes int.Parse throw.
        /// </summary>
        private int LoadScore()
        {
            int load = 0;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists("highscore.dat"))
                {
                    using (IsolatedStorageFileStream file = new IsolatedStorageFileStream("highscore.dat", FileMode.Open, store))
                    {
                        using (StreamReader reader = new StreamReader(file))
                        {
                            load = int.Parse(reader.ReadLine());
                        }
                    }
                }
            }
            return load;
        }

        private void NewGame()
        {
            pause = false;
            score = 0;
            gameState = GameState.Game;
        }

        /// <summary>
        /// A run that beats the stored best is saved; otherwise score takes the stored value, so
        /// either way the menu then shows the best score.
        /// </summary>
        private void GameOver()
        {

            int load = LoadScore();
            if (load < score)
            {
                SaveScore();
            }
            else
            {
                score = load;
            }

            gameState = GameState.Menu;
            // Clearing the list starts the next run with an empty field; obstacleTimer keeps its
            // current value.
            obstacles.Clear();
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();
            switch (gameState)
            {
                case GameState.Menu:
                    {
                        spriteBatch.Draw(menuTex, new Rectangle(0, 0, 800, 480), Color.White);
                        // The score is drawn twice: first in dark gray, shifted one pixel right
                        // and down as a shadow, then in white. Its x is 400 minus half the
                        // measured width, so a 40-pixel string lands at x 380, with its shadow at
                        // 381.
                        spriteBatch.DrawString(mainFont, score.ToString(), new Vector2((int)(400 - mainFont.MeasureString(score.ToString()).X / 2) + 1, 454), Color.DarkSlateGray);
                        spriteBatch.DrawString(mainFont, score.ToString(), new Vector2((int)(400 - mainFont.MeasureString(score.ToString()).X / 2), 453), Color.White);
                        break;
                    }
                case GameState.Game:
                    {
                        spriteBatch.Draw(bgTex, new Rectangle(0, 0, 800, 480), Color.White);
                        obstacles.ForEach(o => o.Draw(spriteBatch));
                        player.Draw(spriteBatch);
                        // The in-game score uses the same centered shadow near the top edge
                        // instead of the bottom.
                        spriteBatch.DrawString(mainFont, score.ToString(), new Vector2((int)(400 - mainFont.MeasureString(score.ToString()).X / 2) + 1, 4), Color.DarkSlateGray);
                        spriteBatch.DrawString(mainFont, score.ToString(), new Vector2((int)(400 - mainFont.MeasureString(score.ToString()).X / 2), 3), Color.White);
                        break;
                    }
            }

            spriteBatch.End();
        }
    }
}
