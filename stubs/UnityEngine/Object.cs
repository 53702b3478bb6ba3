// Stand-in for UnityEngine.Object and ScriptableObject: names, Unity's null rules for destroyed
// objects, Instantiate (hierarchy clone with serialized fields), Destroy, DontDestroyOnLoad, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;

        internal bool m_Destroyed;
        private readonly int m_InstanceID = ++nextInstanceId;
        private string m_Name = string.Empty;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public int GetInstanceID() { return m_InstanceID; }

        /// <summary>
        /// A destroyed object compares equal to null and converts to false, as in Unity.
        /// </summary>
        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return this == other as Object; }
        public override int GetHashCode() { return m_InstanceID; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true, position, rotation);
        }

        private static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // MemberwiseClone copies every field, the readonly instance id included. The copy
                // therefore shares GetInstanceID and hash code with the original, and shares any
                // list or class-typed field with it. Unity gives the copy a new id and copies only
                // its serialized fields into a fresh instance.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject clone;
            World.suspend++;
            try
            {
                clone = source.CloneTree(map);
                foreach (var pair in map)
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        Serialization.CopyFields(pair.Key, pair.Value, map);
                    }
                }
                clone.name = source.name + "(Clone)";
                Transform t = clone.transform;
                t.localPosition = source.transform.localPosition;
                t.localRotation = source.transform.localRotation;
                t.localScale = source.transform.localScale;
                if (parent != null)
                {
                    t.SetParent(parent, false);
                }
                else
                {
                    clone.sceneHandle = World.NewObjectScene();
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
                if (placed)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
            }
            finally
            {
                World.suspend--;
            }

            World.Created(clone);
            return original is GameObject ? clone : map[original];
        }

        public static void Destroy(Object obj) { World.Destroy(obj); }
        public static void DestroyImmediate(Object obj) { World.DestroyNow(obj); }

        /// <summary>
        /// Moves the root of the object's hierarchy out of its scene, so unloading that scene leaves it.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // Unity applies DontDestroyOnLoad only to root objects and warns otherwise. This
                // stub moves the root of whatever hierarchy the object sits in.
                go.transform.root.gameObject.SetScene(World.DontDestroyHandle);
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in World.Live())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    return go;
                }
                Component c = go.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            // This stub calls no Awake or OnEnable on the new instance and leaves its name empty,
            // unlike Unity's CreateInstance.
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }
}
