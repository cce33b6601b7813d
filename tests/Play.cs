using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using Xunit;

// MonoGame keeps one Game per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RollAndJump.Tests
{
    /// <summary>
    /// Runs the real Game on the tests' Xvfb display and reads its private state.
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
            return game;
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static string State(Game game)
        {
            return Get<object>(game, "gameState").ToString();
        }
    }
}
