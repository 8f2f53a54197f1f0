using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EXPRO.Config;

namespace Controls
{
	public class ValidateEventArgs : CancelEventArgs
	{
	}

	/// <summary>
	/// Asks one line of text. OK raises ValidateText; a handler that sets Cancel keeps the form open.
	/// </summary>
	public class QuestionForm : Form
	{
		private TextBox answer = new TextBox();

		public event EventHandler<ValidateEventArgs> ValidateText;

		public string Rezult
		{
			get { return answer.Text; }
		}

		public QuestionForm(string caption, string text)
		{
			Text = caption;
			Label question = new Label();
			question.Text = text;
			Fields.Layout(this, new Label[] { question }, new Control[] { answer }).Click += delegate
			{
				ValidateEventArgs e = new ValidateEventArgs();
				if (ValidateText != null) ValidateText(this, e);
				if (!e.Cancel) DialogResult = DialogResult.OK;
			};
		}
	}

	/// Lays out a dialog: a label and a field a row, then OK and Cancel
	public static class Fields
	{
		/// Returns OK, which closes nothing by itself
		public static Button Layout(Form form, Label[] labels, Control[] fields)
		{
			TableLayoutPanel table = new TableLayoutPanel();
			table.Dock = DockStyle.Fill;
			table.ColumnCount = 2;
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			for (int i = 0; i < fields.Length; i++)
			{
				labels[i].AutoSize = true;
				labels[i].MaximumSize = new Size(240, 0);
				fields[i].Dock = DockStyle.Fill;
				table.Controls.Add(labels[i], 0, i);
				table.Controls.Add(fields[i], 1, i);
			}
			Button ok = new Button(), cancel = new Button();
			ok.Text = "OK";
			cancel.Text = ExPROConfiguration.Language.In("Cancel");
			cancel.DialogResult = DialogResult.Cancel;
			table.Controls.Add(ok, 0, fields.Length);
			table.Controls.Add(cancel, 1, fields.Length);
			form.Controls.Add(table);
			form.AcceptButton = ok;
			form.CancelButton = cancel;
			form.ClientSize = new Size(460, 36 * fields.Length + 44);
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.StartPosition = FormStartPosition.CenterParent;
			return ok;
		}

		/// A read-only text that fills the form
		public static TextBox TextView(Form form)
		{
			TextBox box = new TextBox();
			box.Multiline = true;
			box.ReadOnly = true;
			box.ScrollBars = ScrollBars.Both;
			box.Dock = DockStyle.Fill;
			form.Controls.Add(box);
			form.Size = new Size(600, 400);
			return box;
		}
	}
}
