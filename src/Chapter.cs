/*
 * Sets up one chapter on the map: Awake collects its level buttons and land meshes, and Start
 * gives each button its state from save data. UpdateLevels also sets each connecting line's sprite
 * and colour by whether the matching button is open. SetState switches between the locked and open
 * looks by swapping the land materials and hiding or showing the button container, with an
 * optional show animation.
 */
using System.Collections.Generic;
using VoxelBusters.DesignPatterns;
using UnityEngine;
using Utilits;

public class Chapter : MonoBehaviour
{
    public int chapterNumber;
    public ChapterState chapterState = ChapterState.Open;
    private MenuLevelButton[] levelButtons;
    private GameObject levelButtonsContainer;
    public SpriteRenderer[] lineRenderers;
    private MeshRenderer[] landMeshes;

    private void Awake()
    {
        levelButtons = GetComponentsInChildren<MenuLevelButton>();
        // The container is the parent of the first button, so at least one MenuLevelButton child
        // is required.
        levelButtonsContainer = levelButtons[0].transform.parent.gameObject;
        // Every MeshRenderer found here has its material swapped by ChangeMaterial.
        landMeshes = GetComponentsInChildren<MeshRenderer>();
    }

    private void Start()
    {
        UpdateLevels();
    }

    public void OnSelected(int prevChapter)
    {
    }

    public void OnDeselected(int newChapter)
    {
    }

    public void UpdateLevels()
    {
        var data = SaveManager.Instance;
        List<LevelsData> levelsData = data.ChaptersData;
        var currentLevels = new LevelsData();
        // Save data is indexed by chapter number; when it is missing or too short, the chapter is
        // treated as having no progress.
        if (levelsData != null && levelsData.Count > chapterNumber)
        {
            currentLevels = levelsData[chapterNumber];
        }
        else
        {
            currentLevels = null;
        }

        for (int i = 0; i < levelButtons.Length; i++)
        {
            levelButtons[i].chapterNumber = chapterNumber;
            if (currentLevels != null)
            {
                // Buttons beyond the saved list are locked; for example, 3 saved states and 5
                // buttons leave buttons 3 and 4 locked.
                if (i < currentLevels.LevelsState.Count)
                {
                    levelButtons[i].SetSavedState(currentLevels.LevelsState[i]);
                }
                else
                {
                    levelButtons[i].SetSavedState(LevelStateEnum.Locked);
                }
            }
            else
            {
                // With no saved data, only the first level of chapter 0 starts open.
                if (chapterNumber == 0 && i == 0)
                {
                    levelButtons[i].SetSavedState(LevelStateEnum.Open);
                }
                else
                {
                    levelButtons[i].SetSavedState(LevelStateEnum.Locked);
                }
            }

            if (i < lineRenderers.Length)
            {
                // A state whose numeric value is zero or more counts as open; line i then gets
                // levelLines[1] and the normal colour, otherwise levelLines[0] and the disabled
                // colour.
                bool isOpen = (int) levelButtons[i].buttonState >= 0;
                lineRenderers[i].sprite = isOpen
                    ? Style.Instance.style.levelLines[1]
                    : Style.Instance.style.levelLines[0];
                lineRenderers[i].color = isOpen
                    ? Style.Instance.style.button3DNormal
                    : Style.Instance.style.button3DDisabled;
            }
        }
    }

    /// <summary>
    /// Linear search by levelNumber; returns the first match, or null when none matches.
    /// </summary>
    public MenuLevelButton GetLevelButton(int number)
    {
        foreach (MenuLevelButton button in levelButtons)
        {
            if (button.levelNumber == number)
            {
                return button;
            }
        }
        return null;
    }

    public void SetState(ChapterState state, bool animated)
    {
        chapterState = state;
        // Only Locked and Open change the visuals; any other state is only recorded.
        switch (state)
        {
            case ChapterState.Locked:
                // Locking is never animated and hides all level buttons.
                ChangeMaterial(false, false);
                levelButtonsContainer.SetActive(false);
                break;

            case ChapterState.Open:
                ChangeMaterial(true, animated);
                if (!animated)
                {
                    levelButtonsContainer.SetActive(true);
                }
                else
                {
                    // The container must be active before StartShow animates it.
                    levelButtonsContainer.SetActive(true);
                    AnimUtils.Instance.StartShow(levelButtonsContainer.transform);
                }
                break;
        }
    }

    private void ChangeMaterial(bool open, bool animated)
    {
        if (landMeshes != null)
        {
            foreach (MeshRenderer mesh in landMeshes)
            {
                if (open)
                {
                    // The material depends on whether the mesh's object name contains "top"
                    // (case-sensitive); every other mesh gets the bottom material.
                    mesh.material = mesh.name.Contains("top") ? Style.Instance.style.chaptersMatTop : Style.Instance.style.chaptersMatBottom;
                }
                else
                {
                    mesh.material = mesh.name.Contains("top") ? Style.Instance.style.chaptersMatTopLocked : Style.Instance.style.chaptersMatBottomLocked;
                }
            }
        }
    }
}
