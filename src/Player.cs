/*
 * Models the rolling player, which spins all the time and runs a jump as three phases: rising
 * (jumping), a short hover (inAir), then falling back to the ground line. Game requests jumps
 * through Jumping and reads CollisionRect for hit tests.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RollAndJump
{
    public class Player
    {
        /// <summary>
        /// Radians per millisecond, which is about 10 radians per second.
        /// </summary>
        private const float rotationSpeed = 0.01f;
        private const float jumpSpeed = 0.25f;
        private const int jumpHeight = 140;
        private Texture2D sprite;
        private Vector2 position;
        private float rotation;
        private bool jumping;
        private bool inAir;
        private bool falling;
        private Rectangle collisionRect;
        private float inAirTimer;

        public Rectangle CollisionRect
        {
            get { return collisionRect; }
        }
        public bool Jumping
        {
            get { return jumping; }
            set
            {
                // A request made while falling is dropped; a jump can start from the ground or
                // during the hover.
                if (falling == false)
                {
                    jumping = value;
                }
            }
        }

        public Player(Texture2D tex)
        {
            sprite = tex;
            // The ground line is y = 445 (480 - 35), and position marks the sprite's rotation
            // center.
            position = new Vector2(100, 480 - 35);
            rotation = 0;
            collisionRect = sprite.Bounds;
            jumping = false;
            inAir = false;
            falling = false;
        }

        public void Update(GameTime gameTime)
        {
            rotation += rotationSpeed * gameTime.ElapsedGameTime.Milliseconds;
            if (jumping)
            {
                // Each rise step closes 25% of the remaining gap to y = 319 per update rather than
                // per millisecond. From 445 the gap of 126 shrinks by 0.75 each update, so y first
                // reaches 320 after 17 updates.
                position = new Vector2(position.X,
                    MathHelper.Lerp(position.Y, 319, jumpSpeed));
                if (position.Y <= 320)
                {
                    jumping = false;
                    inAir = true;
                }
            }
            else if (inAir)
            {
                inAirTimer += gameTime.ElapsedGameTime.Milliseconds;
                // The player hovers for 50 ms at the top before falling.
                if (inAirTimer >= 50)
                {
                    inAir = false;
                    falling = true;
                    inAirTimer = 0;
                }
            }
            else if (falling)
            {
                // Falls at 0.5 px per ms, and is snapped back to the ground line so it never ends
                // below 445.
                position += new Vector2(0, jumpSpeed * gameTime.ElapsedGameTime.Milliseconds * 2);
                if (position.Y >= 480 - 35)
                {
                    position = new Vector2(position.X, 480 - 35);
                    falling = false;
                }
            }
            // The sprite is drawn around origin (15, 15), so subtracting 15 turns the center
            // position into the rectangle's top-left; the rectangle itself never rotates.
            collisionRect.X = (int)(position.X - 15);
            collisionRect.Y = (int)(position.Y - 15);
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(sprite,
                position,
                new Rectangle(0, 0, sprite.Width, sprite.Height),
                Color.White,
                rotation,
                new Vector2(15, 15),
                1,
                SpriteEffects.None,
                0);
        }
    }
}
