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
