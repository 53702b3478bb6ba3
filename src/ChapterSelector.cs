/*
 * Drives the chapter carousel. SetChapter records the chapter and updates the indicator row. It
 * then restarts a coroutine that slides scrollable to x = -stickingDist * chapter, refreshes both
 * arrow buttons, raises ChapterSelectEvent and culls distant chapters. During the slide,
 * SendEventsToChapters calls OnSelected on the chapter the row has reached, and it sticks or
 * releases the unlock buttons near the locked boundary. Awake links the child click handlers, the
 * Chapters component and the two buttons; Start rescales for the camera and applies the saved
 * chapter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChapterSelector : MonoBehaviour
{
    #region Properties

    public Chapters chaptersScript { get; private set; }

    public delegate void ChapterSelectDelegate(int chaperNumber);

    public event ChapterSelectDelegate ChapterSelectEvent;

    /// <summary>
    /// Spacing that turns a chapter index into a scroll x and back; Start divides it by the camera
    /// rate.
    /// </summary>
    public float stickingDist = 25f;
    /// <summary>
    /// Read by Chapters, which places the unlock buttons at lockedChaptersFrom times this spacing.
    /// </summary>
    public float distanceBetweenChapters = 25f;
    public float scrollSpeed = 1f;
    public AnimationCurve easeCurve;
    public Transform scrollable;

    // ChapterIndicator
    private int chapter;
    private IEnumerator transition;
    private ChapterIndicators chapterIndicators;

    // ChangeChapterButton
    private ChangeChapterButton prevButton;
    private ChangeChapterButton nextButton;
    /// <summary>
    /// Stays 1 when no CameraMan is found, which leaves the row scale and snap distance unchanged.
    /// </summary>
    private float cameraRate = 1f;

    private bool isInTransition = false;
    /// <summary>
    /// The last chapter that received OnSelected. It starts at 0, so arriving at chapter 0 first
    /// sends no OnSelected.
    /// </summary>
    private int prevSelectedChapter;

    // Lowqualitychapterculling
    [SerializeField]
    private bool chaptersCulling = true;
    [SerializeField]
    private float chaptersCullingThreshold = 10f;
    
    #endregion

    #region MonoBehaviour Functionality
    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // Each click handler gets a back reference so it can call into this selector.
        var clicks = GetComponentsInChildren<ChapterIndicatorClick>();
        for (var i = 0; i < clicks.Length; i++)
        {
            clicks[i].chapterSelector = this;
        }

        chaptersScript = GetComponent<Chapters>();
        chapterIndicators = GetComponentInChildren<ChapterIndicators>();

        var buttons = GetComponentsInChildren<ChangeChapterButton>();
        // Expects two ChangeChapterButton children; whichever one is not Prev is treated as Next.
        if (buttons[0].buttonType == ChangeChapterButton.ChangeChapterButtonType.Prev)
        {
            prevButton = buttons[0];
            nextButton = buttons[1];
        }
        else
        {
            prevButton = buttons[1];
            nextButton = buttons[0];
        }
    }

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {
        if (Camera.main != null)
        {
            CameraMan cameraMan = Camera.main.GetComponent<CameraMan>();
            if (cameraMan != null)
            {
                cameraRate = cameraMan.cameraRate;
                // Dividing the row scale and the snap distance by the same rate keeps the snap
                // points on the chapters. For example, a rate of 2 turns stickingDist 25 into
                // 12.5.
                scrollable.localScale = scrollable.localScale / cameraRate;
                stickingDist /= cameraRate;
            }
        }

        // Not animated, so the row snaps straight to the saved chapter.
        SetChapter(SaveManager.Instance.CurrentChapterNum);
    }

    private void OnEnable()
    {
        if (LevelLoader.Instance != null)
        {
            LevelLoader.Instance.MenuLoadedEvent += OnMenuLoaded;
        }
    }
    private void OnDisable()
    {
        if (LevelLoader.Instance != null)
        {
            LevelLoader.Instance.MenuLoadedEvent -= OnMenuLoaded;
        }
    }

    private void OnMenuLoaded()
    {
    }
    #endregion

    #region USER_METHODS
    
    public void NextChapter()
    {
        // Clamping to the last index and skipping equal values makes Next on the last chapter do
        // nothing. For example, index 4 of 5 chapters stays 4.
        int nextChapter = Mathf.Clamp(chapter + 1, 0, LevelLoader.Instance.TotalChaptersCount - 1);
        if(nextChapter != chapter)
        {
            SetChapter(nextChapter, true);
        }
    }

    public void PrevChapter()
    {
        int prevChapter = Mathf.Clamp(chapter - 1, 0, LevelLoader.Instance.TotalChaptersCount - 1);
        if (prevChapter != chapter)
        {
            SetChapter(prevChapter, true);
        }
    }

    public void SetChapter(int chapterNumber)
    {
        SetChapter(chapterNumber, false);
    }

    /// <summary>
    /// Out-of-range input is pulled back: values at or above the chapter array length become the
    /// last index by total count, and negatives become 0.
    /// </summary>
    public void SetChapter(int chapterNumber, bool animated)
    {
        // FIX BUG WHEN CHAPTERS COUNT IS CHANGED BACKEND
        if(chapterNumber>= chaptersScript.chapters.Length)
        chapterNumber = LevelLoader.Instance.TotalChaptersCount - 1;
        if (chapterNumber < 0)
            chapterNumber = 0;

        // Runs on the outgoing chapter before chapter is overwritten, and passes it the incoming
        // number.
        chaptersScript.chapters[chapter].OnDeselected(chapterNumber);

        chapter = chapterNumber;
        chapterIndicators.SetChapter(chapter, animated);

        if (transition != null)
        {
            StopCoroutine(transition);
        }
        // Restarted even without animation, because that path starts progress at 0.98 and finishes
        // within a frame or two.
        transition = TransitionToChapter(animated);
        StartCoroutine(transition);

        prevButton.UpdateButtonState();
        nextButton.UpdateButtonState();

        if (ChapterSelectEvent != null)
        {
            ChapterSelectEvent(chapterNumber);
        }

        // Culls right away so visibility matches the new choice before the coroutine's first step.
        ChaptersCulling();
    }

    IEnumerator TransitionToChapter(bool animated)
    {
        isInTransition = true;
        Vector3 from = scrollable.localPosition;
        Vector3 to = scrollable.localPosition;
        to.x = -stickingDist * chapter;

        // Starting at 0.98 still runs the loop body, so a snap also moves the row, sends the
        // selection events and culls.
        var progress = animated ? 0f : .98f;
        float easeValue = 0;
        var prevX = scrollable.localPosition.x;
        while (progress < 1)
        {
            // smoothDeltaTime evens out frame spikes; at scrollSpeed 1 a full slide takes about
            // one second.
            progress += scrollSpeed * Time.smoothDeltaTime;
            easeValue = easeCurve.Evaluate(progress);
            scrollable.localPosition = Vector3.Lerp(from, to, easeValue);

            SendEventsToChapters(prevX - scrollable.localPosition.x);
            prevX = scrollable.localPosition.x;

            ChaptersCulling();

            yield return null;
        }
        isInTransition = false;
    }

    void SendEventsToChapters(float deltaX)
    {
        // Rounds the scroll x to the nearest snap point. For example, x -37 with stickingDist 25
        // gives -1.48, which rounds to -1 and negates to index 1.
        int closestChapterIndex = -(int)Mathf.Round(scrollable.localPosition.x / stickingDist);
        if (closestChapterIndex == chapter ||
           (closestChapterIndex == chapter && Mathf.Abs(scrollable.localPosition.x % stickingDist) < 1f))
        {
            // Fires only when the reached chapter changes, so OnSelected runs once per arrival and
            // receives the chapter selected before it.
            if (prevSelectedChapter != closestChapterIndex)
            {
                chaptersScript.chapters[closestChapterIndex].OnSelected(prevSelectedChapter);
                prevSelectedChapter = closestChapterIndex;
            }
        }
        // Distance past the first locked chapter. With lockedChaptersFrom 3 and stickingDist 25,
        // an x of -74 gives 74 - 75 = -1.
        var dist = (-scrollable.localPosition.x - (chaptersScript.lockedChaptersFrom * stickingDist) );


        // Within 4 units of the boundary, being past it releases the unlock buttons and being
        // before it sticks them to the row.
        if (Mathf.Abs(dist) < 4f)
        {
            if (dist > 0)
            {
                chaptersScript.ReleaseUnlockButtons();
            }
            else
            {
                chaptersScript.StickUnlockButtons();
            }
        }
    }
    
    
    public int GetActiveChapter()
    {
        return chapter;
    }

    void ChaptersCulling()
    {
        if (chaptersCulling)
        {
            for (var i = 0; i < chaptersScript.chapters.Length; i++)
            {
                // Adds the row's world x to the chapter's local x scaled down by the camera rate.
                // A chapter more than one snap minus one unit away is deactivated.
                float distSelChap = Mathf.Abs(scrollable.position.x + chaptersScript.chapters[i].transform.localPosition.x / cameraRate);
                var active = distSelChap < (stickingDist-1);
                chaptersScript.chapters[i].gameObject.SetActive(active);
            }
        }
    }
    #endregion
}
