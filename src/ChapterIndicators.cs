/*
 * Shows a row of chapter markers and slides the row so the current chapter's marker sits at the
 * row's starting x. Each marker has a normal TextMesh and a selected TextMesh child. Awake caches
 * those children and two style colors, so it must run before SetChapter. SetChapter either snaps
 * through FocusChapterIndicator or runs the TransitionToChapter coroutine, stopping any run
 * already in progress. Both paths return earlier highlighted markers to the normal look and bring
 * the current marker to the selected color and scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class ChapterIndicators : MonoBehaviour
{
    #region Parameters
    /// <summary>
    /// Progress gained per second in TransitionToChapter: at 1 the animation takes about one
    /// second, at 2 about half a second.
    /// </summary>
    public float scrollSpeed = 1f;
    /// <summary>
    /// Maps linear progress to the blend factor used for position, color and scale; on the last
    /// frame it can be evaluated slightly past 1.
    /// </summary>
    public AnimationCurve easeCurve;

    // indicatorsColor
    private int chapter;
    /// <summary>
    /// The running animation, kept so a later SetChapter can stop it before starting another.
    /// </summary>
    private IEnumerator transition;
    /// <summary>
    /// Child 0 of each marker, in the same order as indicators, so a list index is a chapter
    /// number.
    /// </summary>
    private List<TextMesh> indicatorsNormalState = new List<TextMesh>();
    /// <summary>
    /// Child 1 of each marker, index-aligned with indicatorsNormalState.
    /// </summary>
    private List<TextMesh> indicatorsSelectedState = new List<TextMesh>();
    /// <summary>
    /// The row is offset from this captured position, so the selected marker lands where the row
    /// first stood.
    /// </summary>
    private Vector3 originalPos;
    private Color colorNormal;
    private Color colorSelected;
    /// <summary>
    /// Scale of markers that are not current; the current marker grows to selectedScale.
    /// </summary>
    private Vector3 normalScale = new Vector3(.58f, .58f, .58f);
    private Vector3 selectedScale = Vector3.one;
    /// <summary>
    /// Markers in chapter order; each needs its normal TextMesh as child 0 and its selected
    /// TextMesh as child 1.
    /// </summary>
    [SerializeField]
    private Transform[] indicators;
    #endregion

    #region MonoBehaviour Functionality
    private void Awake()
    {
        originalPos = transform.localPosition;
        // The disabled button color marks unselected markers and the normal button color marks the
        // selected one; Style.Instance must already exist during Awake.
        colorNormal = Style.Instance.style.button3DDisabled;
        colorSelected = Style.Instance.style.button3DNormal;

        for (var i = 0; i < indicators.Length; i++)
        {
            indicatorsNormalState.Add(indicators[i].GetChild(0).GetComponent<TextMesh>());
            indicatorsSelectedState.Add(indicators[i].GetChild(1).GetComponent<TextMesh>());
        }
    }

    #endregion

    #region USER_METHODS

    /// <summary>
    /// There is no range check, so chapterNumber must be below indicators.Length because it indexes
    /// the lists and the array directly.
    /// </summary>
    public void SetChapter(int chapterNumber, bool animated)
    {
        chapter = chapterNumber;

        if (animated)
        {
            if (transition != null)
            {
                // Stopping the old run first keeps two coroutines from writing the same transforms
                // in one frame.
                StopCoroutine(transition);
            }
            transition = TransitionToChapter();
            StartCoroutine(transition);
        }
        else
        {
            FocusChapterIndicator();
        }
    }

    void FocusChapterIndicator()
    {
        var transparent = new Color(1, 1, 1, 0);

        var prevChapters = new List<int>();
        for (int i = 0; i < indicatorsNormalState.Count; i++)
        {
            // A marker whose normal text is not yet colorNormal counts as previously highlighted.
            // For example, moving to chapter 2 while marker 0 still shows selected collects only
            // index 0.
            if (i != chapter && indicatorsNormalState[i].color != colorNormal)
            {
                prevChapters.Add(i);
            }
        }

        for (int i = 0; i < prevChapters.Count; i++)
        {
            indicatorsSelectedState[prevChapters[i]].color = transparent;
            indicatorsSelectedState[prevChapters[i]].transform.localScale = normalScale;

            indicatorsNormalState[prevChapters[i]].color = colorNormal;
            indicatorsNormalState[prevChapters[i]].transform.localScale = normalScale;
        }

        indicatorsSelectedState[chapter].color = colorSelected;
        indicatorsSelectedState[chapter].transform.localScale = selectedScale;

        indicatorsNormalState[chapter].color = transparent;
        indicatorsNormalState[chapter].transform.localScale = selectedScale;

        var targetPos = transform.localPosition;
        // Shifts the row by the marker's own x: a marker at local x 3 with original x 0 puts the
        // row at x -3. Only x changes.
        targetPos.x = originalPos.x - indicators[chapter].transform.localPosition.x;
        transform.localPosition = targetPos;
    }

    /// <summary>
    /// The start position is read once, so a run restarted mid-slide continues from where the
    /// stopped run left the row.
    /// </summary>
    IEnumerator TransitionToChapter()
    {
        var transparent = new Color(1, 1, 1, 0);

        // position
        Vector3 from = transform.localPosition;
        Vector3 to = transform.localPosition;
        to.x = originalPos.x - indicators[chapter].transform.localPosition.x;

        // color
        var prevChapters = new List<int>();
        for (int i = 0; i < indicatorsNormalState.Count; i++)
        {
            if (i != chapter && indicatorsSelectedState[i].color != colorNormal)
            {
                prevChapters.Add(i);
            }
        }

        float progress = 0;
        float easeValue = 0;
        while (progress < 1)
        {
            // Progress can overshoot on the last frame, for example 0.95 plus 0.1 gives 1.05, and
            // the loop then ends.
            progress += scrollSpeed * Time.deltaTime;
            easeValue = easeCurve.Evaluate(progress);

            transform.localPosition = Vector3.Lerp(from, to, easeValue);

            for (int i = 0; i < prevChapters.Count; i++)
            {
                // This blends from the current color each frame rather than from a fixed start, so
                // the remaining gap shrinks by easeValue on every frame.
                indicatorsSelectedState[prevChapters[i]].color = Color.Lerp(indicatorsSelectedState[prevChapters[i]].color, transparent, easeValue);
                indicatorsSelectedState[prevChapters[i]].transform.localScale = Vector3.Lerp(indicatorsNormalState[prevChapters[i]].transform.localScale, normalScale, easeValue);

                indicatorsNormalState[prevChapters[i]].color = Color.Lerp(indicatorsNormalState[prevChapters[i]].color, colorNormal, easeValue);
                indicatorsNormalState[prevChapters[i]].transform.localScale = Vector3.Lerp(indicatorsNormalState[prevChapters[i]].transform.localScale, normalScale, easeValue);
            }

            // The current marker blends between fixed endpoints. At easeValue 0.5 its selected
            // text is half-transparent colorSelected, at a scale midway between the two scales.
            indicatorsSelectedState[chapter].color = Color.Lerp(transparent, colorSelected, easeValue);
            indicatorsSelectedState[chapter].transform.localScale = Vector3.Lerp(normalScale, selectedScale, easeValue);

            indicatorsNormalState[chapter].color = Color.Lerp(indicatorsNormalState[chapter].color, transparent, easeValue);
            indicatorsNormalState[chapter].transform.localScale = Vector3.Lerp(normalScale, selectedScale, easeValue);

            yield return null;
        }
    }
    #endregion
}
