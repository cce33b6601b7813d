// Stand-in for the phone's touch screen, which the desktop build of MonoGame doesn't read: the
// left mouse button is one finger at the mouse position.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace RollAndJump
{
    public static class TouchPanel
    {
        private static bool wasDown;

        public static TouchCollection GetState()
        {
            MouseState mouse = Mouse.GetState();
            bool down = mouse.LeftButton == ButtonState.Pressed;
            bool was = wasDown;
            wasDown = down;

            if (!down && !was)
            {
                return new TouchCollection(new TouchLocation[0]);
            }

            TouchLocationState state;
            if (!down)
                state = TouchLocationState.Released;
            else if (was)
                state = TouchLocationState.Moved;
            else
                state = TouchLocationState.Pressed;
            return new TouchCollection(new TouchLocation[] { new TouchLocation(0, state, new Vector2(mouse.X, mouse.Y)) });
        }
    }
}
