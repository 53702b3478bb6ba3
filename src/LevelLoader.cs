/*
 * A singleton kept across scenes that starts levels and returns to the menu. StartLevel records
 * the chapter and level and prepares the camera, then after a delay asks SceneController to fade
 * into LevelScene. While LevelScene loads, OnSceneLoadingInProgress waits for the level's
 * environment prefab. Once a scene has loaded, AfterSceneLoad informs the camera and raises
 * MenuLoadedEvent or LevelSceneLoadedEvent. Counts and assets are looked up by SaveManager's
 * current chapter and LevelNumber.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;
using VoxelBusters.DesignPatterns;

public class LevelLoader : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later copies destroy their GameObject.
    /// </summary>
    public static LevelLoader Instance;
    
    [Serializable]
    public class Chapter
    {
        public List<LevelScriptableObject> Levels;
    }
    
    public CameraMan cameraMan { get; private set; }
    public ChaptersScriptableObject chaptersScriptableObj;
    /// <summary>
    /// Returns the same value as ChaptersCount.
    /// </summary>
    public int TotalChaptersCount { get { return chaptersScriptableObj.Chapters.Count; } }

    public GameObject environment { get; private set; }
    public int LevelNumber { get; private set; }
    
    [SerializeField]
    private float delayBeforeLoad;

    public event MenuLoadedDelegate MenuLoadedEvent;
    public event LevelSceneLoadedDelegate LevelSceneLoadedEvent;
    
    public delegate void MenuLoadedDelegate();

    public delegate void LevelSceneLoadedDelegate();

    /// <summary>
    /// True on the final level of the current chapter, for example LevelNumber 9 in a chapter with
    /// 10 levels.
    /// </summary>
    public bool IsLastLevelAtChapter
    {
        get { return LevelNumber == chaptersScriptableObj.Chapters[SaveManager.Instance.CurrentChapterNum].levelsCount - 1; }
    }
    public int CurrentLevelsCount
    {
        get { return chaptersScriptableObj.Chapters[SaveManager.Instance.CurrentChapterNum].levelsCount; }
    }

    public int ChaptersCount
    {
        get { return chaptersScriptableObj.Chapters.Count; }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
        // Keeps the object across scene loads, so its subscriptions and the loaded environment
        // survive the switch to LevelScene.
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        // With a GameManager present, Start leaves cameraMan unset and subscribes to no scene
        // events.
        if (GameManager.Instance != null)
        {
            return;
        }

        if(SceneController.Instance != null)
            cameraMan = SceneController.Instance.cameraMan;

        if(SceneController.Instance != null)
            SceneController.Instance.AfterSceneLoad += AfterSceneLoad;

        if (SceneController.Instance != null)
            SceneController.Instance.SceneLoadingInProgressEvent += OnSceneLoadingInProgress;
    }

    private void Update()
    {
        // Escape, which Android's back button also sends, quits only from the Menu scene.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (SceneManager.GetActiveScene().name.Equals("Menu"))
            {
                Application.Quit();
            }
        }
    }

    private void OnDisable()
    {
        if (SceneController.Instance != null)
            SceneController.Instance.AfterSceneLoad -= AfterSceneLoad;

        if (SceneController.Instance != null)
            SceneController.Instance.SceneLoadingInProgressEvent -= OnSceneLoadingInProgress;
    }

    public bool IsTheFinalOfAChapter
    {
        get
        {
            var chapterNumber = SaveManager.Instance.CurrentChapterNum;
            return LevelNumber == chaptersScriptableObj.Chapters[chapterNumber].levelsCount - 1;
        }
    }

    public Vector3 FinalLevelCameraMoveTo
    {
        get
        {
            return chaptersScriptableObj.Chapters[SaveManager.Instance.CurrentChapterNum].finalLevelCameraPos;
        }
    }

    public LevelScriptableObject Level
    {
        get
        {
            // Loaded by name from Resources on every read; for example, chapter 1 level 4 gives
            // Level_1_4.
            return Resources.Load<LevelScriptableObject>("Level_" + SaveManager.Instance.CurrentChapterNum + "_" + LevelNumber);
        }
    }

    /// <summary>
    /// Loads environment from resources asynchronously
    /// </summary>
    public void LoadEnvironment()
    {
        StartCoroutine(LoadEnvironmentFromPrefab());
    }

    /// <summary>
    /// Loads environment from resources asynchronously
    /// </summary>
    public IEnumerator LoadEnvironmentFromPrefab()
    {
        // Uses the same naming pattern as Level: chapter 2 level 0 gives
        // Levels_environments/level_2_0. environment becomes null if no GameObject is found.
        ResourceRequest request = Resources.LoadAsync("Levels_environments/level_"+ SaveManager.Instance.CurrentChapterNum + "_" + LevelNumber, typeof(GameObject));
        // Yields once per frame until the request completes; environment keeps its previous value
        // until then.
        while (!request.isDone)
        {
            yield return null;
        }
        environment = request.asset as GameObject;
    }

    public void StartLevel(Transform levelButton, int chapterNum, int levelNum)
    {
        FirebaseAnalytics.LogEvent("Buttons", "click_level_start", "level: " + levelNum +
                                                                ", chapter: " + chapterNum);
        // Set before the camera move and the delay, so the environment load during the scene
        // switch reads the new chapter and level.
        LevelNumber = levelNum;
        SaveManager.Instance.CurrentChapterNum = chapterNum;

        cameraMan.BeforeLoadLevel(levelButton);
        StartCoroutine(LoadScene(delayBeforeLoad));
    }
    
    public void FirstStartScene()
    {
        // Only on the first launch does this jump straight into chapter 0, level 0.
        if (!SaveManager.Instance.FirstStart)
        {
            return;
        }

        LevelNumber = 0;
        SaveManager.Instance.CurrentChapterNum = 0;

        StartCoroutine(LoadScene(delayBeforeLoad));
    }

    #region SceneLoad
    
    /// <summary>
    /// Given to SceneController during loading; for LevelScene it completes only after the
    /// environment load does.
    /// </summary>
    IEnumerator OnSceneLoadingInProgress(string name)
    {
        switch (name)
        {
            case "Menu":
                yield break;
            case "LevelScene":
                yield return StartCoroutine(LoadEnvironmentFromPrefab());
                break;
        }
    }
    private IEnumerator LoadScene(float delay)
    {
        // The delay lets the camera move started by BeforeLoadLevel or BeforeBackToMenu play
        // before the fade.
        yield return new WaitForSeconds(delay);
        if (SceneController.Instance != null)
            SceneController.Instance.FadeAndLoadScene("LevelScene");
    }
    
    private void AfterSceneLoad(string name)
    {
        // The camera is told first, so it is already set up when event subscribers react.
        cameraMan.AfterLevelLoad(name);
        
        switch (name)
        {
            case "Menu":
                if (MenuLoadedEvent != null)
                {
                    MenuLoadedEvent();
                }
                break;
            case "LevelScene":
                if (LevelSceneLoadedEvent != null)
                {
                    LevelSceneLoadedEvent();
                }
                break;
        }
    }
    
    public void BackToMenu()
    {
        cameraMan.BeforeBackToMenu();
        StartCoroutine(LoadMenu(delayBeforeLoad));
    }
    
    private IEnumerator LoadMenu(float delay)
    {
        yield return new WaitForSeconds(delay);
        SceneController.Instance.FadeAndLoadScene("Menu");
    }
    
    #endregion
}
