using System;
using UnityEngine;

/// <summary>
/// One chapter of the chapters data.
/// </summary>
[Serializable]
public struct ChapterStruct
{
    public int levelsCount;

    /// <summary>
    /// Where the camera pans once the chapter's last level is won.
    /// </summary>
    public Vector3 finalLevelCameraPos;
}
