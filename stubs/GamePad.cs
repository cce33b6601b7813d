// Stand-in for the phone's Back button, which a desktop lacks: Escape is Back, read pressed once
// for each time it goes down, as the phone reports it. The other buttons read released.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace RollAndJump
{
    public static class GamePad
    {
        private static bool wasDown;

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            bool down = Keyboard.GetState().IsKeyDown(Keys.Escape);
            Buttons pressed = down && !wasDown ? Buttons.Back : 0;
            wasDown = down;

            return new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(pressed), new GamePadDPad());
        }
    }
}
