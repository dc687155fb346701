using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;
using UnityEngine;

namespace LordeRix
{
    /// <summary>
    /// Reads JSON data files into objects through LitJson's parser: public fields and settable
    /// properties, arrays, lists, sets, dictionaries, and enums as numbers or names. Unknown
    /// members are ignored.
    /// </summary>
    public static class JsonUtils
    {
        static JsonUtils()
        {
            // A set is written as the array of its items, which Parse reads back into a set.
            JsonMapper.RegisterExporter<HashSet<string>>((HashSet<string> in_value, JsonWriter in_writer) =>
            {
                in_writer.WriteArrayStart();
                foreach (string item in in_value)
                {
                    in_writer.Write(item);
                }
                in_writer.WriteArrayEnd();
            });
            // Unity's vectors expose themselves through properties (normalized, zero, ...), which
            // LitJson would follow without end, so they are written as their components only.
            // Reading needs no help: the components are public fields.
            JsonMapper.RegisterExporter<Vector2>((Vector2 in_value, JsonWriter in_writer) =>
            {
                in_writer.WriteObjectStart();
                WriteComponent(in_writer, "x", in_value.x);
                WriteComponent(in_writer, "y", in_value.y);
                in_writer.WriteObjectEnd();
            });
            JsonMapper.RegisterExporter<Vector3>((Vector3 in_value, JsonWriter in_writer) =>
            {
                in_writer.WriteObjectStart();
                WriteComponent(in_writer, "x", in_value.x);
                WriteComponent(in_writer, "y", in_value.y);
                WriteComponent(in_writer, "z", in_value.z);
                in_writer.WriteObjectEnd();
            });
            JsonMapper.RegisterExporter<Quaternion>((Quaternion in_value, JsonWriter in_writer) =>
            {
                in_writer.WriteObjectStart();
                WriteComponent(in_writer, "x", in_value.x);
                WriteComponent(in_writer, "y", in_value.y);
                WriteComponent(in_writer, "z", in_value.z);
                WriteComponent(in_writer, "w", in_value.w);
                in_writer.WriteObjectEnd();
            });
        }

        /// <summary>
        /// Parses a JSON text asset loaded by resource path (no extension), for example
        /// "Metadata/AccessoryBank". Returns default(T) when the asset is missing or empty.
        /// </summary>
        public static T ParseJsonFileFromAsset<T>(string in_resourcePath)
        {
            TextAsset textAsset = AssetBundleService.LoadResource<TextAsset>(in_resourcePath, k_jsonFileExtension);
            if (textAsset == null || string.IsNullOrEmpty(textAsset.text))
            {
                Debug.LogError("JsonUtils: no JSON asset at " + in_resourcePath);
                return default(T);
            }

            return Parse<T>(textAsset.text, in_resourcePath);
        }

        /// <summary>
        /// Parses the JSON file in_filePath + ".json" at the given location, as written by
        /// RuntimeFileUtils.SaveDataToJsonFile. Returns default(T) when the file is missing.
        /// </summary>
        public static T ParseJsonFileFromLocation<T>(string in_filePath, RuntimeFileUtils.Location in_location)
        {
            string fullPath = RuntimeFileUtils.BuildFilePath(in_filePath + k_jsonFileExtension, in_location);
            if (!File.Exists(fullPath))
            {
                return default(T);
            }

            return Parse<T>(File.ReadAllText(fullPath), fullPath);
        }

        /// <summary>
        /// Writes in_data as JSON text, indented when in_prettyPrint is set.
        /// </summary>
        internal static string ToJson(object in_data, bool in_prettyPrint)
        {
            JsonWriter writer = new JsonWriter();
            writer.PrettyPrint = in_prettyPrint;
            JsonMapper.ToJson(in_data, writer);
            return writer.ToString();
        }

        /// <summary>
        /// Text that does not map onto T (bad JSON, or a value of the wrong type) is logged and
        /// gives default(T), like a missing file.
        /// </summary>
        private static T Parse<T>(string in_json, string in_source)
        {
            try
            {
                return (T)ToValue(JsonMapper.ToObject(in_json), typeof(T));
            }
            catch (System.Exception e)
            {
                Debug.LogError("JsonUtils: cannot parse " + in_source + ": " + e.Message);
                return default(T);
            }
        }

        private static object ToValue(JsonData in_data, Type in_type)
        {
            if (in_data == null)
            {
                return null;
            }

            in_type = Nullable.GetUnderlyingType(in_type) ?? in_type;
            if (in_data.IsArray)
            {
                Type itemType = in_type.IsArray ? in_type.GetElementType() : in_type.GetGenericArguments()[0];
                IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                for (int i = 0; i < in_data.Count; ++i)
                {
                    items.Add(ToValue(in_data[i], itemType));
                }

                if (in_type.IsArray)
                {
                    Array array = Array.CreateInstance(itemType, items.Count);
                    items.CopyTo(array, 0);
                    return array;
                }
                return in_type.IsInstanceOfType(items) ? items : Activator.CreateInstance(in_type, items);
            }

            if (in_data.IsObject)
            {
                object result = Activator.CreateInstance(in_type, true);
                IDictionary dictionary = result as IDictionary;
                Type[] pair = dictionary != null ? in_type.GetGenericArguments() : null;
                foreach (string key in in_data.Keys)
                {
                    if (dictionary != null)
                    {
                        dictionary[ToKey(key, pair[0])] = ToValue(in_data[key], pair[1]);
                        continue;
                    }

                    FieldInfo field = in_type.GetField(key, BindingFlags.Instance | BindingFlags.Public);
                    PropertyInfo property = field == null ? in_type.GetProperty(key, BindingFlags.Instance | BindingFlags.Public) : null;
                    if (field != null)
                    {
                        field.SetValue(result, ToValue(in_data[key], field.FieldType));
                    }
                    else if (property != null && property.GetSetMethod(true) != null)
                    {
                        property.SetValue(result, ToValue(in_data[key], property.PropertyType));
                    }
                }
                return result;
            }

            object value = in_data.IsString ? (object)(string)in_data
                : in_data.IsBoolean ? (object)(bool)in_data
                : in_data.IsDouble ? (object)(double)in_data
                : in_data.IsLong ? (object)(long)in_data
                : (object)(int)in_data;
            if (in_type.IsEnum)
            {
                return value is string ? Enum.Parse(in_type, (string)value) : Enum.ToObject(in_type, value);
            }
            return in_type == typeof(object) ? value : Convert.ChangeType(value, in_type, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static object ToKey(string in_key, Type in_type)
        {
            return in_type.IsEnum ? Enum.Parse(in_type, in_key) : Convert.ChangeType(in_key, in_type, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static void WriteComponent(JsonWriter in_writer, string in_name, float in_value)
        {
            in_writer.WritePropertyName(in_name);
            in_writer.Write(in_value);
        }

        internal const string k_jsonFileExtension = ".json";
    }
}
