/*
 * Exercises the game's scoring, saved progress, cloud-slot merging, water flow, piece turning,
 * chapter menu, unlocks and ads through the Play helper, which boots scenes, taps named objects
 * and reads state back, and World, which advances time. Each test boots, loads a level, opens the
 * menu or reboots into a folder before it reads singletons such as SaveManager.Instance or
 * GameManager.Instance. Private members the tests must set or check are reached through
 * reflection. Timed checks depend on World.Wait giving water or dialogs enough seconds to settle.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules and branches the game rests on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// CalculateStars is called by name with the amount left, the maximum and the mode. With 12
        /// steps, 3 left gives one star, 4 to 6 give two and 7 gives three. With 100 water, 19
        /// gives one star, 20 to 39 give two and 40 gives three. A negative remainder of -1 still
        /// gives one star.
        /// </summary>
        [Theory]
        [InlineData(GameModesEnum.LimitedSteps, -1, 12, LevelStateEnum.OneStar)]
        [InlineData(GameModesEnum.LimitedSteps, 3, 12, LevelStateEnum.OneStar)]
        [InlineData(GameModesEnum.LimitedSteps, 4, 12, LevelStateEnum.TwoStars)]
        [InlineData(GameModesEnum.LimitedSteps, 6, 12, LevelStateEnum.TwoStars)]
        [InlineData(GameModesEnum.LimitedSteps, 7, 12, LevelStateEnum.ThreeStars)]
        [InlineData(GameModesEnum.LimitedWater, 19, 100, LevelStateEnum.OneStar)]
        [InlineData(GameModesEnum.LimitedWater, 20, 100, LevelStateEnum.TwoStars)]
        [InlineData(GameModesEnum.LimitedWater, 39, 100, LevelStateEnum.TwoStars)]
        [InlineData(GameModesEnum.LimitedWater, 40, 100, LevelStateEnum.ThreeStars)]
        public void Stars_AtTheirThresholds(GameModesEnum mode, int left, int max, LevelStateEnum stars)
        {
            // A bare GameModeManager on a new GameObject is used, and no level is loaded, because
            // every input is passed as an argument.
            var modes = new GameObject("Modes").AddComponent<GameModeManager>();
            Assert.Equal(stars, Play.Call(modes, "CalculateStars", left, max, mode));
        }

        [Fact]
        public void Stars_SolvedOnTheLastStep_IsAOneStarWin()
        {
            // Four taps on each of two cells spend steps before the known solution, so the win on
            // the last step is stored as OneStar for chapter 0, level 1.
            Play.Level(0, 1);
            Play.Tap("Cell_1_1", 4);
            Play.Tap("Cell_1_0", 4);
            Play.Taps(Play.Solve01);
            Assert.True(Play.Won());
            Assert.Equal(LevelStateEnum.OneStar, SaveManager.Instance.ChaptersData[0].LevelsState[1]);
        }

        /// <summary>
        /// A saved state is replaced only by a better one, so saving OneStar over "4,0" changes
        /// nothing. Null progress starts afresh. Passing chapter 0's level 1 adds a new chapter
        /// group. Passing a level in the final chapter writes the state without adding a chapter.
        /// </summary>
        [Theory]
        [InlineData(null, 0, 0, LevelStateEnum.Passed, "1,0")]
        [InlineData("4,0", 0, 0, LevelStateEnum.OneStar, "4,0")]
        [InlineData("2,1", 0, 0, LevelStateEnum.TwoStars, "3,1")]
        [InlineData("1,0", 0, 1, LevelStateEnum.Passed, "1,1|0")]
        [InlineData("1,1|1,1|1,1|1,0", 3, 1, LevelStateEnum.ThreeStars, "1,1|1,1|1,1|1,4")]
        public void SaveCurrentLevel_KeepsBetterState_OpensNextLevelOrChapter(string saved, int chapter, int level, LevelStateEnum state, string expected)
        {
            Play.Boot();
            // Null is assigned as it is, so SaveCurrentLevel runs its no-progress branch and not
            // an empty-list branch.
            SaveManager.Instance.ChaptersData = saved == null ? null : Play.Progress(saved);
            SaveManager.Instance.CurrentChapterNum = chapter;
            // LevelNumber is set through reflection, so the player is placed on a level without
            // loading it.
            typeof(LevelLoader).GetProperty("LevelNumber").SetValue(LevelLoader.Instance, level);
            SaveManager.Instance.SaveCurrentLevel(state);
            // The result is read back from the file under Tags.SAVE_NAME, so the check covers what
            // was written to disk and not only ChaptersData in memory.
            Assert.Equal(expected, Play.Progress(SaveGameSystem.LoadGame<Saves>(Tags.SAVE_NAME).ChaptersData));
        }

        [Fact]
        public void Win_OfTheLastChapter_KeepsCurrentChapter()
        {
            // Chapter 3 is the last of four, so winning its level 1 must leave CurrentChapterNum
            // at 3 rather than moving past the range.
            Play.Level(3, 1);
            Play.Taps("Cell_1_1 Cell_0_1 Cell_0_1 Cell_0_2");
            Assert.True(Play.Won());
            Assert.Equal(3, SaveManager.Instance.CurrentChapterNum);
            Assert.Equal("1,1|1,1|1,1|1,4", Play.Progress(SaveManager.Instance.ChaptersData));
        }

        /// <summary>
        /// At start-up, the side with more chapters wins, and on equal chapters the side with more
        /// levels wins. A blank slot or the short "4" is replaced by local progress. With no local
        /// progress, the slot's "3,0" is adopted. When both counts tie, as with "1,0" against
        /// "4,0", each side keeps its own data.
        /// </summary>
        [Theory]
        [InlineData("1,0", "", "1,0", "1,0")]
        [InlineData(null, "3,0", "3,0", "3,0")]
        [InlineData("1,0", "1,1|0", "1,1|0", "1,1|0")]
        [InlineData("1,1|0", "4,0", "1,1|0", "1,1|0")]
        [InlineData("1", "2,0", "2,0", "2,0")]
        [InlineData("1,0", "4", "1,0", "1,0")]
        [InlineData("1,0", "4,0", "1,0", "4,0")]
        public void CloudSlot_MoreChaptersThenMoreLevelsWins(string local, string cloud, string localAfter, string slotAfter)
        {
            Play.Boot();
            // With a null value, the progress left by Boot stays in place.
            if (local != null)
            {
                SaveManager.Instance.ChaptersData = Play.Progress(local);
            }
            // The slot is written before GPGSInit, the call whose sync is checked below.
            Play.WriteSlot(Play.Slot, cloud);
            PlayGamesScript.Instance.GPGSInit();
            Assert.Equal(localAfter, Play.Progress(SaveManager.Instance.ChaptersData));
            Assert.Equal(slotAfter, Play.ReadSlot());
        }

        /// <summary>
        /// A ".unmerged" copy beside the slot is resolved at init: the copy with more chapters
        /// wins, and a tie keeps the original even when its levels differ. With no original, the
        /// unmerged data is taken. Afterwards the unmerged file is gone, and the slot and memory
        /// hold the same kept value.
        /// </summary>
        [Theory]
        [InlineData("1,1|0", "4,0", "1,1|0")]
        [InlineData("4,0", "1,1|0", "1,1|0")]
        [InlineData("1,0", "4,0", "1,0")]
        [InlineData(null, "4,0", "4,0")]
        public void CloudConflict_MoreChaptersWins_TieKeepsOriginal(string original, string unmerged, string kept)
        {
            Play.Boot();
            if (original != null)
            {
                Play.WriteSlot(Play.Slot, original);
            }
            Play.WriteSlot(Play.Slot + ".unmerged", unmerged);
            PlayGamesScript.Instance.GPGSInit();
            Assert.False(File.Exists(Play.Slot + ".unmerged"));
            Assert.Equal(kept, Play.ReadSlot());
            Assert.Equal(kept, Play.Progress(SaveManager.Instance.ChaptersData));
        }

        /// <summary>
        /// On the booted level, cell 1_0 pours at index 0 while 2_0 is dry. One tap on 2_0 joins
        /// them, so 1_0 stops pouring and 2_0 pours at indices 0 and 1.
        /// </summary>
        [Fact]
        public void Water_OpenEndPours_UntilAPieceJoinsIt()
        {
            Play.Boot();
            // Three seconds let the water reach its resting front before the checks.
            World.Wait(3f);
            Assert.True(Play.Pours("Cell_1_0", 0));
            Assert.False(Play.Wet("Cell_2_0"));
            Play.Tap("Cell_2_0");
            World.Wait(3f);
            Assert.False(Play.Pours("Cell_1_0", 0));
            Assert.True(Play.Pours("Cell_2_0", 0));
            Assert.True(Play.Pours("Cell_2_0", 1));
        }

        [Fact]
        public void Water_TurnedPieceBreaksChain_DownstreamDrains()
        {
            // Water first reaches 1_1. Turning 1_0 then leaves 1_0 wet and pouring at index 2,
            // while 2_0, 2_1 and 1_1 dry out and stop pouring.
            Play.Level(0, 1);
            World.Wait(5f);
            Assert.True(Play.Wet("Cell_1_1"));
            Play.Tap("Cell_1_0");
            World.Wait(2f);
            Assert.True(Play.Wet("Cell_1_0"));
            Assert.True(Play.Pours("Cell_1_0", 2));
            foreach (string cell in new[] { "Cell_2_0", "Cell_2_1", "Cell_1_1" })
            {
                Assert.False(Play.Wet(cell), cell);
            }
            Assert.False(Play.Pours("Cell_2_0", 0));
            Assert.False(Play.Pours("Cell_1_1", 0));
        }

        [Fact]
        public void Water_ExitLostAndFoundAgain_WinsOnlyWhenNothingPours()
        {
            Play.Level(0, 1);
            Play.Taps("Cell_1_0 Cell_1_0 Cell_2_0");
            // With the exit cell 3_0 wet, gameRunning is still true, so wetting the exit alone
            // does not end the level.
            World.Wait(4f);
            Assert.True(Play.Wet("Cell_3_0"));
            Assert.True(GameManager.Instance.gameRunning);
            Play.Tap("Cell_2_0");
            World.Wait(2f);
            Assert.False(Play.Wet("Cell_3_0"));
            // exitFound is private, so reflection reads it to show the flag itself was cleared
            // when the water left 3_0.
            Assert.False((bool)typeof(GameModeManager).GetField("exitFound", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GameManager.Instance.gameModeManager));
            // Three more taps on 2_0 bring the water back to 3_0. Only the later tap on 1_1 wins,
            // and it is stored as TwoStars.
            Play.Tap("Cell_2_0", 3);
            World.Wait(4f);
            Assert.True(Play.Wet("Cell_3_0"));
            Play.Tap("Cell_1_1");
            Assert.True(Play.Won());
            Assert.Equal(LevelStateEnum.TwoStars, SaveManager.Instance.ChaptersData[0].LevelsState[1]);
        }

        /// <summary>
        /// For cells 1_0, 0_0 and 2_1 on the fresh level, and for 2_0 after a win, a tap must leave
        /// the rotation read by Play.Turn unchanged.
        /// </summary>
        [Theory]
        [InlineData("Cell_1_0", false)]
        [InlineData("Cell_0_0", false)]
        [InlineData("Cell_2_1", false)]
        [InlineData("Cell_2_0", true)]
        public void Piece_RefusesToTurn_WhenFixedSourceExitOrGameOver(string cell, bool afterWin)
        {
            Play.Boot();
            if (afterWin)
            {
                Play.Taps(Play.Solve00);
                Assert.True(Play.Won());
            }
            float before = Play.Turn(cell);
            Play.Tap(cell);
            Assert.Equal(before, Play.Turn(cell));
        }

        [Fact]
        public void ChapterRange_ArrowsGreyAndStillAtEnds_SavedChapterBeyondOpensTheLast()
        {
            // The arrows stop at chapters 0 and 3. The arrow at an end takes button3DDisabled and
            // the other keeps button3DNormal.
            string folder = Play.Menu();
            ChapterSelector selector = Play.Get<ChapterSelector>("Chapters");
            Play.Tap("Prev");
            Assert.Equal(0, selector.GetActiveChapter());
            Assert.Equal(Style.Instance.style.button3DDisabled, Play.Get<SpriteRenderer>("Prev").color);
            Assert.Equal(Style.Instance.style.button3DNormal, Play.Get<SpriteRenderer>("Next").color);

            Play.Tap("Next", 4);
            Assert.Equal(3, selector.GetActiveChapter());
            Assert.Equal(Style.Instance.style.button3DDisabled, Play.Get<SpriteRenderer>("Next").color);
            Assert.Equal(Style.Instance.style.button3DNormal, Play.Get<SpriteRenderer>("Prev").color);

            // A saved chapter of 6 is beyond the last chapter. After a reboot into the same
            // folder, the menu must open on chapter 3 and log no errors.
            SaveManager.Instance.CurrentChapterNum = 6;
            Play.Reboot(folder);
            Play.InMenu();
            Assert.Equal(3, Play.Get<ChapterSelector>("Chapters").GetActiveChapter());
            Assert.Empty(World.Errors);
        }

        [Theory]
        [InlineData(AppStore.GooglePlay, 3)]
        [InlineData(AppStore.MiMarket, 4)]
        public void Chapters_LockedFromThreshold_NoneOnMiMarket(AppStore store, int firstLocked)
        {
            Play.Boot();
            // The store is set before Escape returns to the menu, so chapter states are built for
            // it. On GooglePlay, chapters from index 3 are locked and UnlockButtons show. On
            // MiMarket, firstLocked is 4, so all four chapters are open and the buttons are
            // hidden.
            ReleaseManager.instance.store = store;
            Play.Escape();
            Play.InMenu();
            Chapter[] chapters = Play.Get<Chapters>("Chapters").chapters;
            Assert.Equal(Enumerable.Range(0, 4).Select(i => i < firstLocked ? ChapterState.Open : ChapterState.Locked), chapters.Select(c => c.chapterState));
            Assert.Equal(firstLocked < 4, Play.Active("UnlockButtons"));
        }

        [Theory]
        [InlineData(true, "1.49")]
        [InlineData(false, "0.99")]
        public void UnlockPrices_FromStoreOnceReady_FallbackBefore(bool ready, string first)
        {
            string folder = Play.NewFolder();
            // The price file is written before Reboot, so it is present when the game starts in
            // that folder.
            File.WriteAllText(Path.Combine(folder, "store_prices.json"), "{\"unlock_chapters_0\": {\"price\": \"1.49\", \"currency\": \"EUR\"}}");
            Play.Reboot(folder);
            Play.Running();
            if (!ready)
            {
                // Clearing the private storeController puts purchases in their not-ready state.
                // The first price then falls back to "0.99" instead of the file's "1.49", while
                // the second price is "1.99" either way.
                typeof(PurchaseManager).GetField("storeController", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(PurchaseManager.Instance, null);
            }
            Play.Escape();
            Play.InMenu();
            Play.Tap("Indicator_3");
            Assert.Equal(first, Play.Text("Price"));
            Assert.Equal("1.99", Play.Text("Price#2"));
        }

        [Fact]
        public void UnlockByAd_OnlyWhenWatched_ShowsNoAdsButton_ThatBringsTheButtonsBack()
        {
            Play.Menu();
            Play.Tap("Indicator_3");
            // With no rewarded ad loaded, the fifth pay button leaves unlockType at None.
            Play.Tap("PayButton(Clone)#5");
            World.Wait(3f);
            Assert.Equal(UnlockType.None, SaveManager.Instance.unlockType);

            Advertisement.LoadAdForTests(AdManager.RewardedPlacement);
            // Even with an ad loaded, the tap alone unlocks nothing. Advertises is set only after
            // NoAds becomes active and is tapped. Then Level_3_0 shows, the description reads
            // "OK", and NoAds and the pay button stay visible.
            Play.Tap("PayButton(Clone)#5");
            World.Wait(1f);
            Assert.Equal(UnlockType.None, SaveManager.Instance.unlockType);
            Assert.True(Play.Until(() => Play.Active("NoAds")));
            Play.Tap("NoAds");
            World.Wait(4f);
            Assert.Equal(UnlockType.Advertises, SaveManager.Instance.unlockType);
            Assert.True(Play.Active("Level_3_0"));
            Assert.True(Play.Active("NoAds"));
            Assert.Equal("OK", Play.Text("Description"));
            Assert.True(Play.Get<SpriteRenderer>("PayButton(Clone)").enabled);
        }

        [Fact]
        public void WaterRunsOut_LoseDialog_BoardDrained()
        {
            Play.Level(1, 0);
            // Left alone, level 1-0 stops within 40 seconds. Three more seconds bring the "Level
            // failed" dialog, a zero bar scale on z, a dry 1_0 and a logged Level_lose event.
            Assert.True(Play.Until(() => !GameManager.Instance.gameRunning, 40f));
            World.Wait(3f);
            Assert.Equal("Level failed", Play.Text("Title"));
            Assert.Equal(0f, Play.Get<Transform>("Bar").localScale.z);
            Assert.False(Play.Wet("Cell_1_0"));
            Assert.Contains(FirebaseAnalytics.LoggedEvents, e => e.Name == "Level_lose");
        }

        /// <summary>
        /// An interstitial after the win shows only with ad_frequency 100, adsDelayFirstStart 0 and
        /// no purchase. A frequency of 0, a 1000 first-start delay or a Purchase unlock suppress
        /// it. While the ad shows, the dialog stays hidden for the first second, and by three
        /// seconds it is active in every case.
        /// </summary>
        [Theory]
        [InlineData(100, 0, UnlockType.None, true)]
        [InlineData(0, 0, UnlockType.None, false)]
        [InlineData(100, 1000, UnlockType.None, false)]
        [InlineData(100, 0, UnlockType.Purchase, false)]
        public void Interstitial_AsRemoteKeysAllow_NoneAfterPurchase_DialogWaitsForIt(int frequency, int firstDelay, UnlockType unlock, bool shown)
        {
            string folder = Play.NewFolder();
            File.WriteAllText(Path.Combine(folder, "remote_config.json"), "{\"ad_frequency\": " + frequency + ", \"adsDelayFirstStart\": " + firstDelay + "}");
            Play.Reboot(folder);
            Play.Running();
            // The test waits until the remote value matches, so the win is judged under the
            // configured frequency.
            Assert.True(Play.Settled(() => FirebaseRemoteConfig.GetValue("ad_frequency").StringValue == frequency.ToString()));
            SaveManager.Instance.unlockType = unlock;
            Advertisement.LoadAdForTests(AdManager.InterstitialPlacement);
            Play.Taps(Play.Solve00);
            Assert.True(Play.Won());
            Assert.Equal(shown, AdManager.Instance.IsInterstitialShowing);
            World.Wait(1f);
            Assert.Equal(!shown, Play.Active("Dialog"));
            World.Wait(2f);
            Assert.True(Play.Active("Dialog"));
        }
    }
}
