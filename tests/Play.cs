using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

// MonoGame keeps one Game per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RollAndJump.Tests
{
    /// <summary>
    /// Runs the real Game on the tests' Xvfb display, gives it input as a user would, with xdotool,
    /// and reads its private state.
    /// </summary>
    public static class Play
    {
        /// <summary>
        /// Leaves highscore.dat in the store holding savedBest, or no file when it is null, then
        /// creates the game and runs its first frame, which creates the device and loads the content.
        /// </summary>
        public static Game Start(string savedBest)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists("highscore.dat"))
                store.DeleteFile("highscore.dat");
            if (savedBest != null)
            {
                using (StreamWriter writer = new StreamWriter(store.CreateFile("highscore.dat")))
                {
                    writer.WriteLine(savedBest);
                }
            }
            Game game = new Game();
            game.RunOneFrame();
            // Game.Run shows the window before its loop starts; RunOneFrame doesn't, and the keys
            // only reach a window that is shown.
            SDL_ShowWindow(game.Window.Handle);
            Frames(game, 2);
            return game;
        }

        /// <summary>
        /// Runs frames as Game.Run's loop does: first the window's events, which bring MonoGame the
        /// keys, then a frame.
        /// </summary>
        public static void Frames(Game game, int count)
        {
            object platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
            MethodInfo pumpEvents = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < count; i++)
            {
                pumpEvents.Invoke(platform, null);
                game.RunOneFrame();
            }
        }

        public static void Tap(Game game, int x, int y)
        {
            Xdotool("mousemove " + x + " " + y + " mousedown 1");
            Frames(game, 2);
            Xdotool("mouseup 1");
            Frames(game, 1);
        }

        public static void Back(Game game)
        {
            Xdotool("keydown Escape");
            Frames(game, 2);
            Xdotool("keyup Escape");
            Frames(game, 1);
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static string State(Game game)
        {
            return Get<object>(game, "gameState").ToString();
        }

        [DllImport("libSDL2-2.0.so.0")]
        static extern void SDL_ShowWindow(IntPtr window);

        static void Xdotool(string args)
        {
            using (Process process = Process.Start("xdotool", args))
            {
                process.WaitForExit();
            }
        }
    }
}
