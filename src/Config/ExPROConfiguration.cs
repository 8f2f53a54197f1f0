/*
 * Settings and Language are loaded lazily on first use and then cached. Settings come from
 * settings.xml, or are defaults when that file is missing or unreadable. The language file is
 * lang/<Settings.Language>.txt. Assigning a language also stores its name in the settings and
 * saves them at once.
 */
using System;
using System.IO;

namespace EXPRO.Config
{
	/// <summary>
	/// The program's settings, language and folders. The folders lie under the program's folder
	/// and are created when missing.
	/// </summary>
	public static class ExPROConfiguration
	{
		private static EXPRO.Language.Language language;
		private static Settings settings;

		public static Settings Settings
		{
			get
			{
				if (settings == null) settings = Settings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml"));
				return settings;
			}
		}

		public static EXPRO.Language.Language Language
		{
			get
			{
				if (language == null) language = new EXPRO.Language.Language(Path.Combine(GetPathLang(), Settings.Language + ".txt"));
				return language;
			}
			set
			{
				language = value;
				Settings.Language = value.Name;
				Settings.Save();
			}
		}

		private static string GetPath(string name)
		{
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
			// Creating a folder that already exists does nothing, so every getter can call this
			// each time.
			Directory.CreateDirectory(path);
			return path;
		}

		public static string GetPathUserBases() { return GetPath("Bases"); }
		public static string GetPathKNB() { return GetPath("KNB"); }
		public static string GetPathTests() { return GetPath("Tests"); }
		public static string GetPathPatternsDoc() { return GetPath("PatternsDoc"); }
		public static string GetPathStorage() { return GetPath("Storage"); }
		public static string GetPathLang() { return GetPath("lang"); }
	}
}
