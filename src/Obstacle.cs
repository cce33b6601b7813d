/*
 * Models one obstacle that enters at the right edge and slides left at a fixed speed until it has
 * fully left the screen. It exposes a collision rectangle and an out-of-bounds flag, which Game
 * uses to test hits and remove it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RollAndJump
{
    public class Obstacle
    {
        /// <summary>
        /// Pixels per millisecond: 200 px per second, or about 6.7 px per 33 ms frame.
        /// </summary>
        private const float speed = 0.2f;
        private Texture2D sprite;
        private Vector2 position;
        private Rectangle collisionRect;
        private bool outOfBounds;

        public Rectangle CollisionRect
        {
            get { return collisionRect; }
        }
        public bool OutOfBounds
        {
            get { return outOfBounds; }
        }

        public Obstacle(Texture2D tex)
        {
            sprite = tex;
            // Starts at the right edge with y drawn from 480-20-height up to 89 pixels lower; a
            // 40-pixel sprite gets y from 420 to 509.
            position = new Vector2(800, new Random().Next(480 - 20 - sprite.Height, 480 - 20 - sprite.Height + 90));
            // Only the size comes from Bounds; X and Y stay 0 until the first Update places the
            // rectangle.
            collisionRect = sprite.Bounds;
            outOfBounds = false;
        }

        public void Update(GameTime gameTime)
        {
            position -= new Vector2(speed * gameTime.ElapsedGameTime.Milliseconds, 0);
            collisionRect.X = (int)position.X;
            collisionRect.Y = (int)position.Y;
            // Flags removal only once the right edge, x plus width, has passed x = 0.
            if (position.X + sprite.Width < 0)
            {
                outOfBounds = true;
            }
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(sprite,
                new Vector2((int)position.X, (int)position.Y),
                new Rectangle(0, 0, sprite.Width, sprite.Height),
                Color.White);
        }
    }
}
