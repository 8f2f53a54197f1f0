using System.Windows.Forms;
using EXPRO.Config;

namespace EXPRO.BZEditor
{
	/// Shows the inference scheme of a base
	public class FormSch : Form
	{
		public FormSch(TreeNode scheme)
		{
			Text = ExPROConfiguration.Language.In("Scheme");
			TreeView tree = new TreeView();
			tree.Dock = DockStyle.Fill;
			tree.Nodes.Add(scheme);
			tree.ExpandAll();
			Controls.Add(tree);
		}
	}
}
