// Stand-in for UnityEngine (Unity 4 API): PlayerPrefs, kept in a plain text file. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// Ints and strings in memory. The file named by the environment variable PLAYERPREFS_FILE
	// (default playerprefs.txt in the current folder) is read on first use and written by Save().
	// One key a line: key<TAB>int<TAB>value or key<TAB>string<TAB>value; in keys and strings a
	// backslash, tab and newline are written \\, \t and \n. Other lines are ignored.
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					values = Load();
				}
				return values;
			}
		}

		static string FilePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				return string.IsNullOrEmpty(path) ? "playerprefs.txt" : path;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		// Writes the whole map to a temporary file, then moves it over the old one.
		public static void Save()
		{
			string path = FilePath;
			var keys = new List<string>(Values.Keys);
			keys.Sort(StringComparer.Ordinal);
			var text = new StringBuilder();
			foreach (string key in keys)
			{
				object v = values[key];
				text.Append(Escape(key)).Append('\t');
				text.Append(v is int ? "int" : "string").Append('\t');
				text.Append(v is int i ? i.ToString(System.Globalization.CultureInfo.InvariantCulture) : Escape((string)v));
				text.Append('\n');
			}
			string full = Path.GetFullPath(path);
			string temp = full + ".tmp";
			File.WriteAllText(temp, text.ToString(), new UTF8Encoding(false));
			File.Move(temp, full, true);
		}

		// Forgets the values in memory; the file is read again on next use.
		internal static void Forget()
		{
			values = null;
		}

		static Dictionary<string, object> Load()
		{
			var map = new Dictionary<string, object>();
			string path = FilePath;
			if (!File.Exists(path))
			{
				return map;
			}
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				string key = Unescape(parts[0]);
				if (parts[1] == "int")
				{
					if (int.TryParse(parts[2].Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int i))
					{
						map[key] = i;
					}
				}
				else if (parts[1] == "string")
				{
					map[key] = Unescape(parts[2]);
				}
			}
			return map;
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");

		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : (n == 'n' ? '\n' : n));
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}
