/*
 * Drives the game for GameTests: boots it on a per-test data folder under a temp root, steps the
 * simulated world, taps objects by name and reads back scenes, texts, piece turns and saved
 * progress. Every launch goes through Reboot, which resets the analytics, remote config, Play
 * Games, purchasing and ads test state before Game.Boot. The helpers build on each other: Boot
 * plays the first launch, Menu saves progress and relaunches into the menu, and Level opens all
 * earlier levels and starts one. Waits count simulated time, except in Settled, which also sleeps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Boots the player's world on a fresh data folder, drives it and reads what the user sees.
    /// </summary>
    public static class Play
    {
        private static readonly string root = Path.Combine(Path.GetTempPath(), "aqueducts-tests");

        /// <summary>
        /// Runs once, before the first helper is used, and removes folders left by earlier runs;
        /// each test then creates its own folder.
        /// </summary>
        static Play()
        {
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// A first launch on a fresh folder, run until level 0_0 is being played.
        /// </summary>
        public static string Boot()
        {
            string folder = NewFolder();
            Reboot(folder);
            Running();
            return folder;
        }

        public static string NewFolder()
        {
            // A Guid name keeps the folders of different tests apart; the full path is returned
            // for later Reboot calls.
            return Directory.CreateDirectory(Path.Combine(root, Guid.NewGuid().ToString("N"))).FullName;
        }

        public static void Reboot(string folder)
        {
            // Saved files in the folder survive, but library test state and logged events start
            // over on every launch.
            Firebase.Analytics.FirebaseAnalytics.LoggedEvents.Clear();
            Firebase.RemoteConfig.FirebaseRemoteConfig.ResetForTests();
            GooglePlayGames.PlayGamesPlatform.ResetForTests();
            UnityEngine.Purchasing.UnityPurchasing.ResetForTests();
            UnityEngine.Advertisements.Advertisement.ResetForTests();
            Game.Boot(folder);
        }

        /// <summary>
        /// A later launch into the menu, with this saved progress ("2,1|0": chapters by '|', level
        /// states as numbers) and current chapter.
        /// </summary>
        public static string Menu(string progress = null, int chapter = 0, UnlockType unlock = UnlockType.None)
        {
            // Boot comes first because a first launch always plays level 0_0; the progress,
            // chapter and unlock are then written so the reboot below starts in the menu with
            // them.
            string folder = Boot();
            if (progress != null)
            {
                SaveGameSystem.SaveGame(new Saves { ChaptersData = Progress(progress) }, Tags.SAVE_NAME);
            }
            SaveManager.Instance.CurrentChapterNum = chapter;
            SaveManager.Instance.unlockType = unlock;
            Reboot(folder);
            InMenu();
            return folder;
        }

        public static void InMenu()
        {
            // Waits for the menu scene with its chapter indicators, then one more second for it to
            // settle.
            Assert.True(Until(() => Scene == "Menu" && Active("Indicators")), "no menu");
            World.Wait(1f);
        }

        public static void Escape()
        {
            // Signals Escape going up and runs one frame so the game can react to it.
            Input.ReleaseKey(KeyCode.Escape);
            World.Step();
        }

        public static bool Won()
        {
            return Until(() => GameManager.Instance.WinGame);
        }

        /// <summary>
        /// Taps pieces named in a space-separated list, one after another.
        /// </summary>
        public static void Taps(string names)
        {
            foreach (string name in names.Split(' '))
            {
                Tap(name);
            }
        }

        /// <summary>
        /// Tap sequences that win levels 0_0 and 0_1 from their starting layouts.
        /// </summary>
        public const string Solve00 = "Cell_2_0 Cell_2_0";
        public const string Solve01 = "Cell_1_0 Cell_1_0 Cell_2_0 Cell_1_1";

        public static string Slot
        {
            get { return Path.Combine(GooglePlayGames.PlayGamesPlatform.SavedGamesFolder, "GPGS"); }
        }

        public static void WriteSlot(string path, string progress)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // An empty progress writes an empty file; anything else is written as JSON of the
            // parsed chapter list.
            File.WriteAllText(path, progress == "" ? "" : JsonHelper.ToJson(Progress(progress)));
        }

        public static string ReadSlot()
        {
            // Returns null without a slot file and the empty text for an empty file, otherwise the
            // progress string, so it round-trips with WriteSlot.
            string text = File.Exists(Slot) ? File.ReadAllText(Slot) : null;
            return string.IsNullOrEmpty(text) ? text : Progress(JsonHelper.FromJson<LevelsData>(text));
        }

        /// <summary>
        /// Opens every level before this one, then starts it from its menu button.
        /// </summary>
        public static string Level(int chapter, int level)
        {
            // Level(1, 0) builds "1,1|0" and Level(0, 1) builds "1,0"; from chapter index 3 on,
            // the Purchase unlock is given because those chapters are locked otherwise.
            var chapters = Enumerable.Range(0, chapter).Select(c => "1,1").ToList();
            chapters.Add(string.Join(",", Enumerable.Repeat("1", level).Append("0")));
            string folder = Menu(string.Join("|", chapters), chapter, chapter >= 3 ? UnlockType.Purchase : UnlockType.None);
            Tap("Level_" + chapter + "_" + level);
            Running();
            return folder;
        }

        public static void Running()
        {
            // GameManager is checked for null because it does not exist until the level scene
            // loads; half a second more lets the level settle.
            Assert.True(Until(() => GameManager.Instance != null && GameManager.Instance.gameRunning), "the level does not run");
            World.Wait(0.5f);
        }

        /// <summary>
        /// Runs frames until the condition holds or the simulated time runs out.
        /// </summary>
        public static bool Until(Func<bool> condition, float seconds = 20f)
        {
            // Time advances by World.FrameTime per step; the condition is checked once more at the
            // end, so the result reflects the last frame even when time ran out.
            for (float t = 0f; t < seconds && !condition(); t += World.FrameTime)
            {
                World.Step();
            }
            return condition();
        }

        /// <summary>
        /// Runs frames, up to 5 s of real time, until thread-pool work (the remote-config fetch) lands.
        /// </summary>
        public static bool Settled(Func<bool> condition)
        {
            // Sleeping lets thread-pool work finish, which stepping simulated time alone cannot
            // bring about.
            for (int i = 0; i < 1000 && !condition(); i++)
            {
                World.Step();
                Thread.Sleep(5);
            }
            return condition();
        }

        public static List<LevelsData> Progress(string text)
        {
            // Parses "2,1|0" into two chapters, the first with states 2 and 1, the second with 0;
            // a part that is not a number throws from int.Parse.
            return text.Split('|').Select(c => new LevelsData { LevelsState = c.Split(',').Select(s => (LevelStateEnum)int.Parse(s)).ToList() }).ToList();
        }

        public static string Progress(List<LevelsData> data)
        {
            // Inverse of the parser above; null data gives null.
            return data == null ? null : string.Join("|", data.Select(c => string.Join(",", c.LevelsState.Select(s => (int)s))));
        }

        public static T Get<T>(string name) where T : Component
        {
            // Fails the test when no active object has the name; GetComponent can still return
            // null when the object lacks T.
            GameObject found = Game.Find(name);
            Assert.True(found != null, "nothing active named " + name);
            return found.GetComponent<T>();
        }

        public static string Text(string name)
        {
            return Get<TextMesh>(name).text;
        }

        public static void Tap(string name, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                // Each tap must hit something, then 0.4 s of simulated time passes before the next
                // tap.
                Assert.True(Game.Tap(name) != null, "nothing to tap named " + name);
                World.Wait(0.4f);
            }
        }

        public static bool Active(string name)
        {
            return Game.Find(name) != null;
        }

        public static Transform Piece(string cell)
        {
            return Get<Transform>(cell).GetChild(0);
        }

        public static float Turn(string cell)
        {
            // Rounds before the modulo so an angle such as 359.9 becomes 360 and then 0.
            return Mathf.Round(Piece(cell).localEulerAngles.y) % 360f;
        }

        public static bool Wet(string cell)
        {
            // The piece is the first child of the cell; it counts as wet when its Water child is
            // active.
            return Piece(cell).Find("Water").gameObject.activeSelf;
        }

        public static bool Pours(string cell, int side)
        {
            return Piece(cell).Find("Connector_" + side).Find("Waterfall").gameObject.activeSelf;
        }

        public static string Scene
        {
            get { return SceneManager.GetActiveScene().name; }
        }

        public static object Call(object target, string method, params object[] args)
        {
            // Looks up an instance method, public or not, by name and invokes it, so tests can
            // call members the game does not expose.
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }
    }
}
