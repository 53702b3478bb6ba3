/*
 * Runs the level's game flow as a scene singleton. At start it loads the level board and
 * subscribes to the mode manager's loss and win events. Either outcome stops gameplay, notifies
 * the power and ad managers, shows the end dialog after an ad and logs an analytics event. A win
 * also saves the star rating, saves to the cloud and may move on to the next chapter. A restart
 * fades the screen out, resets the board, water, listeners and mode counters, and then fades back
 * in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using System;
using UnityEngine.SceneManagement;
using VoxelBusters.DesignPatterns;
using Firebase.Analytics;

public class GameManager : MonoBehaviour
{
    public delegate void GameLooseDelegate();
    public delegate void GameWinDelegate();

    public delegate void RestartDelegate();

    /// <summary>
    /// The board that InitGame loads from the current level asset and that a restart resets.
    /// </summary>
    public BoardManager BoardScript;

    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject.
    /// </summary>
    public static GameManager Instance;

    [SerializeField]
    private GameModeManager _gameModeManager;

    [SerializeField]
    private GameOverDialog gameOverDialog;
    public GameModeManager gameModeManager
    {
        get
        {
            return _gameModeManager;
        }
    }

    public event RestartDelegate RestartEvent;

    public event GameWinDelegate GameWinEvent;

    public event GameLooseDelegate GameLooseEvent;

    /// <summary>
    /// Set to false when a win or loss ends the game; OnClickRestart only restarts while it is
    /// false.
    /// </summary>
    public bool gameRunning { get; set; }

    /// <summary>
    /// True from a win until the end of the restart fade; SaveGameWin saves only while it is true.
    /// </summary>
    public bool WinGame { get; private set; }

    public bool IsGenerationRoom { get; private set; }

    /// <summary>
    /// The reset happens while the screen is fully faded out, so it stays hidden. The board and
    /// water are reset before RestartEvent, so listeners see the fresh board, and the mode counters
    /// are reset before fading back in.
    /// </summary>
    private IEnumerator FadeForRestart()
    {
        yield return StartCoroutine(SceneController.Instance.Fade(1f));
        BoardScript.Restart();
        ConnectionManager.Instance.DrainAllWater();

        if (RestartEvent != null)
            RestartEvent();

        gameModeManager.OnRestart();
        yield return new WaitForSeconds(0.5f);
        LevelLoader.Instance.cameraMan.OnClickRestart();
        yield return StartCoroutine(SceneController.Instance.Fade(0f));

        // The win flags are cleared only after the fade back in has finished.
        WinGame = false;
        ConnectionManager.Instance.IsFinalModuleBeforeLoseFound = false;
    }

    private void Restart()
    {
        StartCoroutine(FadeForRestart());
    }

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            Destroy(gameObject);
    }

    private void Start()
    {
        InitGame();
        gameModeManager.GameOverEvent += OnGameLoose;
        gameModeManager.WinGameEvent += OnWinGame;
        // Equals IsGenerationRoom, so in a regular level it starts false.
        gameRunning = IsGenerationRoom ? true : false;
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // In LevelScene, Escape acts like the Continue button and goes back to the menu.
            if (SceneManager.GetActiveScene().name.Equals("LevelScene"))
            {
                OnClickContinue();
            }
        }
    }

    private void OnEnable()
    {
        // Subscribes only if a SceneController exists; OnDisable checks for it the same way.
        if(SceneController.Instance != null)
            SceneController.Instance.BeforeSceneUnload += BeforeSceneUnload;
    }

    private void BeforeSceneUnload(string sceneName)
    {
        switch (sceneName)
        {
            case "LevelScene":
                break;
        }
    }


    /// <summary>
    /// Passes on the current mode. Start binds WinGameEvent to the overload that takes the mode,
    /// because that event supplies one.
    /// </summary>
    public void OnWinGame()
    {
        OnWinGame(gameModeManager.GameMode);
    }

    public void OnWinGame(GameModesEnum gameMode)
    {
        PowerManager.Instance.OnGameEnd();

        // WinGame must be set before SaveGameWin runs, or nothing is saved.
        WinGame = true;

        if (SoundManager.Instance != null)
            SoundManager.Instance.PlaySound(AudioClipEnum.WinGame);

        if (GameWinEvent != null)
            GameWinEvent();

        AdManager.Instance.OnGameOver();
        ShowWinDialog();

        SaveGameWin();
    }

    private void SaveGameWin()
    {
        if (WinGame)
        {
            // The level state carries the star rating worked out from the counters left at the
            // time of the win.
            LevelStateEnum currentLevelState = gameModeManager.GetLevelState();
            SaveManager.Instance.SaveCurrentLevel(currentLevelState);

            PlayGamesScript.Instance.SaveDataToCloud();

            // Advances only after a chapter's last level and never past the final chapter; with 3
            // chapters, chapter index 2 stays at 2.
            if (LevelLoader.Instance.IsLastLevelAtChapter && SaveManager.Instance.CurrentChapterNum != LevelLoader.Instance.ChaptersCount - 1)
            {
                SaveManager.Instance.CurrentChapterNum++;
            }
        }
    }

    private void OnDisable()
    {
        gameModeManager.GameOverEvent -= OnGameLoose;
        gameModeManager.WinGameEvent -= OnWinGame;

        if (SceneController.Instance != null)
            SceneController.Instance.BeforeSceneUnload -= BeforeSceneUnload;
    }

    private void InitGame()
    {
        // The generation room skips the environment and board loading.
        if (IsGenerationRoom)
            return;

        if (LevelLoader.Instance.environment != null)
            Instantiate(LevelLoader.Instance.environment);

        BoardScript.LoadFromScriptableObj(LevelLoader.Instance.Level);
    }

    private void ShowWinDialog()
    {
        gameRunning = false;
        // Chapter and level stay 0 in the generation room, and the dialog and analytics event
        // report 0 there.
        int chapterNum = 0;
        int levelNum = 0;

        if (!IsGenerationRoom)
        {
            chapterNum = SaveManager.Instance.CurrentChapterNum;
            levelNum = LevelLoader.Instance.LevelNumber;

            LevelLoader.Instance.cameraMan.OnLevelPassed();
        }

        // The dialog opens through a callback after the ad; chapter and level are captured here,
        // before SaveGameWin may increase the chapter.
        gameOverDialog.ShowAdThenDialog(new GameOverDialog.Dialog(() => { gameOverDialog.ShowWinDialog(chapterNum, levelNum, (int)gameModeManager.GetLevelState()); }));
        FirebaseAnalytics.LogEvent("Level_complete", "level_name", "level: " + levelNum + ", chapter: " + chapterNum);
    }


    public void OnGameLoose()
    {
        // A loss is ignored entirely in the generation room: no dialog, no ad and no analytics.
        if (IsGenerationRoom)
            return;

        PowerManager.Instance.OnGameEnd();

        AdManager.Instance.OnGameOver();
        gameRunning = false;

        if (GameLooseEvent != null)
            GameLooseEvent();

        if (LevelLoader.Instance.cameraMan != null)
            LevelLoader.Instance.cameraMan.OnLevelPassed();

        // Unlike the win path, chapter and level are read only when the callback runs after the
        // ad.
        gameOverDialog.ShowAdThenDialog(new GameOverDialog.Dialog(() => { gameOverDialog.ShowLooseDialog(SaveManager.Instance.CurrentChapterNum, LevelLoader.Instance.LevelNumber); }));
        FirebaseAnalytics.LogEvent("Level_lose", "level_name", "level: " + LevelLoader.Instance.LevelNumber + ", chapter: " + SaveManager.Instance.CurrentChapterNum);
    }

    public void OnClickRestart()
    {
        // A restart is allowed only after the game has ended.
        if (!gameRunning)
        {
            Restart();
        }
    }

    public void OnClickContinue()
    {
        LevelLoader.Instance.cameraMan.BeforeBackToMenu();
        LevelLoader.Instance.BackToMenu();
    }
}
