// Stand-in for UnityEngine.JsonUtility, and the field rules Unity serializes by, which Instantiate
// shares: public or [SerializeField] instance fields, not [NonSerialized], of serializable types.
// Enums are numbers. A UnityEngine.Object reference is written as its name and read back through
// Resources.Load (Unity writes an instance id, which means nothing outside the editor).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                {
                    WriteFields(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            // Unity's FromJson throws an ArgumentException for types derived from
            // UnityEngine.Object, such as MonoBehaviour or ScriptableObject. This stub builds any
            // such type through Activator, using a private parameterless constructor if needed,
            // and fills its fields.
            object obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                ReadFields(document.RootElement, objectToOverwrite);
            }
        }

        private static void WriteFields(Utf8JsonWriter writer, object obj)
        {
            writer.WriteStartObject();
            foreach (FieldInfo field in Serialization.Fields(obj.GetType()))
            {
                writer.WritePropertyName(field.Name);
                WriteValue(writer, field.GetValue(obj), field.FieldType);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = value as Object;
                if (o == null)
                {
                    writer.WriteNullValue();
                }
                else
                {
                    writer.WriteStringValue(o.name);
                }
            }
            else if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? string.Empty);
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type.IsEnum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type == typeof(float))
            {
                writer.WriteNumberValue((float)value);
            }
            else if (type.IsPrimitive)
            {
                // Every non-float primitive, long included, passes through double here. A long
                // beyond 2^53 loses its low digits on the way out and again through
                // Convert.ChangeType on the way back. Unity writes integers exactly.
                writer.WriteNumberValue(Convert.ToDouble(value));
            }
            else if (Serialization.ElementType(type) != null)
            {
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(writer, item, Serialization.ElementType(type));
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                // Unity writes a null nested object as a default instance, as this stub does.
                // Unity stops nesting at a depth of ten levels; this stub sets no depth limit, so
                // a serializable type that holds a field of its own type keeps recursing here.
                WriteFields(writer, value ?? Activator.CreateInstance(type, true));
            }
        }

        private static void ReadFields(JsonElement element, object obj)
        {
            foreach (FieldInfo field in Serialization.Fields(obj.GetType()))
            {
                JsonElement value;
                if (element.TryGetProperty(field.Name, out value))
                {
                    field.SetValue(obj, ReadValue(value, field.FieldType, field.GetValue(obj)));
                }
            }
        }

        private static object ReadValue(JsonElement e, Type type, object existing)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                return e.ValueKind == JsonValueKind.String ? Resources.Load(e.GetString(), type) : null;
            }
            if (type == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : null;
            }
            if (type == typeof(bool))
            {
                return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, e.GetInt64());
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(e.GetDouble(), type);
            }
            Type elementType = Serialization.ElementType(type);
            if (elementType != null)
            {
                return Serialization.Collection(type, e.EnumerateArray().Select(item => ReadValue(item, elementType, null)));
            }
            object target = existing ?? Activator.CreateInstance(type, true);
            ReadFields(e, target);
            return target;
        }
    }

    internal static class Serialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// The serialized fields of a type, base class fields first.
        /// </summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (!fields.TryGetValue(type, out result))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)));
                }
                result = list.ToArray();
                fields[type] = result;
            }
            return result;
        }

        /// <summary>
        /// The element type of a serializable array or List, else null.
        /// </summary>
        internal static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        }

        /// <summary>
        /// An array or List of the given type holding the items.
        /// </summary>
        internal static object Collection(Type type, IEnumerable<object> items)
        {
            var list = items.ToList();
            if (!type.IsArray)
            {
                IList result = (IList)Activator.CreateInstance(type);
                list.ForEach(item => result.Add(item));
                return result;
            }
            Array array = Array.CreateInstance(type.GetElementType(), list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                array.SetValue(list[i], i);
            }
            return array;
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                return ElementType(element) == null && IsSerializable(element);
            }
            return (type.Attributes & TypeAttributes.Serializable) != 0 && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type)
                   && (type.Namespace == null || !type.Namespace.StartsWith("System"));
        }

        /// <summary>
        /// Copies the serialized fields for Instantiate: plain values and nested serializable data
        /// by value, object references pointed at their clones when they lie inside the copy.
        /// </summary>
        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in Fields(source.GetType()))
            {
                field.SetValue(target, Copy(field.GetValue(source), field.FieldType, map));
            }
        }

        private static object Copy(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value == null || type.IsPrimitive || type.IsEnum || type == typeof(string))
            {
                return value;
            }
            Object reference = value as Object;
            if (reference != null)
            {
                Object clone;
                return map.TryGetValue(reference, out clone) ? clone : value;
            }
            if (value is Object)
            {
                return null;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                return Collection(type, ((IEnumerable)value).Cast<object>().Select(item => Copy(item, element, map)));
            }
            object copy = type.IsValueType ? value : Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
