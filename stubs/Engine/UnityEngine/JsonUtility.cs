// Stand-in for UnityEngine.JsonUtility: Unity's serialization rules over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10; // Unity stops nesting serializable classes here

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                // Any type is instantiated here, UnityEngine.Object types included, with no check.
                // Unity's FromJson throws an ArgumentException for MonoBehaviour and
                // ScriptableObject types.
                object obj = Create(type);
                ReadObject(doc.RootElement, obj, 0);
                return obj;
            }
        }

        // Public and [SerializeField] instance fields, base class first, of the types Unity serializes.
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fields = new ConcurrentDictionary<Type, FieldInfo[]>();
        static FieldInfo[] Fields(Type t) { return fields.GetOrAdd(t, x => DeclaredFields(x).ToArray()); }
        static IEnumerable<FieldInfo> DeclaredFields(Type t)
        {
            if (t == null || t == typeof(object) || t == typeof(ValueType)) return Enumerable.Empty<FieldInfo>();
            return DeclaredFields(t.BaseType).Concat(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType)));
        }

        static Type Element(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static bool Plain(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string); }

        static bool Custom(Type t)
        {
            // Fields typed as UnityEngine.Object fail this test, so they are left out of the JSON
            // entirely. Unity writes such a field as an object holding its instanceID.
            return !Plain(t) && !typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && Element(t) == null && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool Serializable(Type t)
        {
            Type e = Element(t);
            return e != null ? Element(e) == null && (Plain(e) || Custom(e)) : Plain(t) || Custom(t);
        }

        static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (depth >= MaxDepth && Custom(Element(f.FieldType) ?? f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj), depth);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            Type e = Element(t);
            if (e != null)
            {
                w.WriteStartArray();
                if (v != null) foreach (object item in (IEnumerable)v) WriteValue(w, e, item, depth + 1);
                w.WriteEndArray();
            }
            else if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else WriteObject(w, v ?? Create(t), depth + 1); // a null serializable class is written as a fresh one, as Unity does
        }

        static void ReadObject(JsonElement json, object obj, int depth)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (json.TryGetProperty(f.Name, out JsonElement value)) f.SetValue(obj, ReadValue(value, f.FieldType, f.GetValue(obj), depth));
                else if (f.GetValue(obj) == null && !Plain(f.FieldType) && depth < MaxDepth) f.SetValue(obj, Empty(f.FieldType));
            }
        }

        // What Unity leaves in a field the JSON does not mention and that holds nothing: an empty array or list, a fresh class.
        static object Empty(Type t)
        {
            Type e = Element(t);
            if (e == null) return Create(t);
            return t.IsArray ? Array.CreateInstance(e, 0) : Activator.CreateInstance(t);
        }

        static object ReadValue(JsonElement v, Type t, object current, int depth)
        {
            Type e = Element(t);
            if (e != null)
            {
                var items = new List<object>();
                if (v.ValueKind == JsonValueKind.Array) foreach (JsonElement item in v.EnumerateArray()) items.Add(ReadValue(item, e, null, depth + 1));
                if (t.IsArray) { Array a = Array.CreateInstance(e, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? current : v.GetRawText();
            if (Plain(t))
            {
                if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) return Number(t, v.GetBoolean() ? 1 : 0);
                if (v.ValueKind != JsonValueKind.Number) return current ?? Activator.CreateInstance(t);
                if (t == typeof(float) || t == typeof(double) || !v.TryGetInt64(out long l)) return Number(t, v.GetDouble());
                return Number(t, l);
            }
            object obj = current ?? Create(t);
            if (v.ValueKind == JsonValueKind.Object && depth < MaxDepth) ReadObject(v, obj, depth + 1);
            return obj;
        }

        static object Number(Type t, object n)
        {
            if (t == typeof(bool)) return Convert.ToDouble(n) != 0;
            if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(n));
            if (n is double d && t != typeof(float) && t != typeof(double)) n = Math.Truncate(d);
            return Convert.ChangeType(n, t);
        }
    }
}
