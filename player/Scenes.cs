/*
 * Builds each scene of the build in code. AddToBuild reads the chapter list, registers one
 * environment prefab per chapter level under a resource path, and registers the Boot, Menu and
 * LevelScene builders at build indices 0, 1 and 2. Each builder creates bare objects with Obj and
 * wires components together, through public fields or, for private ones, by name through
 * SceneTools.Set. The order of the AddComponent calls matters where one component's start needs
 * another in place. Helpers make the recurring pieces: buttons with a pressed sprite, fading and
 * localized texts, audio sources and clips.
 */
using Board.Shapes;
using Buttons;
using Coomon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Water;
using Utilits;

namespace Player
{
    /// <summary>
    /// The scenes of the build, made in code the way their scene files would make them: only the
    /// objects and components the game looks up or is handed, art as blank placeholders.
    /// </summary>
    public static class Scenes
    {
        public static void AddToBuild()
        {
            // The same Chapters asset that Boot gives to LevelLoader; its levelsCount values
            // decide how many environments exist.
            ChaptersScriptableObject chapters = Resources.Load<ChaptersScriptableObject>("Chapters");
            for (int c = 0; c < chapters.Chapters.Count; c++)
            {
                for (int l = 0; l < chapters.Chapters[c].levelsCount; l++)
                {
                    // Path and prefab name share one pattern; with two chapters of 3 and 2 levels,
                    // level_0_0 to level_0_2, level_1_0 and level_1_1 are registered.
                    Resources.Register("Levels_environments/level_" + c + "_" + l, Environment("level_" + c + "_" + l));
                }
            }
            // Index 0 is the scene Game.Boot loads.
            SceneManager.AddToBuild("Boot", 0, Boot);
            SceneManager.AddToBuild("Menu", 1, Menu);
            SceneManager.AddToBuild("LevelScene", 2, LevelScene);
        }

        /// <summary>
        /// The scene that stays loaded: camera, clouds, managers; SceneController last, as its
        /// start needs the others started.
        /// </summary>
        private static void Boot()
        {
            Style style = Obj("Style").AddComponent<Style>();
            // The Style fields are overwritten in place from the JSON text asset before any other
            // object of the scene is made.
            JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("Style").text, style);
            Obj("SaveManager").AddComponent<SaveManager>();

            GameObject cameraObject = Obj("Main Camera");
            // The tag lets Camera.main find this camera.
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(0f, 10f, -10f);
            // Pitched 45 degrees down from (0, 10, -10), the view direction is (0, -0.71, 0.71),
            // which reaches y = 0 at z = 0, the origin.
            cameraObject.transform.eulerAngles = new Vector3(45f, 0f, 0f);
            Camera camera = cameraObject.AddComponent<Camera>();
            camera.orthographicSize = 5.5f;
            CameraMan cameraMan = cameraObject.AddComponent<CameraMan>();
            // mainCamera is public and set directly; the private CameraMan fields below are set by
            // name.
            cameraMan.mainCamera = camera;
            SceneTools.Set(cameraMan, "animationCurveIn", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
            SceneTools.Set(cameraMan, "animationCurveOut", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
            // Taken after the camera is placed, so the start position is (0, 10, -10).
            SceneTools.Set(cameraMan, "startCameraPos", cameraObject.transform.position);

            // A child of the camera, so the clouds move with it.
            GameObject clouds = Obj("Clouds", cameraObject.transform);
            // The emission module is a handle onto the system, so setting the multiplier on this
            // local copy changes the system itself.
            ParticleSystem.EmissionModule emission = clouds.AddComponent<ParticleSystem>().emission;
            emission.rateOverTimeMultiplier = 200f;
            // CloudsParticles sits on the same object as the particle system and is handed to
            // CameraMan.
            SceneTools.Set(cameraMan, "cloudsParticles", clouds.AddComponent<CloudsParticles>());

            LevelLoader levelLoader = Obj("LevelLoader").AddComponent<LevelLoader>();
            // Menu later reads chapter and level counts through LevelLoader.Instance from this
            // asset.
            levelLoader.chaptersScriptableObj = Resources.Load<ChaptersScriptableObject>("Chapters");
            SceneTools.Set(levelLoader, "delayBeforeLoad", 0.5f);

            SoundManager sound = Obj("SoundManager").AddComponent<SoundManager>();
            // Every source gets its own child object under the SoundManager, so the sounds have
            // separate AudioSources.
            sound.EfxSource = Source("Efx", sound);
            sound.MusicSource = Source("Music", sound);
            sound.AqueductsSource = Source("Aqueducts", sound);
            sound.WaterStreamSource = Source("WaterStream", sound);
            sound.WaterFallSource = Source("WaterFall", sound);
            sound.WaterMillSource = Source("WaterMill", sound);
            sound.OtherSource = Source("Other", sound);
            // Clips are loaded from "Audio/" by name, e.g. "Audio/tap_1"; the two tap clips and
            // three star clips are held as arrays.
            sound.AqueductTapClips = new[] { Clip("tap_1"), Clip("tap_2") };
            sound.AqFinishRotateSound = Clip("finish_rotate");
            sound.StarClips = new[] { Clip("star_1"), Clip("star_2"), Clip("star_3") };
            sound.WaterStreamClip = Clip("water_stream");
            sound.WaterFallClip = Clip("waterfall");
            sound.WaterMillClip = Clip("water_mill");
            sound.WinGameClip = Clip("win");
            sound.WindShrtClip = Clip("wind");
            sound.GameMusic = Clip("game_music");

            Obj("PlayGames").AddComponent<PlayGamesScript>();
            Obj("PurchaseManager").AddComponent<PurchaseManager>();
            Obj("AdManager").AddComponent<AdManager>();
            // The store is fixed to Google Play.
            Obj("ReleaseManager").AddComponent<ReleaseManager>().store = AppStore.GooglePlay;
            Obj("PowerManager").AddComponent<PowerManager>();
            Obj("SeasonsManager").AddComponent<SeasonsManager>();
            Obj("AnimUtils").AddComponent<AnimUtils>();
            Obj("FirebaseRemoteControl").AddComponent<FirebaseRemoteControlInit>();
            Obj("ShaderVariants").AddComponent<ShaderVariantsLoader>().shaderVariantCollection = new ShaderVariantCollection();
            Obj("GlobalExceptionCatcher").AddComponent<GlobalExceptionCatcher>();
            GameObject ui = Obj("UI");
            // The Status text is a child of UI and goes into UIScript's private statusTxt.
            SceneTools.Set(ui.AddComponent<UIScript>(), "statusTxt", Obj("Status", ui.transform).AddComponent<Text>());

            SceneController sceneController = Obj("SceneController").AddComponent<SceneController>();
            // Fader and Loading are children of the SceneController object; the CameraMan built
            // above is shared with it.
            sceneController.FaderCanvasGroup = Obj("Fader", sceneController.transform).AddComponent<CanvasGroup>();
            sceneController.progressText = Obj("Loading", sceneController.transform).AddComponent<Text>();
            sceneController.cameraMan = cameraMan;
        }

        /// <summary>
        /// Chapters with their level buttons, arrows and indicators, the unlock screen, the menu
        /// buttons, the background, the light and the season decorations.
        /// </summary>
        private static void Menu()
        {
            // Reads the count through the LevelLoader created by Boot, so it must be reachable
            // through Instance when this builder runs.
            int chaptersCount = LevelLoader.Instance.TotalChaptersCount;
            GameObject chaptersObject = Obj("Chapters");
            Transform scrollable = Obj("Scrollable", chaptersObject.transform).transform;

            for (int c = 0; c < chaptersCount; c++)
            {
                GameObject chapterObject = Obj("Chapter_" + c, scrollable);
                // Chapters lie 25 units apart along x under Scrollable, e.g. chapter 2 at x = 50.
                chapterObject.transform.localPosition = new Vector3(c * 25f, 0f, 0f);
                Chapter chapter = chapterObject.AddComponent<Chapter>();
                chapter.chapterNumber = c;
                Obj("land_top", chapterObject.transform).AddComponent<MeshRenderer>();
                Obj("land_bottom", chapterObject.transform).AddComponent<MeshRenderer>();

                GameObject levels = Obj("Levels", chapterObject.transform);
                int levelsCount = LevelLoader.Instance.chaptersScriptableObj.Chapters[c].levelsCount;
                // One Line sprite per level, filled in the loop below in level order.
                chapter.lineRenderers = new SpriteRenderer[levelsCount];
                for (int l = 0; l < levelsCount; l++)
                {
                    MenuLevelButton level = Button<MenuLevelButton>("Level_" + c + "_" + l, levels.transform, "level");
                    // Levels sit 2 units apart starting at -1, so levels 0, 1 and 2 are at x = -1,
                    // 1 and 3.
                    level.transform.localPosition = new Vector3(l * 2f - 1f, 0f, 0f);
                    // Each button is named Level_C_L, which is the name to use with "tap", while
                    // levelNumber holds only L.
                    level.levelNumber = l;
                    Obj("Stars", level.transform).AddComponent<SpriteRenderer>();
                    chapter.lineRenderers[l] = Obj("Line_" + l, levels.transform).AddComponent<SpriteRenderer>();
                }
            }

            // The chapters start before the selector and the lock, which may switch them off.
            ChapterSelector selector = chaptersObject.AddComponent<ChapterSelector>();
            // Chapters is added after ChapterSelector on the same object and is later handed to
            // UnlockButtons.
            Chapters chapters = chaptersObject.AddComponent<Chapters>();
            selector.easeCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            selector.scrollable = scrollable;

            GameObject indicatorsObject = Obj("Indicators", chaptersObject.transform);
            ChapterIndicators indicators = indicatorsObject.AddComponent<ChapterIndicators>();
            indicators.easeCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            var marks = new Transform[chaptersCount];
            for (int c = 0; c < chaptersCount; c++)
            {
                GameObject mark = Obj("Indicator_" + c, indicatorsObject.transform);
                // Marks are 1 unit apart; each one gets its own collider and a click component
                // carrying its chapter number.
                mark.transform.localPosition = new Vector3(c, 0f, 0f);
                mark.AddComponent<BoxCollider>();
                mark.AddComponent<ChapterIndicatorClick>().chapterNumber = c;
                // Normal and Selected both show the 1-based number, so chapter 0 reads "1".
                Obj("Normal", mark.transform).AddComponent<TextMesh>().text = (c + 1).ToString();
                Obj("Selected", mark.transform).AddComponent<TextMesh>().text = (c + 1).ToString();
                marks[c] = mark.transform;
            }
            SceneTools.Set(indicators, "indicators", marks);

            foreach (ChangeChapterButton.ChangeChapterButtonType type in new[] { ChangeChapterButton.ChangeChapterButtonType.Prev, ChangeChapterButton.ChangeChapterButtonType.Next })
            {
                // The arrows are named after the enum value, "Prev" and "Next", which is what
                // "tap" expects.
                ChangeChapterButton arrow = Button<ChangeChapterButton>(type.ToString(), chaptersObject.transform, "arrow");
                arrow.buttonType = type;
                arrow.chapterSelector = selector;
            }

            // The unlock panel lives under the scrolling chapters and starts inactive, so Find,
            // Tap and Look ignore it until it is switched on.
            GameObject unlockObject = Obj("UnlockButtons", selector.scrollable);
            unlockObject.SetActive(false);
            UnlockButtons unlock = unlockObject.AddComponent<UnlockButtons>();
            // unlockForFree is set to true on this panel.
            unlock.unlockForFree = true;
            unlock.chaptersScript = chapters;
            SceneTools.Set(unlock, "title", Label("Title", unlockObject.transform, "UnlockTitle"));
            SceneTools.Set(unlock, "unlockDescription", Label("Description", unlockObject.transform, "UnlockDescription"));
            SceneTools.Set(unlock, "payButtonContainer", Obj("PayButtons", unlockObject.transform).transform);
            // The pay button prefab, from which UnlockButtons makes its pay buttons.
            SceneTools.Set(unlock, "payButtonPrefab", PayButton());
            SceneTools.Set(chapters, "unlockButtons", unlockObject);

            GameObject menuButtons = Obj("MenuButtons");
            NoAdsButton noAds = Button<NoAdsButton>("NoAds", menuButtons.transform, "no_ads");
            // Inactive, with its sprite and collider off as well, so the NoAds button can be
            // neither found nor tapped until all three are turned back on.
            noAds.gameObject.SetActive(false);
            noAds.GetComponent<SpriteRenderer>().enabled = false;
            noAds.GetComponent<Collider>().enabled = false;
            // The NoAds button and the unlock panel each hold a reference to the other.
            SceneTools.Set(noAds, "unlockButtons", unlock);
            SceneTools.Set(unlock, "noAdsButton", noAds);
            MenuButtons buttons = menuButtons.AddComponent<MenuButtons>();
            // MenuButtons receives the button GameObjects, not their components.
            SceneTools.Set(buttons, "cloudSaves", Button<CloudSavesButton>("CloudSaves", menuButtons.transform, "cloud_saves").gameObject);
            SceneTools.Set(buttons, "sound", Button<SoundButton>("Sound", menuButtons.transform, "sound").gameObject);
            SceneTools.Set(buttons, "rate", Button<RateButton>("Rate", menuButtons.transform, "rate").gameObject);
            SceneTools.Set(buttons, "noAds", noAds.gameObject);

            GameObject background = Obj("Background");
            background.AddComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("Materials/background");
            BackgroundGradient gradient = background.AddComponent<BackgroundGradient>();
            gradient.animate = true;
            gradient.chapterSelector = selector;
            gradient.colors = new BackgroundGradient.GradientPalette[chaptersCount];
            for (int c = 0; c < chaptersCount; c++)
            {
                // hue runs from 0 up to below 1, which keeps every channel between 0 and 1. With 4
                // chapters, chapter 2 has hue 0.5, giving top (0.65, 0.7, 0.65), mid (0.6, 0.65,
                // 0.9) and bottom (0.9, 0.9, 0.6).
                float hue = c / (float)chaptersCount;
                gradient.colors[c] = new BackgroundGradient.GradientPalette
                {
                    colorTop = new Color(0.4f + 0.5f * hue, 0.7f, 0.9f - 0.5f * hue),
                    colorMid = new Color(0.6f, 0.8f - 0.3f * hue, 0.9f),
                    colorBot = new Color(0.9f, 0.9f, 0.8f - 0.4f * hue)
                };
            }
            // MaterialsHelper is given the same background material the renderer uses.
            background.AddComponent<MaterialsHelper>().material = Resources.Load<Material>("Materials/background");

            // A light with shadowStrength set to 0.25.
            Obj("Light").AddComponent<Light>().shadowStrength = 0.25f;
            // The menu gets the same season decorations as every level environment.
            Decorations(Obj("Seasons").transform);
        }

        /// <summary>
        /// The board, the water, the modes and their indicators, the game over dialog and touch
        /// input; GameManager and GameModeManager before ConnectionManager.
        /// </summary>
        private static void LevelScene()
        {
            GameManager gameManager = Obj("GameManager").AddComponent<GameManager>();
            GameModeManager modes = Obj("GameModeManager").AddComponent<GameModeManager>();
            BoardManager board = Obj("Board").AddComponent<BoardManager>();
            // The cell prefab is built by BoardPrefabs and stored in the board's private field.
            SceneTools.Set(board, "cellPrefab", BoardPrefabs.Cell());
            // GameManager gets the board through a public field and the mode manager through a
            // private one set by name.
            gameManager.BoardScript = board;
            SceneTools.Set(gameManager, "_gameModeManager", modes);
            // ConnectionManager is given a dust prefab built by BoardPrefabs.
            Obj("ConnectionManager").AddComponent<ConnectionManager>().dust = BoardPrefabs.Dust();

            GameObject dialogObject = Obj("GameOverDialog");
            GameOverDialog dialog = dialogObject.AddComponent<GameOverDialog>();
            GameObject container = Obj("Dialog", dialogObject.transform);
            // The dialog's content starts inactive; GameOverDialog holds it as its container.
            container.SetActive(false);
            SceneTools.Set(dialog, "container", container);
            SceneTools.Set(dialog, "title", Label("Title", container.transform, "LevelComplete"));
            SceneTools.Set(dialog, "levelText", FadingText("LevelText", container.transform));
            var stars = new SpriteRenderer[3];
            // Three stars named Star_1 to Star_3, all with the star sprite, handed over as an
            // array in that order.
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i] = Obj("Star_" + (i + 1), container.transform).AddComponent<SpriteRenderer>();
                stars[i].sprite = Resources.Load<Sprite>("Sprites/star");
            }
            SceneTools.Set(dialog, "stars", stars);
            // Restart and Continue are built with Button and get an AnimatableObject on the same
            // object.
            Button<RestartButton>("Restart", container.transform, "restart").gameObject.AddComponent<AnimatableObject>();
            Button<ContinueButton>("Continue", container.transform, "continue").gameObject.AddComponent<AnimatableObject>();
            // GameManager and GameModeManager are handed the same dialog instance.
            SceneTools.Set(gameManager, "gameOverDialog", dialog);
            SceneTools.Set(modes, "gameOverDialog", dialog);

            GameObject steps = Obj("StepsIndicator");
            StepsIndicator stepsIndicator = steps.AddComponent<StepsIndicator>();
            // The indicator's animObject is its own transform.
            SceneTools.Set(stepsIndicator, "animObject", steps.transform);
            SceneTools.Set(stepsIndicator, "counter", Obj("Counter", steps.transform).AddComponent<TextMesh>());

            GameObject water = Obj("WaterIndicator");
            WaterIndicator waterIndicator = water.AddComponent<WaterIndicator>();
            SceneTools.Set(waterIndicator, "animObject", water.transform);
            GameObject bar = Obj("Bar", water.transform);
            bar.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/water_bar");
            // The Bar child, with the water bar sprite, is passed as the transform named
            // waterIndicator.
            SceneTools.Set(waterIndicator, "waterIndicator", bar.transform);

            Obj("TouchInput").AddComponent<TouchInput>();
        }

        /// <summary>
        /// A level's environment: the season decorations and snow, the water mill and a river with
        /// the water shader helpers.
        /// </summary>
        private static GameObject Environment(string name)
        {
            // The builder closes over name, so each registered path gets an environment named
            // after its level.
            return World.MakePrefab(() =>
            {
                GameObject environment = Obj(name);
                Decorations(environment.transform);
                Obj("WaterMill", environment.transform).AddComponent<WaterMillSound>();
                // The Sun's transform becomes the river's specularLight.
                Light sun = Obj("Sun", environment.transform).AddComponent<Light>();
                GameObject river = Obj("River", environment.transform);
                // The water material is loaded once and shared by the river's MeshRenderer and,
                // through GetComponent, its WaterBase.
                Material riverMaterial = Resources.Load<Material>("Materials/water");
                river.AddComponent<MeshRenderer>().sharedMaterial = riverMaterial;
                river.AddComponent<WaterBasic>();
                river.AddComponent<GerstnerDisplace>();
                river.AddComponent<SpecularLighting>().specularLight = sun.transform;
                river.GetComponent<WaterBase>().sharedMaterial = riverMaterial;
                return environment;
            });
        }

        /// <summary>
        /// Used both for the menu's Seasons object and for every level environment.
        /// </summary>
        private static void Decorations(Transform parent)
        {
            GameObject christmas = Obj("ChristmasDecorations", parent);
            Obj("Garland", christmas.transform).AddComponent<MeshRenderer>();
            christmas.AddComponent<ChristmasEnvironment>();
            GameObject snow = Obj("Snow", parent);
            // The snow ParticleSystem sits on the same object as its SnowController and is handed
            // to it as "snow".
            SceneTools.Set(snow.AddComponent<SnowController>(), "snow", snow.AddComponent<ParticleSystem>());
        }

        /// <summary>
        /// The prefab UnlockButtons makes its pay buttons from: price and currency below it.
        /// </summary>
        private static UnlockPurchaseButton PayButton()
        {
            return World.MakePrefab(() =>
            {
                // A null parent makes the pay button a root of the prefab; Price and Currency are
                // fading texts below it.
                UnlockPurchaseButton pay = Button<UnlockPurchaseButton>("PayButton", null, "pay");
                pay.gameObject.AddComponent<AnimatableObject>();
                SceneTools.Set(pay, "priceText", FadingText("Price", pay.transform));
                SceneTools.Set(pay, "currencyText", FadingText("Currency", pay.transform));
                return pay.gameObject;
            }).GetComponent<UnlockPurchaseButton>();
        }

        /// <summary>
        /// A Button3D: its sprite and collider, the pressed sprite as child 0.
        /// </summary>
        private static T Button<T>(string name, Transform parent, string sprite) where T : Component
        {
            // A button object gets its sprite and collider first, then a Pressed child as child 0,
            // and the component T last, so T is added only after those are in place.
            GameObject button = Obj(name, parent);
            // Sprites are "Sprites/" plus the given name, e.g. "arrow" gives "Sprites/arrow" and
            // "Sprites/arrow_pressed".
            button.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/" + sprite);
            button.AddComponent<BoxCollider>();
            Obj("Pressed", button.transform).AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/" + sprite + "_pressed");
            return button.AddComponent<T>();
        }

        /// <summary>
        /// A text that fades in and out with its container.
        /// </summary>
        private static TextMesh FadingText(string name, Transform parent)
        {
            GameObject text = Obj(name, parent);
            // The AnimatableObject is added before the TextMesh on the same object.
            text.AddComponent<AnimatableObject>();
            return text.AddComponent<TextMesh>();
        }

        private static LocalizedTextMesh Label(string name, Transform parent, string key)
        {
            // LocalizedTextMesh sits on the fading text's object and carries the key, e.g.
            // "LevelComplete".
            LocalizedTextMesh localized = FadingText(name, parent).gameObject.AddComponent<LocalizedTextMesh>();
            localized.localizedKey = key;
            return localized;
        }

        private static AudioSource Source(string name, SoundManager sound)
        {
            // One child object per source under the SoundManager, named after the source.
            return Obj(name, sound.transform).AddComponent<AudioSource>();
        }

        private static AudioClip Clip(string name)
        {
            return Resources.Load<AudioClip>("Audio/" + name);
        }

        /// <summary>
        /// Makes every object in these scenes.
        /// </summary>
        private static GameObject Obj(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                // worldPositionStays is false, so the local position, rotation and scale are kept
                // relative to the new parent; with no parent the object stays at the scene root.
                go.transform.SetParent(parent, false);
            }
            return go;
        }
    }
}
