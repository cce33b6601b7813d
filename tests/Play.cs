using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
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
        /// Xvfb resets itself, dropping every window, whenever its last client leaves, as each
        /// disposed Game's SDL does: a connection held for the whole run keeps the next game's
        /// window alive.
        /// </summary>
        static Play()
        {
            XOpenDisplay(IntPtr.Zero);
        }

        public static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(33));

        /// <summary>
        /// Leaves highscore.dat in the store holding savedBest, or no file when it is null, then
        /// creates the game and runs its first frame, which creates the device and loads the content.
        /// </summary>
        public static Game Start(string savedBest)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists("highscore.dat"))
                    store.DeleteFile("highscore.dat");
                if (savedBest != null)
                {
                    using (StreamWriter writer = new StreamWriter(store.CreateFile("highscore.dat")))
                    {
                        writer.WriteLine(savedBest);
                    }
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
            for (int i = 0; i < count; i++)
            {
                PumpEvents(game);
                game.RunOneFrame();
            }
        }

        /// <summary>
        /// Calls the game's Update directly, with frames of 33 ms, so that the rules can be counted
        /// frame by frame.
        /// </summary>
        public static void Update(Game game, int count)
        {
            for (int i = 0; i < count; i++)
                Call(game, "Update", Frame);
        }

        public static void Call(Game game, string method, params object[] args)
        {
            typeof(Game).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game, args);
        }

        public static string SavedBest()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (StreamReader reader = new StreamReader(store.OpenFile("highscore.dat", FileMode.Open)))
                {
                    return reader.ReadLine();
                }
            }
        }

        public static void Tap(Game game, int x, int y)
        {
            Xdotool("mousemove " + x + " " + y + " mousedown 1");
            WaitFor(game, () => Mouse.GetState().LeftButton == ButtonState.Pressed);
            Frames(game, 2);
            Xdotool("mouseup 1");
            WaitFor(game, () => Mouse.GetState().LeftButton == ButtonState.Released);
            Frames(game, 1);
        }

        public static void Back(Game game)
        {
            Xdotool("keydown Escape");
            WaitFor(game, () => Keyboard.GetState().IsKeyDown(Keys.Escape));
            Frames(game, 2);
            Xdotool("keyup Escape");
            WaitFor(game, () => Keyboard.GetState().IsKeyUp(Keys.Escape));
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

        /// <summary>
        /// xdotool's input reaches the X server in its own time: this waits, for two seconds at
        /// most, until the game can read it, so that no frame misses it.
        /// </summary>
        static void WaitFor(Game game, Func<bool> seen)
        {
            for (int i = 0; i < 200 && !seen(); i++)
            {
                Thread.Sleep(10);
                PumpEvents(game);
            }
        }

        static void PumpEvents(Game game)
        {
            object platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
            platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
        }

        [DllImport("libX11.so.6")]
        static extern IntPtr XOpenDisplay(IntPtr name);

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
