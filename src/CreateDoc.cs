/*
 * Lists the .htm patterns in the PatternsDoc folder. Create writes a filled copy of the selected
 * pattern to a file the user chooses, and it does nothing when no pattern is selected.
 */
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EXPRO.BZ;
using EXPRO.Config;

namespace EXPRO
{
	/// <summary>
	/// Fills a pattern document with the values of a consultation and saves the copy.
	/// </summary>
	public class CreateDoc : Form
	{
		private ListBox patterns = new ListBox();

		public CreateDoc(List<Variable> variables)
		{
			EXPRO.Language.Language lang = ExPROConfiguration.Language;
			Text = lang.In("Create document");
			patterns.Dock = DockStyle.Fill;
			foreach (string file in Directory.GetFiles(ExPROConfiguration.GetPathPatternsDoc(), "*.htm"))
				patterns.Items.Add(Path.GetFileName(file));
			Button create = new Button();
			create.Text = lang.In("Create");
			create.Dock = DockStyle.Bottom;
			create.Click += delegate
			{
				if (patterns.SelectedItem == null) return;
				SaveFileDialog save = new SaveFileDialog();
				save.Filter = lang.In("PatternsDocHTML") + "(*.htm)|*.htm";
				if (save.ShowDialog() == DialogResult.OK)
				{
					string pattern = File.ReadAllText(Path.Combine(ExPROConfiguration.GetPathPatternsDoc(), (string)patterns.SelectedItem));
					File.WriteAllText(save.FileName, Fill(pattern, variables));
				}
			};
			Controls.Add(patterns);
			Controls.Add(create);
			Size = new Size(400, 300);
		}

		/// Each "[name]" of a variable becomes its value
		public static string Fill(string pattern, List<Variable> variables)
		{
			foreach (Variable v in variables)
				pattern = Regex.Replace(pattern, Regex.Escape("[" + v.Name + "]"), m => v.Value, RegexOptions.IgnoreCase);
			return pattern;
		}
	}
}
