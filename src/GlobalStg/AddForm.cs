/*
 * Dialog that saves a base into a storage group. The group is preset to the chosen group, else to
 * the base's own. The name is preset to the base's name, or to the file name when the base has
 * none. Success leaves the saved path in LastModule; failure shows a message and keeps the form
 * open.
 */
using System.IO;
using System.Windows.Forms;
using Controls;
using EXPRO.Config;

namespace EXPRO.GlobalStg
{
	/// Saves a base into a group of the storage
	public class AddForm : Form
	{
		private ComboBox group = new ComboBox();
		private TextBox name = new TextBox();
		/// The base as saved, once OK succeeded
		public ModuleInfo LastModule = null;

		public AddForm(EXPRO.BZ.BZ bz, string file) : this(bz, file, null)
		{
		}

		public AddForm(EXPRO.BZ.BZ bz, string file, GroupInfo chosen)
		{
			EXPRO.Language.Language lang = ExPROConfiguration.Language;
			Text = lang.In("Add to storage");
			foreach (GroupInfo g in GroupInfo.Groups) group.Items.Add(g.Name);
			group.Text = chosen == null ? bz.Group : chosen.Name;
			name.Text = string.IsNullOrEmpty(bz.Name) ? Path.GetFileNameWithoutExtension(file) : bz.Name;
			Label[] labels = { new Label(), new Label() };
			labels[0].Text = lang.In("Group");
			labels[1].Text = lang.In("Name");
			Fields.Layout(this, labels, new Control[] { group, name }).Click += delegate
			{
				string path = saveToStorage(name.Text.Trim(), bz, group.Text.Trim());
				if (path == null) MessageBox.Show(lang.In("Can not save the base to the storage"), Text);
				else
				{
					LastModule = new ModuleInfo();
					LastModule.PathToBase = path;
					DialogResult = DialogResult.OK;
				}
			};
		}

		/// Saves the base as group/name.knb in the storage; the path, or null when that fails
		public static string saveToStorage(string name, EXPRO.BZ.BZ bz, string group)
		{
			try
			{
				// A null group puts the base at the storage root; group "Medicine" and name "Flu"
				// give Storage/Medicine/Flu.knb.
				string dir = Path.Combine(ExPROConfiguration.GetPathStorage(), group ?? "");
				Directory.CreateDirectory(dir);
				string path = Path.Combine(dir, name + ".knb");
				// The group is set before saving so that the stored file records it. Save writes
				// plain XML and clears the Password.
				bz.Group = group;
				bz.Save(path);
				return path;
			}
			catch
			{
				return null;
			}
		}
	}
}
