// Stand-in for UnityEngine.JsonUtility: public (and [SerializeField]) fields of numbers, booleans
// and strings; FromJson makes the object without running its constructor, as Unity does.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static FieldInfo[] Fields(Type type)
        {
            return Array.FindAll(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
                f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized);
        }

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream))
            {
                writer.WriteStartObject();
                foreach (FieldInfo f in Fields(obj.GetType()))
                {
                    object value = f.GetValue(obj);
                    if (value is string s) writer.WriteString(f.Name, s);
                    else if (value is bool b) writer.WriteBoolean(f.Name, b);
                    else if (value != null) writer.WriteNumber(f.Name, Convert.ToDouble(value, CultureInfo.InvariantCulture));
                }
                writer.WriteEndObject();
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        /// <summary>Throws ArgumentException for text that is not a JSON object.</summary>
        public static T FromJson<T>(string json)
        {
            JsonDocument document;
            try { document = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            object result = RuntimeHelpers.GetUninitializedObject(typeof(T));
            using (document)
                foreach (FieldInfo f in Fields(typeof(T)))
                {
                    if (!document.RootElement.TryGetProperty(f.Name, out JsonElement element)) continue;
                    if (f.FieldType == typeof(string)) f.SetValue(result, element.GetString());
                    else if (f.FieldType == typeof(bool)) f.SetValue(result, element.GetBoolean());
                    else f.SetValue(result, Convert.ChangeType(element.GetDouble(), f.FieldType, CultureInfo.InvariantCulture));
                }
            return (T)result;
        }
    }
}
