using System.IO;
using UnityEngine;

/// <summary>
/// Writes a save container as JSON to a file under Application.persistentDataPath and reads it back.
/// </summary>
public static class SaveGameSystem
{
    public static void SaveGame(SaveGame saveGame, string name)
    {
        File.WriteAllText(GetSavePath(name), JsonUtility.ToJson(saveGame));
    }

    /// <summary>
    /// Returns null when no save of that name exists.
    /// </summary>
    public static T LoadGame<T>(string name) where T : SaveGame
    {
        string path = GetSavePath(name);
        if (!File.Exists(path))
            return null;

        return JsonUtility.FromJson<T>(File.ReadAllText(path));
    }

    private static string GetSavePath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name + ".json");
    }
}
