/*
 * Holds the child Chapter components and decides which are locked. Chapters from
 * lockedChaptersFrom onward are locked while SaveManager's unlockType is None, and the
 * unlock-buttons object sits at that boundary. State is recomputed on Start, and whenever
 * PlayGamesScript reports locally saved data, after each chapter refreshes its levels.
 * UnlockAllChapters stores the new unlock type and runs a coroutine that clears the locked shader
 * masks, opens every chapter and fades the lighting back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class Chapters : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// Collected in hierarchy order during Awake; the array index is the chapter number used by
    /// ChapterSelector.
    /// </summary>
    public Chapter[] chapters { get; private set; }
    public ChapterSelector chapterSelector;

    [SerializeField]
    private GameObject unlockButtons;
    
    /// <summary>
    /// Index of the first locked chapter; chapters below it are set Open.
    /// </summary>
    public int lockedChaptersFrom = 3;

    #endregion
    
    #region MonoBehaviour Functionality
    
    private void Awake()
    {
        chapters = GetComponentsInChildren<Chapter>();
        chapterSelector = GetComponent<ChapterSelector>();
    }

    private void OnEnable() {
        // Subscribed only while enabled; PlayGamesScript.Instance must exist by OnEnable.
        PlayGamesScript.Instance.DataSavedLocalEvent += OnDataSavedLocal;
    }

    private void OnDataSavedLocal()
    {
        UpdateChapters();
    }

    private void OnDisable() {
        PlayGamesScript.Instance.DataSavedLocalEvent -= OnDataSavedLocal;
    }

    private void Start()
    {

        // On this store, chapters unlock through ads, and the boundary moves to the chapter count
        // so no index is locked.
        if (ReleaseManager.instance.store == AppStore.MiMarket)
        {
            SaveManager.Instance.unlockType = UnlockType.Advertises;
            lockedChaptersFrom = LevelLoader.Instance.TotalChaptersCount;
        }
        UpdateChaptersState();
    }

    #endregion
    
    #region USER_METHODS
    
    public void UpdateChapters()
    {
        for (var i = 0; i < chapters.Length; i++)
        {
            chapters[i].UpdateLevels();
        }
        UpdateChaptersState();
    }

    public void UpdateUnlockButtonsPosition()
    {
        if (SaveManager.Instance != null && SaveManager.Instance.unlockType == UnlockType.None)
        {
            // Places the buttons at the boundary in row units, for example 3 * 25 = 75.
            unlockButtons.transform.localPosition = new Vector3(lockedChaptersFrom * chapterSelector.distanceBetweenChapters, 0f, 0f);
            unlockButtons.SetActive(true);
        }
    }
    
    public void UpdateChaptersState()
    {
        UpdateUnlockButtonsPosition();
        
        for (var i = 0; i < chapters.Length; i++)
        {
            // With lockedChaptersFrom 3 and five chapters, indices 3 and 4 lock while unlockType
            // is None.
            if (i >= lockedChaptersFrom && SaveManager.Instance.unlockType == UnlockType.None)
            {
                chapters[i].SetState(ChapterState.Locked, false);
            }
            else
            {
                chapters[i].SetState(ChapterState.Open, false);
            }
        }
    }

    public void UnlockAllChapters(UnlockType unlockType)
    {
        StartCoroutine(UnlockTransaction(unlockType));
    }
    
    IEnumerator UnlockTransaction(UnlockType unlockType)
    {
        // Set before the animation starts, so any state refresh during it already sees the
        // chapters as unlocked.
        SaveManager.Instance.unlockType = unlockType;
        var progress = 0f;
        var transpYTopStock = 16f;
        var transpYTop = transpYTopStock;
        while (progress < 2)
        {
            progress += Time.deltaTime;
            // Over two seconds the mask's y falls linearly from 16 to 0; at one second it is 8.
            transpYTop = Mathf.Lerp(transpYTopStock, 0, progress / 2f);
            Style.Instance.style.chaptersMatTopLocked.SetVector("_TransparencyY", new Vector4(-5.5f, transpYTop, 0, 0));
            Style.Instance.style.chaptersMatBottomLocked.SetVector("_TransparencyY", new Vector4(-5.5f, transpYTop, 0, 0));
            yield return null;
        }

        // Expects a Light in the scene. Its shadows drop to 0 here and fade back up to 0.25 in the
        // last loop.
        var light = FindObjectOfType(typeof(Light)) as Light;
        light.shadowStrength = 0;

        var color = Style.Instance.style.chaptersMatTop.GetColor("_ColorBottom");
        var startAlpha = color.a;
        // The bottom color of the top material is hidden while the chapters open, then its alpha
        // returns to the starting value over one second.
        color.a = 0;
        Style.Instance.style.chaptersMatTop.SetColor("_ColorBottom", color);

        for (var i = 0; i < chapters.Length; i++)
        {
            // Only the chapter currently shown gets true as the second argument.
            chapters[i].SetState(ChapterState.Open, (chapterSelector.GetActiveChapter() == i));
        }

        progress = 0f;
        while (progress < 1)
        {
            progress += Time.deltaTime;
            light.shadowStrength = Mathf.Lerp(0f, .25f, progress);
            color.a = Mathf.Lerp(0, startAlpha, progress);
            Style.Instance.style.chaptersMatTop.SetColor("_ColorBottom", color);
            yield return null;
        }

    }

    public void StickUnlockButtons()
    {
        // Attaching only when the buttons have no parent lets repeated per-frame calls change
        // nothing.
        if(unlockButtons && unlockButtons.transform.parent == null)
        {
            unlockButtons.transform.parent = chapterSelector.scrollable;
            unlockButtons.transform.localPosition = new Vector3(lockedChaptersFrom * chapterSelector.distanceBetweenChapters, 0f, 0f);
        }
    }
    public void ReleaseUnlockButtons()
    {
        if (unlockButtons && unlockButtons.transform.parent != null)
        {
            unlockButtons.transform.parent = null;
            // After detaching, the buttons take this object's world x, so they stay in place while
            // the row keeps moving.
            unlockButtons.transform.position = new Vector3(transform.position.x, unlockButtons.transform.localPosition.y, unlockButtons.transform.position.z);
        }
    }

    #endregion
}
