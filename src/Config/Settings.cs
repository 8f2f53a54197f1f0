using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace EXPRO.Config
{
	/// <summary>
	/// The user's settings, kept in settings.xml in the program's folder.
	/// </summary>
	public class Settings
	{
		public string Language = "English";
		/// Font as FontConverter writes it; null is the default font
		public string FontText;
		/// Recent bases and files, newest first
		public List<string> Bases = new List<string>();
		public List<string> Files = new List<string>();

		private string file;

		[XmlIgnore]
		public Font Font
		{
			get { return FontText == null ? Control.DefaultFont : (Font)new FontConverter().ConvertFromInvariantString(FontText); }
			set { FontText = new FontConverter().ConvertToInvariantString(value); }
		}

		public static Settings Load(string file)
		{
			Settings res;
			try
			{
				using (FileStream fs = File.OpenRead(file)) res = (Settings)new XmlSerializer(typeof(Settings)).Deserialize(fs);
			}
			catch
			{
				res = new Settings();
			}
			res.file = file;
			return res;
		}

		public void Save()
		{
			using (FileStream fs = File.Create(file)) new XmlSerializer(typeof(Settings)).Serialize(fs, this);
		}

		public void NewOpenBase(string path)
		{
			NewOpen(Bases, path);
		}

		public void NewOpenFile(string path)
		{
			NewOpen(Files, path);
		}

		private void NewOpen(List<string> list, string path)
		{
			list.Remove(path);
			list.Insert(0, path);
			if (list.Count > 10) list.RemoveAt(10);
			Save();
		}
	}
}
