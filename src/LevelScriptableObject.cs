using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level: its game mode with the limits, and the cells of its board.
/// </summary>
public class LevelScriptableObject : ScriptableObject
{
    public LevelFeatures LevelFeatures;
    public List<LevelCell> Cells;
}

[Serializable]
public class LevelFeatures
{
    public GameModesEnum GameMode;
    public int StepsNum;
    public int WaterNum;
}

/// <summary>
/// A cell at column x and row y of the board; rotation turns it about the vertical axis in degrees.
/// </summary>
[Serializable]
public class LevelCell
{
    public int x;
    public int y;
    public ShapeTypeEnum ShapeType;
    public LinkTypeEnum LinkType;
    public float rotation;
}
