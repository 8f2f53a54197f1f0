/*
 * Shows the explanation's step lines, then a blank line, then one "name = value" line for each
 * variable that got a value.
 */
using System.Collections.Generic;
using Controls;
using System.Windows.Forms;
using EXPRO.BZ;
using EXPRO.Config;

namespace EXPRO.MLV.Explanation
{
	/// Shows an explanation
	public class Explan : Form
	{
		private TextBox text;

		public Explan()
		{
			Text = ExPROConfiguration.Language.In("Explanation");
			text = Fields.TextView(this);
		}

		public void SetExplanation(Explanation expl)
		{
			// A copy, so adding lines here leaves the explanation's own list unchanged.
			List<string> lines = new List<string>(expl.Lines);
			lines.Add("");
			foreach (Variable v in expl.Variables) lines.Add(v.Name + " = " + v.Value);
			text.Lines = lines.ToArray();
		}
	}
}
