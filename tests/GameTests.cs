/*
 * Exercises the game end to end through the static Play helper. Each test boots the player on its
 * own data folder, taps named objects and lets simulated time pass with World.Wait or Play.Until.
 * It then checks scene names, component state, saved progress and logged analytics events.
 * Progress strings such as "1,4|0" are the compact form that Play.Progress converts to and from
 * saved chapter data. Most tests end by asserting World.Errors is empty, so any error logged
 * during the run fails them, and a test reuses its folder with Play.Reboot when a second launch
 * must read what the first one saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Board.Shapes;
using Coomon;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityStandardAssets.Water;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One test for each thing the game does, driven through the player's scenes.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// True when analytics recorded an event with this name whose parameter value matches
        /// exactly; Play.Reboot clears the recorded list, so only events since the latest launch
        /// count.
        /// </summary>
        private static bool Logged(string name, string value)
        {
            return FirebaseAnalytics.LoggedEvents.Any(e => e.Name == name && e.ParameterValue == value);
        }

        [Fact]
        public void FirstLaunchPlaysLevel00UnderClouds_LaterLaunchOpensMenu()
        {
            string folder = Play.NewFolder();
            Play.Reboot(folder);
            // A new folder makes this a first launch; the clouds are checked before Play.Running,
            // while the transition into level 0_0 is still under way.
            Assert.True(Play.Get<ParticleSystem>("Clouds").isPlaying);
            Play.Running();
            Assert.Equal("LevelScene", Play.Scene);
            Assert.Equal(0, SaveManager.Instance.CurrentChapterNum);
            Assert.Equal(0, LevelLoader.Instance.LevelNumber);
            Assert.Equal("Tee(Clone)", Play.Piece("Cell_2_0").name);
            // The first launch clears FirstStart, which is why the reboot of the same folder below
            // lands in the menu instead of a level.
            Assert.False(SaveManager.Instance.FirstStart);

            Play.Reboot(folder);
            World.Wait(3f);
            Assert.Equal("Menu", Play.Scene);
            Assert.True(Play.Active("Level_0_0"));
            Assert.False(Play.Active("Board"));
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void MenuShowsSavedStates_BrowsesChapters_LocksFromFourth()
        {
            // Chapter 0 holds states 4 and 0 and chapter 1 one level at 0; state 4 is drawn as a
            // passed level with three stars, and the level after it is open.
            Play.Menu("4,0|0");
            Assert.Equal("level_1_passed", Play.Get<SpriteRenderer>("Level_0_0").sprite.name);
            Assert.Equal("stars_3", Play.Get<SpriteRenderer>("Stars#1").sprite.name);
            Assert.Equal(LevelStateEnum.Open, Play.Get<MenuLevelButton>("Level_0_1").buttonState);

            // Next pages to chapter 1; 1.5 s covers the paging, after which chapter 0's buttons
            // are inactive and only the first level of chapter 1 is open.
            Play.Tap("Next");
            World.Wait(1.5f);
            Assert.False(Play.Active("Level_0_0"));
            Assert.Equal(LevelStateEnum.Open, Play.Get<MenuLevelButton>("Level_1_0").buttonState);
            Assert.Equal(LevelStateEnum.Locked, Play.Get<MenuLevelButton>("Level_1_1").buttonState);
            // The background material's top color must match the gradient entry for chapter 1 once
            // paging has finished.
            BackgroundGradient background = Play.Get<BackgroundGradient>("Background");
            Assert.Equal(background.colors[1].colorTop, Play.Get<MeshRenderer>("Background").material.GetColor("_ColorTop"));

            // Chapter index 3 is the fourth chapter: with no unlock its levels stay hidden and the
            // unlock buttons are shown instead.
            Play.Tap("Indicator_3");
            World.Wait(1.5f);
            Assert.Equal(3, Play.Get<ChapterSelector>("Chapters").GetActiveChapter());
            Assert.False(Play.Active("Level_3_0"));
            Assert.True(Play.Active("UnlockButtons"));

            // SetChapter(1) places the indicator strip at x = -1, compared to four decimals.
            Play.Get<ChapterSelector>("Chapters").SetChapter(1);
            Assert.Equal(-1f, Play.Get<Transform>("Indicators").localPosition.x, 4);
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void LevelButtonZoomsUnderClouds_LoadsBoardAndEnvironment()
        {
            // Progress "1,0" leaves level 0_1 open.
            Play.Menu("1,0");
            // The camera size is read in the menu so the zoom into the level shows up as a smaller
            // orthographic size afterwards.
            float menuSize = Camera.main.orthographicSize;
            Play.Tap("Level_0_1");
            Assert.True(Play.Get<ParticleSystem>("Clouds").isPlaying);
            Play.Running();
            Assert.Equal("LevelScene", Play.Scene);
            Assert.True(Camera.main.orthographicSize < menuSize);
            Assert.Equal(1, LevelLoader.Instance.LevelNumber);
            // Level 0_1 has six cells; the next lines check a piece type, a rotation and a cell's
            // world position on that board.
            Assert.Equal(6, BoardManager.Instance.boardCellList.Count);
            Assert.Equal("Corner(Clone)", Play.Piece("Cell_1_1").name);
            Assert.Equal(180f, Play.Get<Transform>("Cell_2_1").localEulerAngles.y, 1);
            Assert.Equal(new Vector3(-1.5f, 0f, -0.5f), Play.Get<Transform>("Cell_0_0").position);
            // The environment prefab for level 0_1 is loaded alongside the board.
            Assert.True(Play.Active("level_0_1(Clone)"));
            // The menu tap logs a Buttons event whose parameter names both level and chapter.
            Assert.True(Logged("Buttons", "level: 1, chapter: 0"));
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void TappedPieceTurns_WaterRunsThroughToExit()
        {
            // Level 0_0 from a fresh boot; Play.Solve00 shows it is won by two taps on Cell_2_0.
            Play.Boot();
            Play.Tap("Cell_2_0");
            // One tap turns the piece by 90 degrees; three seconds later water fills it but has
            // not reached Cell_2_1.
            Assert.Equal(90f, Play.Turn("Cell_2_0"));
            World.Wait(3f);
            Assert.True(Play.Wet("Cell_2_0"));
            Assert.False(Play.Wet("Cell_2_1"));

            // The second tap brings the piece to 180 degrees, which lets water run on into
            // Cell_2_1.
            Play.Tap("Cell_2_0");
            World.Wait(2f);
            Assert.Equal(180f, Play.Turn("Cell_2_0"));
            Assert.True(Play.Wet("Cell_2_1"));
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void StepsCounterCountsTurns_WaterBarDrainsWhilePouring()
        {
            // Level 0_1 counts steps: the counter starts at 12 and drops by one per tap, and the
            // water bar is hidden.
            Play.Level(0, 1);
            Assert.Equal("12", Play.Text("Counter"));
            Assert.False(Play.Active("WaterIndicator"));
            Play.Tap("Cell_1_1");
            Assert.Equal("11", Play.Text("Counter"));

            // Level 1_0 uses the water bar instead of a step counter; after 8 s of pouring its z
            // scale has fallen from 1 into the 0.1 to 0.95 band.
            Play.Level(1, 0);
            Assert.False(Play.Active("StepsIndicator"));
            Transform bar = Play.Get<Transform>("Bar");
            Assert.Equal(1f, bar.localScale.z);
            World.Wait(8f);
            Assert.InRange(bar.localScale.z, 0.1f, 0.95f);
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void WinShowsStars_SavesProgress_OpensNextChapter()
        {
            Play.Level(0, 1);
            Play.Taps(Play.Solve01);
            Assert.True(Play.Won());
            Assert.Equal("Audio/win", SoundManager.Instance.OtherSource.lastOneShot.name);
            // Winning stores state 4 for level 0_1 and opens chapter 1 with one level at 0, both
            // in memory and in the save file, and moves the current chapter to 1.
            Assert.Equal("1,4|0", Play.Progress(SaveManager.Instance.ChaptersData));
            Assert.Equal("1,4|0", Play.Progress(SaveGameSystem.LoadGame<Saves>(Tags.SAVE_NAME).ChaptersData));
            Assert.Equal(1, SaveManager.Instance.CurrentChapterNum);
            Assert.True(Logged("Level_complete", "level: 1, chapter: 0"));

            // The result dialog is up within six seconds; its level text is 1-based, so level 0_1
            // reads "1 - 2", and all three stars use the normal button color.
            World.Wait(6f);
            Assert.Equal("Level complete!", Play.Text("Title"));
            Assert.Equal("1 - 2", Play.Text("LevelText"));
            foreach (string star in new[] { "Star_1", "Star_2", "Star_3" })
            {
                Assert.Equal(Style.Instance.style.button3DNormal, Play.Get<SpriteRenderer>(star).color);
            }
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void StepsRunOut_LoseDialogAndEvent()
        {
            Play.Level(0, 1);
            // Twelve taps on one piece spend all twelve steps without solving the level.
            Play.Tap("Cell_1_1", 12);
            Assert.True(Play.Until(() => Play.Active("Dialog")));
            World.Wait(1f);
            // The lose dialog stops the game, shows no stars, logs Level_lose and leaves the saved
            // progress at "1,0".
            Assert.False(GameManager.Instance.gameRunning);
            Assert.Equal("Level failed", Play.Text("Title"));
            Assert.Equal("1 - 2", Play.Text("LevelText"));
            Assert.False(Play.Active("Star_1"));
            Assert.True(Logged("Level_lose", "level: 1, chapter: 0"));
            Assert.Equal("1,0", Play.Progress(SaveManager.Instance.ChaptersData));
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void RestartTurnsBoardBack_DrainsWater_ResetsCounter_PlaysAgain()
        {
            Play.Level(0, 1);
            // One tap on Cell_2_0 plus eleven on Cell_1_1 spend all twelve steps; by the time
            // Restart shows, water has reached Cell_3_0 and the counter reads 0.
            Play.Tap("Cell_2_0");
            Play.Tap("Cell_1_1", 11);
            Assert.True(Play.Until(() => Play.Active("Restart")));
            World.Wait(1f);
            Assert.True(Play.Wet("Cell_3_0"));
            Assert.Equal("0", Play.Text("Counter"));

            // Restart must turn every piece back to 0 degrees, empty the water and reset the
            // counter to 12 before the level runs again.
            Play.Tap("Restart");
            Assert.True(Play.Until(() => GameManager.Instance.gameRunning));
            Assert.Equal(0f, Play.Turn("Cell_2_0"));
            Assert.Equal(0f, Play.Turn("Cell_1_1"));
            Assert.False(Play.Wet("Cell_3_0"));
            Assert.Equal("12", Play.Text("Counter"));
            World.Wait(1f);
            // A second later water flows again from the start cell, and taps are counted once
            // more.
            Assert.True(Play.Wet("Cell_0_0"));
            Play.Tap("Cell_1_1");
            Assert.Equal("11", Play.Text("Counter"));
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void BackToMenuFromDialogAndEscape_EscapeInMenuQuits()
        {
            Play.Boot();
            // Winning 0_0 and pressing Continue returns to the menu with that level marked Passed.
            Play.Taps(Play.Solve00);
            Assert.True(Play.Until(() => Play.Active("Continue")));
            World.Wait(1f);
            Play.Tap("Continue");
            Play.InMenu();
            Assert.Equal(LevelStateEnum.Passed, Play.Get<MenuLevelButton>("Level_0_0").buttonState);

            Play.Tap("Level_0_1");
            Play.Running();
            // With progressText cleared, Escape from the running level must still reach the menu
            // without logging an error.
            SceneController.Instance.progressText = null;
            Play.Escape();
            Play.InMenu();
            // Escape in a level only goes back to the menu; a second Escape, in the menu, requests
            // quit and logs App quit for the last level played.
            Assert.False(World.QuitRequested);
            Play.Escape();
            Assert.True(World.QuitRequested);
            Assert.True(Logged("App quit", "level: 1, chapter: 0"));
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void ProgressChapterSoundAndUnlockPersistAcrossLaunches()
        {
            string folder = Play.Boot();
            Play.Taps(Play.Solve00);
            // After winning 0_0 the sound is switched off and the chapter and unlock type are set
            // directly, all on the same folder.
            Assert.True(Play.Won());
            Play.Escape();
            Play.InMenu();
            Play.Tap("Sound");
            SaveManager.Instance.CurrentChapterNum = 2;
            SaveManager.Instance.unlockType = UnlockType.Advertises;

            // Rebooting that folder must restore the progress, the chosen chapter and the muted
            // sound button, and the Advertises unlock must open every chapter and show NoAds.
            Play.Reboot(folder);
            Play.InMenu();
            Assert.Equal("1,0", Play.Progress(SaveManager.Instance.ChaptersData));
            Assert.Equal(2, Play.Get<ChapterSelector>("Chapters").GetActiveChapter());
            Assert.False(SoundManager.Instance.soundOn);
            Assert.Equal(Style.Instance.style.button3DDisabled, Play.Get<SpriteRenderer>("Sound").color);
            Assert.True(Play.Active("NoAds"));
            Assert.All(Play.Get<Chapters>("Chapters").chapters, c => Assert.Equal(ChapterState.Open, c.chapterState));
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void UnlockRefusesUnpaid_PaidOpensChapters_NoAdsLeadsToDonations()
        {
            // Default menu with unlock None; chapter index 3 is locked, so its pay buttons appear
            // once it is selected.
            string folder = Play.Menu();
            Play.Tap("Indicator_3");
            World.Wait(1.5f);
            // The five price labels, Price#1 to Price#5, are read in order.
            Assert.Equal(new[] { "0.99", "1.99", "2.99", "4.99", "0" }, Enumerable.Range(1, 5).Select(i => Play.Text("Price#" + i)));

            // Without an approved purchase the pay button fails: the unlock type stays None, the
            // chapter stays locked and the status text names the declined payment.
            Play.Tap("PayButton(Clone)");
            World.Wait(3f);
            Assert.Equal(UnlockType.None, SaveManager.Instance.unlockType);
            Assert.False(Play.Active("Level_3_0"));
            Assert.Equal("Purchase failed: PaymentDeclined", Play.Get<Text>("Status").text);

            // The next purchase is approved, so this pay button sets the Purchase unlock and shows
            // the chapter's levels.
            UnityPurchasing.ApproveNextPurchaseForTests();
            Play.Tap("PayButton(Clone)#2");
            World.Wait(3.5f);
            Assert.Equal(UnlockType.Purchase, SaveManager.Instance.unlockType);
            Assert.True(Play.Active("Level_3_0"));

            // After a reboot, NoAds opens the dialog titled Donation.
            Play.Reboot(folder);
            Play.InMenu();
            Play.Tap("NoAds");
            World.Wait(1f);
            Assert.Equal("Donation", Play.Text("Title"));
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void CloudButtonReadsSlotIntoProgress_WinUploadsIt()
        {
            Play.Menu();
            // The slot holds progress "3,0" before the cloud button is tapped; the tap copies it
            // into memory and the save file, and state 3 shows two stars.
            Play.WriteSlot(Play.Slot, "3,0");
            Play.Tap("CloudSaves");
            Assert.Equal("3,0", Play.Progress(SaveManager.Instance.ChaptersData));
            Assert.Equal("3,0", Play.Progress(SaveGameSystem.LoadGame<Saves>(Tags.SAVE_NAME).ChaptersData));
            Assert.Equal("stars_2", Play.Get<SpriteRenderer>("Stars#1").sprite.name);

            Play.Tap("Level_0_1");
            Play.Running();
            Play.Taps(Play.Solve01);
            Assert.True(Play.Won());
            // Winning 0_1 writes "3,4|0" back to the slot, keeping the earlier state 3 of level
            // 0_0.
            Assert.Equal("3,4|0", Play.ReadSlot());
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void SoundFollowsGame_SoundButtonTurnsItOffAndOn()
        {
            Play.Boot();
            // The water stream sound plays during the level, and music is playing in the menu
            // after 8 s.
            Assert.True(SoundManager.Instance.WaterStreamSource.isPlaying);
            Play.Escape();
            Play.InMenu();
            World.Wait(8f);
            Assert.True(SoundManager.Instance.MusicSource.isPlaying);

            // Turning sound off greys the button and the music is still stopped 6 s later; turning
            // it back on restarts the music at once.
            Play.Tap("Sound");
            Assert.False(SoundManager.Instance.soundOn);
            Assert.Equal(Style.Instance.style.button3DDisabled, Play.Get<SpriteRenderer>("Sound").color);
            World.Wait(6f);
            Assert.False(SoundManager.Instance.MusicSource.isPlaying);

            Play.Tap("Sound");
            Assert.True(SoundManager.Instance.soundOn);
            Assert.True(SoundManager.Instance.MusicSource.isPlaying);
            Assert.Equal(Style.Instance.style.button3DNormal, Play.Get<SpriteRenderer>("Sound").color);

            World.Wait(3f);
            // Two taps toggle off and on again, so music is playing afterwards.
            Play.Tap("Sound", 2);
            World.Wait(3f);
            Assert.True(SoundManager.Instance.MusicSource.isPlaying);
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void RemoteConfigDefaultsUntilFetchedValuesActivate()
        {
            // On a fresh folder the fetch fails and the defaults apply: 50 for ad_frequency and 0
            // for adsDelay.
            string folder = Play.NewFolder();
            Play.Reboot(folder);
            Assert.True(Play.Settled(() => FirebaseRemoteConfig.Info.LastFetchStatus == LastFetchStatus.Failure));
            Assert.Equal(50, FirebaseRemoteConfig.GetValue("ad_frequency").LongValue);
            Assert.Equal(0, FirebaseRemoteConfig.GetValue("adsDelay").LongValue);

            // With a fetch file holding both keys, the next launch fetches successfully.
            File.WriteAllText(FirebaseRemoteConfig.FetchFilePath, "{\"ad_frequency\": 100, \"adsDelay\": 30}");
            Play.Reboot(folder);
            long seenOnSuccess = 0;
            // The handler reads ad_frequency inside FetchCompleteSuccess, which shows fetched
            // values are already active when it fires; Interlocked.Read is used because the fetch
            // completes on thread-pool work.
            Play.Get<FirebaseRemoteControlInit>("FirebaseRemoteControl").FetchCompleteSuccess += () => seenOnSuccess = FirebaseRemoteConfig.GetValue("ad_frequency").LongValue;
            Assert.True(Play.Settled(() => Interlocked.Read(ref seenOnSuccess) != 0));
            Assert.Equal(100, seenOnSuccess);
            Assert.Equal(30, FirebaseRemoteConfig.GetValue("adsDelay").LongValue);
            // adsDelayFirstStart is not in the fetched file, so it keeps its default of 0.
            Assert.Equal(0, FirebaseRemoteConfig.GetValue("adsDelayFirstStart").LongValue);
        }

        [Fact]
        public void SeasonOfTodayShowsDecorationsSnowAndWinterKeyword()
        {
            Play.Boot();
            DateTime today = DateTime.Today;
            // near covers range/2 days before the day up to, but not including, range/2 days after
            // it: 14 gives seven days each side, 30 gives fifteen.
            Func<DateTime, int, bool> near = (day, range) => today >= day.AddDays(-range / 2) && today < day.AddDays(range / 2);
            DateTime christmas = new DateTime(today.Year, 12, 25);
            // Halloween is tested first; last year's Christmas is also checked so the start of the
            // year still falls in the Christmas window.
            Seasons expected = near(new DateTime(today.Year, 10, 31), 14) ? Seasons.Halloween
                : near(christmas, 30) || near(christmas.AddYears(-1), 30) ? Seasons.Christmas : Seasons.Normal;
            // Only the Christmas season counts as winter: the garland, the snow and the _WINTER_ON
            // keyword on the first season material all follow it.
            bool winter = expected == Seasons.Christmas;

            Assert.Equal(expected, SeasonsManager.Instance.Season);
            Assert.Equal(winter, Play.Active("Garland"));
            Assert.Equal(winter, Play.Get<ParticleSystem>("Snow").isPlaying);
            Material material = Style.Instance.style.seasonsMaterialsToChange[0];
            Assert.Equal(winter, material.IsKeywordEnabled("_WINTER_ON"));
            Assert.Equal(!winter, material.IsKeywordEnabled("_WINTER_OFF"));
        }

        [Fact]
        public void TextsFromLanguageFile_KeyShownWhenMissing()
        {
            Play.Menu();
            // Texts come from the language file by key; ChangeText with an unknown key shows the
            // key itself.
            Assert.Equal("Unlock all chapters", Play.Text("Title"));
            LocalizedTextMesh title = Play.Get<LocalizedTextMesh>("Title");
            title.ChangeText("Thanks");
            Assert.Equal("Thank you!", Play.Text("Title"));
            title.ChangeText("NoSuchKey");
            Assert.Equal("NoSuchKey", Play.Text("Title"));
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void RateOpensStoreLink_LinksListedPerStore()
        {
            Play.Menu();
            // The opened link follows the chosen store, and GetAppLinks returns a space-separated
            // list that starts with that store's link and differs in length by store.
            ReleaseManager.instance.store = AppStore.MiMarket;
            Play.Tap("Rate");
            Assert.Equal("http://app.mi.com/details?id=com.example.aqueducts", Application.openedURL);
            Assert.Equal("http://app.mi.com/details?id=com.example.aqueducts market://details?id=com.example.aqueducts https://itunes.apple.com/us/app/id0000000000", ReleaseManager.instance.GetAppLinks());

            ReleaseManager.instance.store = AppStore.GooglePlay;
            Play.Tap("Rate");
            Assert.Equal("market://details?id=com.example.aqueducts", Application.openedURL);
            Assert.Equal("market://details?id=com.example.aqueducts https://itunes.apple.com/us/app/id0000000000", ReleaseManager.instance.GetAppLinks());
        }

        [Fact]
        public void FrameRate60OnAction_30WhenIdle_60HeldAtGameEnd()
        {
            Play.Boot();
            // A tap raises the target frame rate to 60; after 3.2 s idle it falls back to 30.
            Play.Tap("Cell_2_0");
            Assert.Equal(60, Application.targetFrameRate);
            World.Wait(3.2f);
            Assert.Equal(30, Application.targetFrameRate);
            Play.Tap("Cell_2_0");
            Assert.Equal(60, Application.targetFrameRate);
            // The second tap wins 0_0, and 60 is still held five seconds after the win.
            Assert.True(Play.Won());
            World.Wait(5f);
            Assert.Equal(60, Application.targetFrameRate);
        }

        [Fact]
        public void VisualHelpersRunWithTheirObjects()
        {
            Play.Boot();
            // GerstnerDisplace drives the global water displacement keywords: on while it is
            // enabled, off once it is disabled.
            Assert.True(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_ON"));
            Assert.False(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_OFF"));
            Play.Get<GerstnerDisplace>("River").enabled = false;
            Assert.True(Shader.IsKeywordEnabled("WATER_VERTEX_DISPLACEMENT_OFF"));

            Material river = Play.Get<MeshRenderer>("River").sharedMaterial;
            // WaveSpeed.y 2 and _WaveScale 0.5 give an offset of 2 * time / 20 * 0.5 wrapped to
            // 0..1; at time 10 that is 0.5. _WorldLightDir follows the sun's forward vector after
            // one frame.
            river.SetVector("WaveSpeed", new Vector4(1f, 2f, 3f, 4f));
            river.SetFloat("_WaveScale", 0.5f);
            Play.Get<Transform>("Sun").eulerAngles = new Vector3(50f, 30f, 0f);
            World.Step();
            Assert.Equal(Mathf.Repeat(2f * Time.time / 20f * 0.5f, 1f), river.GetVector("_WaveOffset").y, 4);
            Assert.Equal((Vector4)Play.Get<Transform>("Sun").forward, river.GetVector("_WorldLightDir"));

            // A MaterialsHelper with _Rotation 90 yields a front vector whose z is -1 once
            // UpdateMaterialVectors runs through Play.Call.
            var helper = new GameObject("Helper").AddComponent<MaterialsHelper>();
            helper.material = new Material();
            helper.material.SetFloat("_Rotation", 90f);
            Play.Call(helper, "UpdateMaterialVectors");
            Assert.Equal(-1f, helper.material.GetVector("_VectorFront").z, 4);

            // The shader variant collection is warmed up at boot, and GPGSInit with no cloud data
            // and no progress reports that in the status text.
            Assert.True(Play.Get<ShaderVariantsLoader>("ShaderVariants").shaderVariantCollection.isWarmedUp);
            PlayGamesScript.Instance.GPGSInit();
            Assert.Equal("cloudData is empty and progress is null", Play.Get<Text>("Status").text);

            // The tutorial pulse raises _LightAttenuation from 1 into 1.3 to 1.4 within half a
            // second; stopping at once sets 0.95, and a restarted pulse is in 1.2 to 1.4 after 3.5
            // s.
            Transform mesh = Play.Piece("Cell_2_0").Find("Mesh");
            var pulse = mesh.GetComponent<ShapeTutorialAnimator>();
            Material look = mesh.GetComponent<MeshRenderer>().material;
            look.SetFloat("_LightAttenuation", 1f);
            pulse.StartPulseAnimation();
            World.Wait(0.5f);
            Assert.InRange(look.GetFloat("_LightAttenuation"), 1.3f, 1.4f);
            pulse.StopImmediatelyPulseAnimation();
            Assert.Equal(0.95f, look.GetFloat("_LightAttenuation"));
            pulse.StartPulseAnimation();
            World.Wait(3.5f);
            Assert.InRange(look.GetFloat("_LightAttenuation"), 1.2f, 1.4f);
            Assert.Empty(World.Errors);
        }
    }
}
