using System.IO;
using System.Text;
using System.Collections.Generic;

namespace EXPRO.Language
{
	/// <summary>
	/// The texts of one language, read from a file of key=value lines.
	/// </summary>
	public class Language
	{
		private Dictionary<string, string> texts = new Dictionary<string, string>();
		public string Name;

		public Language(string file)
		{
			Name = Path.GetFileNameWithoutExtension(file);
			if (File.Exists(file))
				foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
				{
					int i = line.IndexOf('=');
					if (i > 0) texts[line.Substring(0, i)] = line.Substring(i + 1);
				}
		}

		/// A key with no text stands for itself
		public string In(string key)
		{
			string res;
			return texts.TryGetValue(key, out res) ? res : key;
		}
	}
}
