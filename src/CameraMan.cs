/*
 * Drives the main camera's moves and zooms around scene changes, level completion and the no-ads
 * view, and cues the cloud particles that cover transitions. Orthographic sizes are scaled by
 * cameraRate, which is computed from the screen aspect in Awake. Every move goes through
 * StopOldAndStartNew, so only one MoveCamera coroutine runs at a time. MoveCamera records where
 * the camera was when a move began, and OnClickRestart uses that spot. Start subscribes to the
 * scene-unload event and OnDisable unsubscribes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Handles the animations and transitions of the main camera
/// </summary>
public class CameraMan : MonoBehaviour
{
    [SerializeField]
    private CloudsParticles cloudsParticles;

    public Camera mainCamera;

    /// <summary>
    /// Camera position at the start of the most recent move; OnClickRestart returns here.
    /// </summary>
    private Vector3 cameraLastPos;
    /// <summary>
    /// Width-over-height ratio that the base orthographic sizes are tuned for, 16:9.
    /// </summary>
    private float referenceScreenProportion = 1.777777f;
    [SerializeField]
    private AnimationCurve animationCurveIn;
    [SerializeField]
    private AnimationCurve animationCurveOut;
    private IEnumerator animation;
    [SerializeField]
    private Vector3 startCameraPos;
    private float zPosForNoAdsButton = -20f;
    [System.NonSerialized]
    public bool isInStockPosition = true;

    public CloudsParticles clouds
    {
        get
        {
            return cloudsParticles;
        }
    }

    public float cameraRate { get; private set; }

    void Awake()
    {
        // The rate is the reference ratio divided by the screen ratio, clamped to the range 1 to
        // 1.25; a 4:3 screen gives 1.333, clamped to 1.25, and an 18:9 screen gives 0.889, raised
        // to 1.
        float screenProportion = (float)Screen.width / Screen.height;
        cameraRate = referenceScreenProportion / screenProportion;

        if (cameraRate >= 1.25f)
        {
            cameraRate = 1.25f;
        }
        else if (cameraRate < 1f)
        {
            cameraRate = 1f;
        }
    }



    void Start()
    {
        AdjustCamerasToScreen();

        if (SceneController.Instance != null)
            SceneController.Instance.BeforeSceneUnload += BeforeSceneUnload;
    }

    void OnDisable()
    {
        if (SceneController.Instance != null)
            SceneController.Instance.BeforeSceneUnload -= BeforeSceneUnload;
    }

    void BeforeSceneUnload(string name)
    {
        switch (name)
        {
            case "LevelScene":
                // On leaving a level that ends a chapter, the camera snaps back to its start
                // position.
                if (LevelLoader.Instance.IsTheFinalOfAChapter)
                {
                    mainCamera.transform.position = startCameraPos;
                }
                break;
        }
    }

    private float AdjustFloatToScreen(float ortSize)
    {
        return ortSize * cameraRate;
    }

    private void AdjustCamerasToScreen()
    {
        if (mainCamera != null)
        {
            // Applied once, in Start; later sizes go through AdjustFloatToScreen instead.
            mainCamera.orthographicSize = mainCamera.orthographicSize * cameraRate;
        }
    }

    public void BeforeLoadLevel(Transform levelButton)
    {
        cloudsParticles.AdjustForTransition();
        cloudsParticles.StartParticles();
        Vector3 moveTo = mainCamera.transform.position;

        // If the camera is away from its start spot, the zoom-in also moves it back there.
        if (!IsInStockPosition())
        {
            moveTo = startCameraPos;
        }

        StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, moveTo, mainCamera.orthographicSize, AdjustFloatToScreen(4.6f), animationCurveIn, Style.Instance.style.cameraAnimDuration));
    }

    public void BeforeBackToMenu()
    {
        cloudsParticles.AdjustForTransition();
        cloudsParticles.StartParticles();
        StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, mainCamera.transform.position, mainCamera.orthographicSize, AdjustFloatToScreen(4.6f), animationCurveIn, Style.Instance.style.cameraAnimDuration));
    }

    public void OnLevelPassed()
    {
        float delay = 0f;
        Vector3 moveTo = mainCamera.transform.position;
        float duration = Style.Instance.style.cameraAnimDuration;
        AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        // A chapter's last level moves the camera to the loader's target, makes the move 2.5 times
        // longer and delays the dialog clouds by three dialog delays.
        if (LevelLoader.Instance.IsTheFinalOfAChapter)
        {
            moveTo = LevelLoader.Instance.FinalLevelCameraMoveTo;
            duration *= 2.5f;
            curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            delay = Style.Instance.style.dialogDelay * 3;
        }

        cloudsParticles.StartCoroutine(cloudsParticles.StartParticlesForDialog(delay));

        StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, moveTo, mainCamera.orthographicSize, AdjustFloatToScreen(4.2f), curve, duration));
    }

    public void AfterLevelLoad(string sceneName)
    {
        // Both branches snap the camera to its start spot first; the menu then zooms from 4.6 out
        // to 5.5, and a level zooms from 4.6 in to 3.6.
        if (sceneName.Equals("Menu"))
        {
            mainCamera.transform.position = startCameraPos;

            Vector3 moveTo = mainCamera.transform.position;

            if (!IsInStockPosition())
            {
                moveTo = startCameraPos;
            }

            if (mainCamera != null)
            {
                StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, moveTo, AdjustFloatToScreen(4.6f), AdjustFloatToScreen(5.5f), animationCurveOut, Style.Instance.style.cameraAnimDuration));
            }
        }
        else if (sceneName.Equals("LevelScene"))
        {
            mainCamera.transform.position = startCameraPos;

            if (mainCamera != null)
            {
                StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, mainCamera.transform.position, AdjustFloatToScreen(4.6f), AdjustFloatToScreen(3.6f), animationCurveOut, Style.Instance.style.cameraAnimDuration));
            }
        }

        cloudsParticles.AdjustForTransition();
        cloudsParticles.StopParticles();
    }

    public void OnClickRestart()
    {
        if (mainCamera != null)
        {
            StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, cameraLastPos, mainCamera.orthographicSize, AdjustFloatToScreen(3.6f), animationCurveOut, Style.Instance.style.cameraAnimDuration));
        }

        cloudsParticles.AdjustForTransition();
        cloudsParticles.StopParticles();
    }

    void FinishTransition()
    {
        cloudsParticles.AdjustForTransition();
        cloudsParticles.StopParticles();
    }

    /// <summary>
    /// Position and size follow the same eased value; at the end the stock-position flag is
    /// recomputed.
    /// </summary>
    IEnumerator MoveCamera(Camera camera, Vector3 from, Vector3 to, float ortSizeFrom, float ortSizeTo, AnimationCurve curve, float duration)
    {
        cameraLastPos = camera.transform.position;

        float value = 0;

        while (value < duration)
        {
            value += Time.deltaTime;
            float animValue = value / duration;
            float easeValue = curve.Evaluate(animValue);
            camera.transform.position = Vector3.Lerp(from, to, easeValue);
            camera.orthographicSize = Mathf.Lerp(ortSizeFrom, ortSizeTo, easeValue);
            yield return null;
        }

        isInStockPosition = Mathf.Abs(startCameraPos.magnitude - transform.position.magnitude) <= .01f;
    }

    private bool IsInStockPosition()
    {
        // Compares distances from the origin within 0.01, not the vectors themselves, and measures
        // this component's transform rather than mainCamera's.
        return Mathf.Abs(startCameraPos.magnitude - transform.position.magnitude) <= .01f;
    }

    private void StopOldAndStartNew(IEnumerator coroutine)
    {
        if (animation != null)
        {
            StopCoroutine(animation);
        }

        animation = coroutine;
        StartCoroutine(animation);
    }

    public void TranslateToNoAdsButtons(bool direction)
    {
        // True slides the camera to z -20 and false returns it to the start spot; both keep the
        // zoom and take a third of the usual duration.
        if (direction)
        {
            Vector3 position = mainCamera.transform.position;
            position.z = zPosForNoAdsButton;
            StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, position, mainCamera.orthographicSize, mainCamera.orthographicSize, animationCurveOut, Style.Instance.style.cameraAnimDuration / 3));
        }
        else
        {
            StopOldAndStartNew(MoveCamera(mainCamera, mainCamera.transform.position, startCameraPos, mainCamera.orthographicSize, mainCamera.orthographicSize, animationCurveOut, Style.Instance.style.cameraAnimDuration / 3));
        }
    }

}
