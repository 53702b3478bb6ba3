/*
 * Asset that stores a serialized list of ChapterStruct entries.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChaptersScriptableObject : ScriptableObject
{
    public List<ChapterStruct> Chapters;
}
