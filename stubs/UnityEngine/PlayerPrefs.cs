// Stand-in for the engine's PlayerPrefs: one key=value store kept in a file under a folder the host can set
// (PlayerPrefs.folder, before the first use), loaded at the first use and written by Save().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;
		static string s_Folder = Path.Combine(UserFolder(), "StealthGame");

		// The user's local data folder; beside the program where the user has none.
		static string UserFolder()
		{
			string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			return folder.Length > 0 ? folder : AppContext.BaseDirectory;
		}

		public static string folder
		{
			get { return s_Folder; }
			// The engine has no such setting. Here a new folder also drops the loaded values, so
			// the next read loads that folder's file, and values set but not yet saved are lost.
			set { s_Folder = value; s_Values = null; }
		}

		static string FilePath { get { return Path.Combine(s_Folder, "playerprefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
						{
							int eq = line.IndexOf('=');
							if (eq > 0)
								s_Values[Unescape(line.Substring(0, eq))] = Unescape(line.Substring(eq + 1));
						}
				}
				return s_Values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("=", "\\e"); }

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 'n' ? '\n' : c == 'e' ? '=' : c);
				}
				else
					sb.Append(s[i]);
			}
			return sb.ToString();
		}

		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = value; }

		public static int GetInt(string key, int defaultValue)
		{
			string s;
			int v;
			return Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string s;
			float v;
			return Values.TryGetValue(key, out s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			string s;
			return Values.TryGetValue(key, out s) ? s : defaultValue;
		}

		public static void Save()
		{
			Directory.CreateDirectory(s_Folder);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values)
				lines.Add(Escape(pair.Key) + "=" + Escape(pair.Value));
			File.WriteAllLines(FilePath, lines, Encoding.UTF8);
		}
	}
}
