/*
 * Edits a knowledge base through a tree and a property grid, keeping undo and redo as whole XML
 * snapshots. SetKNB loads a base and clears the history. Every edit goes through Done, whether it
 * comes from the grid, an Add method or the goals dialog; Done stores the previous snapshot and
 * rebuilds the tree. UndoKNB and RedoKNB move snapshots between the two stacks and deserialize a
 * fresh base, so the tree is rebuilt with the root selected.
 */
using System;
using System.Text;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Controls;
using EXPRO.BZ;
using EXPRO.Config;

namespace EXPRO.BZEditor
{
	/// <summary>
	/// The editor: the base as a tree (a node per list, a node per item, modules with their own
	/// lists) and a property grid for the selected item.
	/// </summary>
	public class BZEditorStandart : Form, IKNBEditor
	{
		private EXPRO.BZ.BZ knb;
		private string file = "";
		private bool changed = false;
		/// The XML of the base after the last change, and the states before and after it
		private byte[] current;
		/// <summary>
		/// Each edit pushes the prior snapshot onto undo and empties redo: after loading A and
		/// editing to B, undo holds A and current is B; an undo then leaves current A with B on
		/// redo.
		/// </summary>
		private List<byte[]> undo = new List<byte[]>(), redo = new List<byte[]>();

		private TreeView tree = new TreeView();
		private PropertyGrid grid = new PropertyGrid();
		private ToolStrip tools = new ToolStrip();
		private ToolStripButton print = new ToolStripButton();

		public event EventHandler Print;

		private EXPRO.Language.Language lang
		{
			get { return ExPROConfiguration.Language; }
		}

		public BZEditorStandart()
		{
			tree.Dock = DockStyle.Left;
			tree.Width = 260;
			tree.HideSelection = false;
			// List, Modules and root nodes carry a base as their tag, so selecting any of them
			// shows the base's properties.
			tree.AfterSelect += delegate { grid.SelectedObject = tree.SelectedNode.Tag; };
			grid.Dock = DockStyle.Fill;
			// Every grid edit becomes an undo step and rebuilds the tree, which also refreshes the
			// node text of a renamed item.
			grid.PropertyValueChanged += delegate { Done(grid.SelectedObject); };
			print.Click += delegate { if (Print != null) Print(this, EventArgs.Empty); };
			tools.Items.Add(print);
			// The grid is added first, so the tree and tool strip added after it claim their edges
			// and the grid fills what is left.
			Controls.Add(grid);
			Controls.Add(tree);
			Controls.Add(tools);
			Size = new Size(700, 450);
			InitFont();
		}

		public EXPRO.BZ.BZ KNB
		{
			get { return knb; }
		}

		public bool Changed
		{
			get { return changed; }
		}

		public void SetKNB(EXPRO.BZ.BZ knb, string file)
		{
			this.knb = knb;
			// The loaded state is the bottom of the history; nothing before it can be undone.
			current = knb.ToBytes();
			undo.Clear();
			redo.Clear();
			SaveCh(file);
		}

		public void SaveCh(string file)
		{
			this.file = file;
			changed = false;
			ReTranslate();
		}

		public void ReTranslate()
		{
			print.Text = lang.In("Print");
			Build(tree.SelectedNode == null ? null : tree.SelectedNode.Tag);
		}

		public void InitFont()
		{
			Font = ExPROConfiguration.Settings.Font;
		}

		#region Tree

		/// Shows the base again, the given item selected (else the root)
		private void Build(object select)
		{
			// The title ends in " *" while there are unsaved changes, and it shows the file only
			// when one is set.
			Text = lang.In("Knowledge base") + ": " + knb.Name + (string.IsNullOrEmpty(file) ? "" : " (" + file + ")") + (changed ? " *" : "");
			tree.BeginUpdate();
			tree.Nodes.Clear();
			tree.Nodes.Add(BaseNode(knb));
			tree.ExpandAll();
			tree.EndUpdate();
			// A selection that no longer exists, as after an undo, falls back to the root node,
			// which is always there.
			tree.SelectedNode = Find(tree.Nodes, select) ?? tree.Nodes[0];
		}

		/// A list's node stands for its base, so that new items go there
		private TreeNode BaseNode(EXPRO.BZ.BZ b)
		{
			TreeNode node = new TreeNode(b.Name);
			node.Tag = b;
			foreach ((string head, IEnumerable<Item> items) in b.Lists())
			{
				TreeNode list = node.Nodes.Add(lang.In(head));
				list.Tag = b;
				foreach (Item item in items) list.Nodes.Add(item.ToString()).Tag = item;
			}
			// The Modules node is added even when there are no modules; it is tagged with the base
			// so that a module can be created from it.
			TreeNode modules = node.Nodes.Add(lang.In("Modules"));
			modules.Tag = b;
			foreach (EXPRO.BZ.BZ m in b.Modules) modules.Nodes.Add(BaseNode(m));
			return node;
		}

		private TreeNode Find(TreeNodeCollection nodes, object tag)
		{
			foreach (TreeNode n in nodes)
			{
				// Matches by reference, depth first, so only the very same object instance is
				// found.
				if (n.Tag == tag) return n;
				TreeNode res = Find(n.Nodes, tag);
				if (res != null) return res;
			}
			return null;
		}

		private EXPRO.BZ.BZ SelectedBase()
		{
			TreeNode node = tree.SelectedNode;
			// An item node's parent is a list node tagged with its base; every other node is
			// tagged with a base itself.
			return node == null ? knb : (EXPRO.BZ.BZ)(node.Tag as EXPRO.BZ.BZ ?? node.Parent.Tag);
		}

		#endregion

		#region Changes

		/// Keeps the state before a change for Undo, and shows the change
		private void Done(object select)
		{
			undo.Add(current);
			redo.Clear();
			current = knb.ToBytes();
			changed = true;
			Build(select);
		}

		public void UndoKNB()
		{
			Step(undo, redo);
		}

		public void RedoKNB()
		{
			Step(redo, undo);
		}

		private void Step(List<byte[]> from, List<byte[]> to)
		{
			if (from.Count == 0) return;
			to.Add(current);
			current = from[from.Count - 1];
			from.RemoveAt(from.Count - 1);
			// Password is not serialized, so it is carried over by hand to the deserialized base.
			string password = knb.Password;
			knb = EXPRO.BZ.BZ.FromBytes(current);
			knb.Password = password;
			changed = true;
			Build(null);
		}

		private void Add(IList list, Item item, string kind)
		{
			// The default name counts the list: with two variables already present, the new one
			// becomes the translated "Variable" followed by 3.
			item.Name = lang.In(kind) + " " + (list.Count + 1);
			list.Add(item);
			Done(item);
		}

		public void NewVar()
		{
			Add(SelectedBase().Variables, new Variable(), "Variable");
		}

		public void NewRule()
		{
			Add(SelectedBase().Rules, new Rule(), "Rule");
		}

		public void NewTable()
		{
			Add(SelectedBase().Tables, new Table(), "Table");
		}

		public void NewClass()
		{
			Add(SelectedBase().Classes, new Class(), "Class");
		}

		public void NewFunction()
		{
			Add(SelectedBase().Functions, new Function(), "Function");
		}

		public void newNetwork(int type)
		{
			Network network = new Network();
			network.Type = type;
			Add(SelectedBase().Networks, network, "Network");
		}

		public void NewSubBase()
		{
			EXPRO.BZ.BZ b = SelectedBase(), module = new EXPRO.BZ.BZ(b);
			module.Name = lang.In("Module") + " " + (b.Modules.Count + 1);
			b.Modules.Add(module);
			Done(module);
		}

		public void Goals()
		{
			Form form = new Form();
			form.Text = lang.In("Goals");
			CheckedListBox list = new CheckedListBox();
			list.Dock = DockStyle.Fill;
			list.CheckOnClick = true;
			List<Variable> vars = knb.AllVariables();
			foreach (Variable v in vars) list.Items.Add(v, v.Goal);
			Button ok = new Button();
			ok.Text = "OK";
			ok.Dock = DockStyle.Bottom;
			ok.DialogResult = DialogResult.OK;
			form.Controls.Add(list);
			form.Controls.Add(ok);
			form.AcceptButton = ok;
			if (form.ShowDialog() == DialogResult.OK)
			{
				// The items were added in the order of vars, so index i of the checked list
				// matches vars[i].
				for (int i = 0; i < vars.Count; i++) vars[i].Goal = list.GetItemChecked(i);
				Done(grid.SelectedObject);
			}
		}

		#endregion

		/// The root shows name, author, comment and group in the grid
		public void ShowKNBInfo()
		{
			tree.SelectedNode = tree.Nodes[0];
		}

		public void Prev()
		{
			ShowText(lang.In("Preview"), string.Join(Environment.NewLine, knb.InText(lang)));
		}

		public void PrevCode()
		{
			ShowText(lang.In("Code file"), Encoding.UTF8.GetString(knb.ToBytes()));
		}

		private void ShowText(string title, string text)
		{
			Form form = new Form();
			form.Text = title;
			form.MdiParent = MdiParent;
			Fields.TextView(form).Text = text;
			form.Show();
		}
	}
}
