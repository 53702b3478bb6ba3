using UnityEngine;
using System.Collections.Generic;
using VoxelBusters.DesignPatterns;
using System;

[Serializable]
public class LevelsData
{
    public List<LevelStateEnum> LevelsState;
    /// <summary>
    /// The name defaults to an empty string rather than null.
    /// </summary>
    public string name = string.Empty;
}

#region Container
[Serializable]
public abstract class SaveGame
{
}

[Serializable]
public class Saves : SaveGame
{
    public List<LevelsData> ChaptersData;
}
#endregion

/// <summary>
/// Keeps the player's progress across launches: the levels of every opened chapter in the save
/// file, the current chapter, the first start flag and the unlock type in PlayerPrefs.
/// </summary>
public class SaveManager : SingletonPattern<SaveManager>
{
    private const string CURRENT_CHAPTER = "CurrentChapter";
    private const string FIRST_START = "FirstStart";
    private const string UNLOCK_TYPE = "UnlockType";

    private List<LevelsData> chaptersData;
    private bool isLoaded;

    /// <summary>
    /// Read from the save file on first use. Null until the first level is won; then one entry per
    /// opened chapter, each holding its opened levels.
    /// </summary>
    public List<LevelsData> ChaptersData
    {
        get
        {
            if (!isLoaded)
            {
                Saves saves = SaveGameSystem.LoadGame<Saves>(Tags.SAVE_NAME);
                if (saves != null)
                    chaptersData = saves.ChaptersData;
                isLoaded = true;
            }
            return chaptersData;
        }
        set
        {
            chaptersData = value;
            isLoaded = true;
        }
    }

    public int CurrentChapterNum
    {
        get { return PlayerPrefs.GetInt(CURRENT_CHAPTER, 0); }
        set { PlayerPrefs.SetInt(CURRENT_CHAPTER, value); }
    }

    /// <summary>
    /// True until the first launch has loaded its level.
    /// </summary>
    public bool FirstStart
    {
        get { return PlayerPrefs.GetInt(FIRST_START, 1) == 1; }
        set { PlayerPrefs.SetInt(FIRST_START, value ? 1 : 0); }
    }

    public UnlockType unlockType
    {
        get { return (UnlockType)PlayerPrefs.GetInt(UNLOCK_TYPE, (int)UnlockType.None); }
        set { PlayerPrefs.SetInt(UNLOCK_TYPE, (int)value); }
    }

    /// <summary>
    /// Keeps the better of the saved and the new state of the current level, opens the next level,
    /// or the next chapter's first after the chapter's last level, and writes the save file.
    /// </summary>
    public void SaveCurrentLevel(LevelStateEnum state)
    {
        int chapter = CurrentChapterNum;
        int level = LevelLoader.Instance.LevelNumber;

        if (ChaptersData == null)
            ChaptersData = new List<LevelsData>();

        OpenLevel(chapter, level);
        List<LevelStateEnum> levels = ChaptersData[chapter].LevelsState;
        if (state > levels[level])
            levels[level] = state;

        if (!LevelLoader.Instance.IsLastLevelAtChapter)
            OpenLevel(chapter, level + 1);
        else if (chapter < LevelLoader.Instance.ChaptersCount - 1)
            OpenLevel(chapter + 1, 0);

        SaveGameSystem.SaveGame(new Saves() { ChaptersData = ChaptersData }, Tags.SAVE_NAME);
    }

    /// <summary>
    /// Adds the chapters and levels missing up to this one as Open; saved states stay as they are.
    /// </summary>
    private void OpenLevel(int chapter, int level)
    {
        while (ChaptersData.Count <= chapter)
            ChaptersData.Add(new LevelsData() { LevelsState = new List<LevelStateEnum>() });

        List<LevelStateEnum> levels = ChaptersData[chapter].LevelsState;
        while (levels.Count <= level)
            levels.Add(LevelStateEnum.Open);
    }
}
