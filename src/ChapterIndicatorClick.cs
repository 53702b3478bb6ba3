/*
 * Handles clicks on a chapter indicator by passing its chapterNumber, with true, to
 * chapterSelector, which must be set from code.
 */
using UnityEngine;

public class ChapterIndicatorClick : MonoBehaviour
{
    [HideInInspector]
    public ChapterSelector chapterSelector;
    public int chapterNumber;

    void Awake()
    {
    }

    public void OnMouseUpAsButton()
    {
        chapterSelector.SetChapter(chapterNumber, true);
    }
}
