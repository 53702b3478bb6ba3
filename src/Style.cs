using System;
using UnityEngine;
using VoxelBusters.DesignPatterns;

/// <summary>
/// The shared look of the game. The values ship in Resources/Style.json and are loaded into this
/// component when its scene is built.
/// </summary>
public class Style : SingletonPattern<Style>
{
    public StyleData style = new StyleData();
    public Color transparent = new Color(1f, 1f, 1f, 0f);
}

[Serializable]
public class StyleData
{
    // Buttons
    public Color button3DNormal;
    public Color button3DDisabled;
    /// <summary>
    /// Read in seconds: the time of the last key is one pulse of an open level button.
    /// </summary>
    public AnimationCurve buttonPulseCurve;
    /// <summary>
    /// Locked and open line between level buttons.
    /// </summary>
    public Sprite[] levelLines;
    /// <summary>
    /// One, two and three stars of a level button.
    /// </summary>
    public Sprite[] starsSprites;
    public Sprite[] levelsNormalSprites;
    public Sprite[] levelsPassedSprites;
    public Sprite[] levelsLockedSprites;

    // Show and hide of AnimatableObjects, from 0 to 1
    public AnimationCurve showCurve;
    public AnimationCurve hideCurve;

    // Indicators
    public AnimationCurve indicatorPulseCurve;
    public float indicatorPulseDuration = 0.4f;

    // Pieces, all curves over a turn from 0 to 1
    public float rotationDuration = 0.3f;
    public AnimationCurve rotationCurve;
    public AnimationCurve liftCurve;
    public float liftHeight = 0.3f;
    public AnimationCurve AOAlphaCurve;
    public AnimationCurve tutorialPulseCurve;

    // Camera and dialogs
    public float cameraAnimDuration = 1f;
    public float dialogDelay = 0.5f;

    // Chapters
    public Material chaptersMatTop;
    public Material chaptersMatBottom;
    public Material chaptersMatTopLocked;
    public Material chaptersMatBottomLocked;
    public Material[] seasonsMaterialsToChange;
}
