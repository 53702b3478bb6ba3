/*
 * A 3D button that steps the chapter selector forward or back. UpdateButtonState greys out and
 * blocks Prev on chapter 0 and Next on the last chapter, with the chapter count taken from
 * LevelLoader. The mouse handlers pass events to Button3D only while the button is clickable.
 */
using UI;

using UnityEngine;

public class ChangeChapterButton : Button3D
{
    public enum ChangeChapterButtonType
    {
        Next = 1,
        Prev = -1
    }

    public ChapterSelector chapterSelector;

    public ChangeChapterButtonType buttonType = ChangeChapterButtonType.Next;

    private void Awake()
    {
        // Button3D's setup runs before the renderers are assigned: the normal sprite is on this
        // object, and the pressed sprite is on its first child.
        base.Awake();
        normalRenderer = GetComponent<SpriteRenderer>();
        pressedRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
    }

    public void UpdateButtonState()
    {
        if (buttonType == ChangeChapterButtonType.Prev)
        {
            if (chapterSelector.GetActiveChapter() == 0)
            {
                Disable();
            }
            else
            {
                Enable();
            }
        }
        else
        {
            // Example: with 3 chapters, Next is disabled when the active chapter is 2.
            if (chapterSelector.GetActiveChapter() == LevelLoader.Instance.TotalChaptersCount - 1)
            {
                Disable();
            }
            else
            {
                Enable();
            }
        }
    }

    public void OnMouseDown()
    {
        if (clickable)
            base.OnMouseDown();
    }

    public void OnMouseUp()
    {
        if (clickable)
            base.OnMouseUp();
    }

    public void OnMouseUpAsButton()
    {
        if (clickable)
        {
            switch (buttonType)
            {
                case ChangeChapterButtonType.Next:
                    chapterSelector.NextChapter();
                    break;

                case ChangeChapterButtonType.Prev:
                    chapterSelector.PrevChapter();
                    break;

            }
        }
    }

    /// <summary>
    /// The pressed sprite is made transparent and clickable is cleared, so all three mouse handlers
    /// do nothing until Enable runs.
    /// </summary>
    private void Disable()
    {
        TerminateAnimation();
        normalRenderer.color = Style.Instance.style.button3DDisabled;
        pressedRenderer.color = Style.Instance.transparent;
        clickable = false;
    }

    private void Enable()
    {
        TerminateAnimation();
        normalRenderer.color = Style.Instance.style.button3DNormal;
        pressedRenderer.color = Style.Instance.transparent;
        clickable = true;
    }
}
