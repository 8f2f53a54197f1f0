using System.IO;
using Controls;
using System.Windows.Forms;
using EXPRO.Config;

namespace EXPRO
{
	/// <summary>
	/// Edits a pattern document: HTML in which "[variable name]" marks where a value goes.
	/// </summary>
	public class PatternDoc : Form
	{
		private PatternDoc(string path)
		{
			Text = ExPROConfiguration.Language.In("Pattern document") + ": " + path;
			TextBox html = Fields.TextView(this);
			html.ReadOnly = false;
			html.Text = File.ReadAllText(path);
			ToolStrip tools = new ToolStrip();
			tools.Items.Add(ExPROConfiguration.Language.In("Save"), null, delegate { File.WriteAllText(path, html.Text); });
			Controls.Add(tools);
		}

		public static void EditDoc(string path)
		{
			PatternDoc doc = new PatternDoc(path);
			doc.MdiParent = MainForm.Instance;
			doc.Show();
		}
	}
}
