using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using App.Launcher;
using Elder.Core;
using Elder.Core.Screen;
using Elder.Core.Services;
using Elder.Core.Storage;
using Microsoft.Xna.Framework.Input;

namespace Game.Tests
{
    /// <summary>
    /// Runs the game in this process frame by frame, with its storage in a temporary folder.
    /// </summary>
    internal sealed class GameDriver : IDisposable
    {
        /// <summary>
        /// Runs when the test assembly loads, before any code can touch Config: its storage paths
        /// follow LocalApplicationData.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTemporaryStorage()
        {
            string home = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
        }

        public readonly Config Game;

        public GameDriver(bool showLocalId = false)
        {
            Game = new Config(showLocalId);
            Game.RunOneFrame();
        }

        public ScreenManager Screens => GameManager.Instance.ScreenManager;

        public T Top<T>() where T : ScreenBase => Screens.Screens.OfType<T>().LastOrDefault();

        public int Count<T>() => Screens.Screens.OfType<T>().Count();

        /// <summary>
        /// The notifications waiting or showing (GuideManager's queue): caption and type.
        /// </summary>
        public List<Tuple<string, NotificationType>> Notifications()
        {
            var queue = (IEnumerable)typeof(GuideManager).GetField("_notifications", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameManager.Instance.GuideManager);
            return queue.Cast<object>().Select(entry => Tuple.Create(
                (string)entry.GetType().GetField("Caption").GetValue(entry),
                (NotificationType)entry.GetType().GetField("NotificationType").GetValue(entry))).ToList();
        }

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Game.RunOneFrame();
        }

        /// <summary>
        /// Presses and releases a key, then lets transitions end.
        /// </summary>
        public void Press(Keys key, int settleFrames = 90)
        {
            Keyboard.SetKeyDown(key, true);
            Step(2);
            Keyboard.SetKeyDown(key, false);
            Step(settleFrames);
        }

        /// <summary>
        /// The profile database in the storage folder.
        /// </summary>
        public static string DatabasePath => Path.Combine(new StorageManager("GameStorage").Path, "Profile.db");

        /// <summary>
        /// Replaces the stored profile (none when null), as the next start will find it.
        /// </summary>
        public static void UseProfile(Session session)
        {
            File.Delete(DatabasePath);
            Config.Database = new Database(DatabasePath);
            if (session != null) { SessionFactory.Save(Config.Database, ref session); Config.Database.Flush(); }
            Config.Profile = SessionFactory.Load(Config.Database);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Not in net48; the compiler only needs the name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
