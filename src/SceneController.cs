/*
 * Singleton that drives scene changes: a full-screen canvas group fades out, the active scene is
 * unloaded, and the new one loads additively with a progress readout. The new scene is then made
 * active and the fader clears. Listeners hook into the sequence through BeforeSceneUnload, an
 * awaited loading coroutine and AfterSceneLoad. On launch the fader starts opaque, and either the
 * first-start scene, under cloud particles, or the starting scene is loaded.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Firebase.Analytics;

public class SceneController : MonoBehaviour
{

    /// <summary>
    /// Subscribers return a coroutine that the controller runs and waits on. With several
    /// subscribers, invoking the multicast delegate yields only the last one's enumerator.
    /// </summary>
    public delegate IEnumerator SceneLoadingInProgress(string name);
    public event System.Action<string> BeforeSceneUnload;
    public event System.Action<string> AfterSceneLoad;
    public event SceneLoadingInProgress SceneLoadingInProgressEvent;

    public static SceneController Instance { get; private set; }

    public CanvasGroup FaderCanvasGroup;
    public float FadeDuration = 1f;
    public string StartingSceneName = "Menu";
    public string FirstStartSceneName = "LevelScene";
    private bool isFading;
    public CameraMan cameraMan;
    public Text progressText;

    [System.NonSerialized] public bool menuLaunchAnim = true;

    #region Singleton
    private void Awake()
    {
        // Check if instance already exists
        if (Instance == null)
        {
            // if not, set instance to this
            Instance = this;
        }
        // If instance already exists and it's not this:
        //so Destroy this (enforce our singleton pattern so there can only be one instance).
        else if (Instance != this)
        {
            // Destroy this
            Destroy(gameObject);
        }
    }
    #endregion

    #region Scene Loading

    private IEnumerator FirstStartLoading()
    {
        Instance.cameraMan.clouds.StartParticles();
        // Listeners' loading work finishes before the first scene starts loading.
        yield return StartCoroutine(SceneLoadingInProgressEvent.Invoke(FirstStartSceneName));
        yield return StartCoroutine(LoadSceneAndSetActive(FirstStartSceneName));
        // The camera's after-load step runs 0.1 seconds after loading completes.
        yield return new WaitForSeconds(0.1f);
        cameraMan.AfterLevelLoad(FirstStartSceneName);
        Instance.cameraMan.clouds.StopParticles();
    }

    private IEnumerator Start()
    {
        FaderCanvasGroup.alpha = 1f;

        if (SaveManager.Instance.FirstStart)
        {
            yield return StartCoroutine(FirstStartLoading());
            // The flag is cleared only after the first-start load finishes, so quitting during it
            // repeats the first-start path on the next launch.
            SaveManager.Instance.FirstStart = false;
        }
        else
        {
            yield return StartCoroutine(LoadSceneAndSetActive(StartingSceneName));
        }
    }

    public void FadeAndLoadScene(string sceneName)
    {
        // Requests made while a fade is running are dropped.
        if (!isFading)
        {
            StartCoroutine(FadeAndSwitchScenes(sceneName));
        }
    }

    private IEnumerator FadeAndSwitchScenes(string sceneName)
    {
        // Начинаем исчезание
        yield return StartCoroutine(Fade(1f));

        Scene activeScene = SceneManager.GetActiveScene();

        // unload pre-loaded resources
        if (BeforeSceneUnload != null)
            BeforeSceneUnload(activeScene.name);

        // The unload is not awaited, so asset cleanup and loading go ahead while it runs.
        SceneManager.UnloadSceneAsync(activeScene.buildIndex);

        Resources.UnloadUnusedAssets();

        if (SceneLoadingInProgressEvent != null)
        {
            yield return StartCoroutine(SceneLoadingInProgressEvent.Invoke(sceneName));
        }

        yield return StartCoroutine(LoadSceneAndSetActive(sceneName));

        if (AfterSceneLoad != null)
            AfterSceneLoad(sceneName);

        yield return StartCoroutine(Fade(0f));
    }

    private IEnumerator LoadSceneAndSetActive(string sceneName)
    {
        // Yields one frame before the loading readout is set.
        yield return null;

        if (progressText != null)
            progressText.text = "Loading 0";

        // Subscribed before loading starts so the handler sees this scene; the handler removes
        // itself on its first call.
        SceneManager.sceneLoaded += ActivateScene;
        // Инициируем асинхронную загрузку
        var ao = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        int progress = 0;
        var sb = new StringBuilder();

        while (!ao.isDone)
        {
            // Async progress stops at 0.9 until activation, so it is stretched by 100/90:
            // 0.45 shows 50 and 0.9 shows 100.
            progress = ((int)(ao.progress * 100)) * 100 / 90;

            sb.Clear();
            sb.Append("Loading ");
            sb.Append(progress);
            if (progressText != null)
                progressText.text = sb.ToString();

            yield return null;
        }

        if (progressText != null)
            progressText.enabled = false;

        yield break;
    }

    // Когда загрузка закончилась - запускаем сцену.
    private void ActivateScene(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= ActivateScene;

        // Делаем полученную сцену активной основной сценой.
        SceneManager.SetActiveScene(scene);

        StartCoroutine(Fade(0f));
    }
    #endregion
    #region Helpers

    public IEnumerator Fade(float finalAlpha)
    {
        isFading = true;
        // Raycasts are blocked for the whole fade so input cannot reach the scene under the fader.
        FaderCanvasGroup.blocksRaycasts = true;
        // Speed is set so the whole change takes FadeDuration: from alpha 1 to 0 with a
        // FadeDuration of 1, alpha falls by 1 per second.
        float fadeSpeed = Mathf.Abs(FaderCanvasGroup.alpha - finalAlpha) / FadeDuration;

        // MoveTowards never overshoots, so alpha reaches finalAlpha and the loop ends.
        while (!Mathf.Approximately(FaderCanvasGroup.alpha, finalAlpha))
        {
            FaderCanvasGroup.alpha = Mathf.MoveTowards(FaderCanvasGroup.alpha, finalAlpha, fadeSpeed * Time.deltaTime);
            yield return null;
        }

        isFading = false;
        FaderCanvasGroup.blocksRaycasts = false;
    }

    IEnumerator FadingWithWaitCoroutine(float finalAlpha, float duration)
    {
        yield return new WaitForSeconds(duration);
        yield return StartCoroutine(Fade(finalAlpha));
    }

    /// <summary>
    /// Fire-and-forget form: the caller is not told when the delayed fade ends.
    /// </summary>
    public void FadingWithWait(float finalAlpha, float duration)
    {
        StartCoroutine(FadingWithWaitCoroutine(finalAlpha, duration));
    }
    #endregion

    private void OnApplicationQuit()
    {
        var upToLevel = LevelLoader.Instance.LevelNumber;
        var upToChapter = SaveManager.Instance.CurrentChapterNum;

        // Logs an analytics event on quit with the current level and chapter numbers.
        FirebaseAnalytics.LogEvent("App quit", "level_name", "level: " + LevelLoader.Instance.LevelNumber + ", chapter: " + SaveManager.Instance.CurrentChapterNum);
    }
}
