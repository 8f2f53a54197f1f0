/*
 * Dialog for a new base, whose group list is filled from the storage's folders; a group can also
 * be typed in. The labels stay empty until Transl is called. OK keeps the form open while the
 * trimmed name is empty. Otherwise it sets Result and closes. Cancel closes with Result still
 * false.
 */
using System.Windows.Forms;
using Controls;
using EXPRO.Config;
using EXPRO.GlobalStg;

namespace EXPRO.BZEditor
{
	/// Asks name, author, comment and storage group of a new base
	public class NewBZ : Form
	{
		/// <summary>
		/// The name and the group are trimmed when read; the author and the comment are returned as
		/// typed.
		/// </summary>
		private TextBox name = new TextBox(), author = new TextBox(), comment = new TextBox();
		private ComboBox group = new ComboBox();
		private Label[] labels = { new Label(), new Label(), new Label(), new Label() };
		public bool Result = false;

		public NewBZ()
		{
			foreach (GroupInfo g in GroupInfo.Groups) group.Items.Add(g.Name);
			Fields.Layout(this, labels, new Control[] { name, author, comment, group }).Click += delegate
			{
				if (NameBZ == "") MessageBox.Show(ExPROConfiguration.Language.In("Enter the name of the base"), Text);
				else
				{
					Result = true;
					DialogResult = DialogResult.OK;
				}
			};
		}

		public void Transl()
		{
			EXPRO.Language.Language lang = ExPROConfiguration.Language;
			Text = lang.In("New base");
			string[] keys = { "Name", "Author", "Comment", "Group" };
			for (int i = 0; i < keys.Length; i++) labels[i].Text = lang.In(keys[i]);
		}

		public string NameBZ
		{
			get { return name.Text.Trim(); }
		}

		public string Author
		{
			get { return author.Text; }
		}

		public string Comment
		{
			get { return comment.Text; }
		}

		public string GroupBZ
		{
			get { return group.Text.Trim(); }
		}
	}
}
