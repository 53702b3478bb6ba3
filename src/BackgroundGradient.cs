/*
 * Drives a three-colour gradient material from a palette per chapter, and copies the top colour
 * into the top fog colour of two shared chapter materials. Start subscribes to the chapter
 * selector and, when animate is set, applies the active chapter's palette at once. Each later
 * selection starts a blend of about one second from the material's current colours to the new
 * palette, replacing any blend still running. The subscription is removed on disable and restored
 * on re-enable.
 */
using System.Collections;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class BackgroundGradient : MonoBehaviour
{
    public bool animate;
    public ChapterSelector chapterSelector;
    /// <summary>
    /// One palette per chapter, indexed by chapter number.
    /// </summary>
    public GradientPalette[] colors;
    private Material material;
    private MeshRenderer meshRenderer;
    private IEnumerator animation;
    private AnimationCurve curve;

    [System.Serializable]
    public struct GradientPalette
    {
        public Color colorTop;
        public Color colorMid;
        public Color colorBot;
    }

    private void Start()
    {
        chapterSelector.ChapterSelectEvent += OnChapterSelected;
        meshRenderer = GetComponent<MeshRenderer>();
        // Reading renderer.material gives this renderer its own material instance, so these colour
        // changes do not touch other users of the asset; the style materials below are changed
        // directly.
        material = meshRenderer.material;
        curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        if (animate)
        {
            material.SetColor("_ColorTop", colors[chapterSelector.GetActiveChapter()].colorTop);
            material.SetColor("_ColorMid", colors[chapterSelector.GetActiveChapter()].colorMid);
            material.SetColor("_ColorBot", colors[chapterSelector.GetActiveChapter()].colorBot);
            Style.Instance.style.chaptersMatTopLocked.SetColor("_FogColorTop", colors[chapterSelector.GetActiveChapter()].colorTop);
            Style.Instance.style.chaptersMatTop.SetColor("_FogColorTop", colors[chapterSelector.GetActiveChapter()].colorTop);
        }
    }

    /// <summary>
    /// Subscribes again when re-enabled; the first subscription is left to Start, which has the
    /// material ready.
    /// </summary>
    private void OnEnable()
    {
        if (material != null)
            chapterSelector.ChapterSelectEvent += OnChapterSelected;
    }

    private void OnDisable()
    {
        chapterSelector.ChapterSelectEvent -= OnChapterSelected;
    }

    private void OnChapterSelected(int chapterIndex)
    {
        // Chapter indices at or beyond the palette count are ignored, and the background keeps its
        // current colours.
        if (animate && chapterIndex < colors.Length)
        {
            if (animation != null)
            {
                StopCoroutine(animation);
            }
            // The enumerator is stored so the next selection can stop this exact blend.
            animation = AnimateBackground(chapterIndex);
            StartCoroutine(animation);
        }
    }

    private IEnumerator AnimateBackground(int chapterIndex)
    {
        GradientPalette currentColors;
        // Starting from the material's current colours lets an interrupted blend continue from
        // where it stopped instead of jumping.
        currentColors.colorTop = material.GetColor("_ColorTop");
        currentColors.colorMid = material.GetColor("_ColorMid");
        currentColors.colorBot = material.GetColor("_ColorBot");
        float progress = 0;
        float animValue = 0;
        while (progress < 1)
        {
            // Progress counts seconds, so with the ease-in-out curve from 0 to 1 the blend lasts
            // about one second.
            progress += Time.deltaTime;
            animValue = curve.Evaluate(progress);
            material.SetColor("_ColorTop", Color.Lerp(currentColors.colorTop, colors[chapterIndex].colorTop, animValue));
            material.SetColor("_ColorMid", Color.Lerp(currentColors.colorMid, colors[chapterIndex].colorMid, animValue));
            material.SetColor("_ColorBot", Color.Lerp(currentColors.colorBot, colors[chapterIndex].colorBot, animValue));
            // Both fog colours follow the same interpolated top colour as the gradient.
            Style.Instance.style.chaptersMatTop.SetColor("_FogColorTop", Color.Lerp(currentColors.colorTop, colors[chapterIndex].colorTop, animValue));
            Style.Instance.style.chaptersMatTopLocked.SetColor("_FogColorTop", Color.Lerp(currentColors.colorTop, colors[chapterIndex].colorTop, animValue));
            yield return null;
        }
    }
}
