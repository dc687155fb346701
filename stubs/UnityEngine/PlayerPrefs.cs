// Stand-in for UnityEngine (Unity engine): PlayerPrefs, kept in a file in Engine.DataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Saved preferences. Every change is written through to "PlayerPrefs.txt" in the data folder
    /// (one "kind key value" line each, escaped), so a later run reads what this one set.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string k_fileName = "PlayerPrefs.txt";
        private const char k_int = 'i';
        private const char k_float = 'f';
        private const char k_string = 's';

        private static Dictionary<string, KeyValuePair<char, string>> s_values;

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string l_value;
            return TryGet(key, k_int, out l_value) ? int.Parse(l_value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, k_int, value.ToString(CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string l_value;
            return TryGet(key, k_float, out l_value) ? float.Parse(l_value, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, k_float, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static string GetString(string key)
        {
            string l_value;
            return TryGet(key, k_string, out l_value) ? l_value : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            Set(key, k_string, value ?? string.Empty);
        }

        public static bool HasKey(string key)
        {
            return Values().ContainsKey(key ?? string.Empty);
        }

        public static void DeleteKey(string key)
        {
            Values().Remove(key ?? string.Empty);
            Write();
        }

        /// <summary>Writes the file (changes are already written through).</summary>
        public static void Save()
        {
            Write();
        }

        /// <summary>Forgets the values read (the next access reads the file again).</summary>
        internal static void ClearCache()
        {
            s_values = null;
        }

        private static bool TryGet(string in_key, char in_kind, out string out_value)
        {
            KeyValuePair<char, string> l_entry;
            out_value = null;
            if (!Values().TryGetValue(in_key ?? string.Empty, out l_entry) || l_entry.Key != in_kind)
            {
                return false;
            }
            out_value = l_entry.Value;
            return true;
        }

        private static void Set(string in_key, char in_kind, string in_value)
        {
            Values()[in_key ?? string.Empty] = new KeyValuePair<char, string>(in_kind, in_value);
            Write();
        }

        private static string FilePath()
        {
            return Path.Combine(Engine.DataPath, k_fileName);
        }

        private static Dictionary<string, KeyValuePair<char, string>> Values()
        {
            if (s_values != null)
            {
                return s_values;
            }
            s_values = new Dictionary<string, KeyValuePair<char, string>>();
            string l_path = FilePath();
            if (File.Exists(l_path))
            {
                foreach (string l_line in File.ReadAllLines(l_path, Encoding.UTF8))
                {
                    string[] l_parts = l_line.Split(' ');
                    if (l_parts.Length == 3 && l_parts[0].Length == 1)
                    {
                        // A line that does not split into exactly three space-separated parts with
                        // a one-character kind is skipped, and a key that appears twice keeps its
                        // last value; Unity reads its prefs from its own platform store, not from
                        // this file.
                        s_values[Uri.UnescapeDataString(l_parts[1])] = new KeyValuePair<char, string>(l_parts[0][0], Uri.UnescapeDataString(l_parts[2]));
                    }
                }
            }
            return s_values;
        }

        private static void Write()
        {
            StringBuilder l_text = new StringBuilder();
            foreach (KeyValuePair<string, KeyValuePair<char, string>> l_pair in Values())
            {
                l_text.Append(l_pair.Value.Key).Append(' ').Append(Uri.EscapeDataString(l_pair.Key)).Append(' ')
                    .Append(Uri.EscapeDataString(l_pair.Value.Value)).Append('\n');
            }
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllText(FilePath(), l_text.ToString(), new UTF8Encoding(false));
        }
    }
}
