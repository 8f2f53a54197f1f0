using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Controls;
using EXPRO.BZ;
using EXPRO.Config;

namespace EXPRO.MLV
{
	/// <summary>
	/// The consultation: when first shown, solves each goal through the rules, asking what no rule
	/// settles, and shows the goals' values.
	/// </summary>
	public class Solution : Form
	{
		private EXPRO.BZ.BZ knb;
		private Explanation.Explanation expl = null;
		private List<Rule> rules;
		/// Variables being solved or solved, so that cyclic rules end
		private List<Variable> tried = new List<Variable>();
		private TextBox result;

		private EXPRO.Language.Language lang
		{
			get { return ExPROConfiguration.Language; }
		}

		public Solution(EXPRO.BZ.BZ knb, bool createExpl)
		{
			this.knb = knb;
			if (createExpl) expl = new Explanation.Explanation();
			Text = lang.In("Consultation") + ": " + knb.Name;
			result = Fields.TextView(this);
			InitFont();
			Shown += delegate { Consult(); };
		}

		public void InitFont()
		{
			Font = ExPROConfiguration.Settings.Font;
		}

		public Explanation.Explanation GetExplanation()
		{
			return expl;
		}

		private void Consult()
		{
			List<Variable> vars = knb.AllVariables();
			rules = knb.AllRules();
			foreach (Variable v in vars) v.Value = null;
			List<string> lines = new List<string>();
			foreach (Variable v in vars)
				if (v.Goal) lines.Add(v.Name + " = " + (Solve(v) ?? lang.In("not found")));
			result.Lines = lines.ToArray();
			if (expl != null) expl.Variables = vars.FindAll(v => v.Value != null);
		}

		/// The first rule that concludes the variable and holds gives it its value; else it is asked
		private string Solve(Variable v)
		{
			if (v.Value != null || tried.Contains(v)) return v.Value;
			tried.Add(v);
			foreach (Rule r in rules)
				if (r.Assigns(v.Name) && Holds(r))
				{
					foreach (string[] p in Rule.Parts(r.Then))
					{
						Variable target = knb.FindVariable(p[0]);
						if (target != null) target.Value = p[1];
					}
					if (expl != null) expl.Lines.Add(lang.In("Rule") + " " + r.Line());
					return v.Value;
				}
			if (!string.IsNullOrEmpty(v.Question)) Ask(v);
			return v.Value;
		}

		/// Conditions in order; a variable is solved only when the conditions before it hold
		private bool Holds(Rule r)
		{
			foreach (string[] p in Rule.Parts(r.If))
			{
				Variable v = knb.FindVariable(p[0]);
				if (v == null || !Rule.Same(Solve(v), p[1])) return false;
			}
			return true;
		}

		private void Ask(Variable v)
		{
			string[] values = (v.Values ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			QuestionForm question = new QuestionForm(v.Name, v.Question + (values.Length > 0 ? " (" + v.Values + ")" : ""));
			question.ValidateText += delegate(object sender, ValidateEventArgs e)
			{
				string answer = question.Rezult.Trim();
				e.Cancel = answer == "" || values.Length > 0 && !Array.Exists(values, x => Rule.Same(x.Trim(), answer));
			};
			if (question.ShowDialog() == DialogResult.OK)
			{
				v.Value = question.Rezult.Trim();
				if (expl != null) expl.Lines.Add(v.Question + " " + v.Value);
			}
		}
	}
}
