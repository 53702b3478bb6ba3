/*
 * JsonUtility cannot take a bare list at top level, so lists are wrapped in an object whose Items
 * field holds them, giving JSON like {"Items":[...]}; FromJson expects that shape back.
 */
using System.Collections.Generic;
using UnityEngine;

public class JsonHelper {
    public static List<T> FromJson <T> (string json)
    {
        Wrapper <T> wrapper = JsonUtility.FromJson <Wrapper<T>> (json);
        return wrapper.Items;
    }

    public static string ToJson <T> (List<T> list)
    {
        Wrapper<T> wrapper = new Wrapper<T> ();
        wrapper.Items = list;
        return JsonUtility.ToJson (wrapper);
    }

    public static string ToJson <T> (List<T> list, bool prettyPrint)
    {
        Wrapper <T> wrapper = new Wrapper<T> ();
        wrapper.Items = list;
        return JsonUtility.ToJson (wrapper, prettyPrint);
    }

    [System.Serializable]
    private class Wrapper <T>
    {
        public List<T> Items;
    }
}
