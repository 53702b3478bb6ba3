using System;
using System.Reflection;

namespace Player
{
    /// <summary>
    /// Helpers for building scenes and prefabs in code the way a scene file would.
    /// </summary>
    public static class SceneTools
    {
        /// <summary>
        /// Sets a field by name, private ones and those of base classes too, as a scene file sets
        /// [SerializeField] fields.
        /// </summary>
        public static void Set(object target, string field, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, flags);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }

            throw new ArgumentException("No field " + field + " on " + target.GetType().Name);
        }
    }
}
