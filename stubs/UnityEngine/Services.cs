// Stand-in for the Unity engine's services: saved preferences in a file beside the program,
// Resources read from text files, the log and the application.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	/// <summary>Kept in PlayerPrefs.txt beside the program, one "key TAB value" a line.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0)
								values[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
				}
				return values;
			}
		}

		/// <summary>
		/// Every set rewrites the whole file at once; Unity keeps changes in memory until
		/// PlayerPrefs.Save or quitting.
		/// </summary>
		static void Set(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		static void Save()
		{
			List<string> lines = new List<string>();
			foreach (var kv in Values)
				lines.Add(kv.Key + "\t" + kv.Value);
			File.WriteAllLines(FilePath, lines);
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static int GetInt(string key, int defaultValue)
		{
			int result;
			string s;
			return Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			float result;
			string s;
			return Values.TryGetValue(key, out s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			string s;
			return Values.TryGetValue(key, out s) ? s : defaultValue;
		}
	}

	public static class Resources
	{
		/// <summary>Resources/NAME.txt beside the program as a TextAsset; null when there is none.</summary>
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (!File.Exists(file))
				return null;
			return new TextAsset(File.ReadAllText(file)) { name = path };
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public enum SystemLanguage
	{
		Belarusian,
		English,
		Russian,
		Ukrainian,
		Unknown
	}

	public static class Application
	{
		/// <summary>From the current culture's language.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				switch (CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
				{
					case "be": return SystemLanguage.Belarusian;
					case "en": return SystemLanguage.English;
					case "ru": return SystemLanguage.Russian;
					case "uk": return SystemLanguage.Ukrainian;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		/// <summary>
		/// Only prints the address, while Unity opens it in the handler for that URL.
		/// </summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("open url: " + url);
		}

		/// <summary>Ends the example's frame loop.</summary>
		public static void Quit()
		{
			Engine.HasQuit = true;
		}
	}
}
