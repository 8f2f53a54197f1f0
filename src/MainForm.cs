/*
 * Builds the main window's menu, whose items call methods of the shared Main object and whose
 * labels are translated through ExPROConfiguration.Language. The constructor subscribes to Main's
 * events so that base-dependent items, Run and the explanation check follow Main's state.
 * BuildMenu runs at construction and again after a language is chosen. Each rebuild clears and
 * recreates every item, so baseItems, run and createExpl are replaced each time, and Run's enabled
 * state is carried over. The recent-base and recent-file lists are refilled whenever the File menu
 * opens.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms;
using EXPRO.Config;

namespace EXPRO
{
	/// The main window: MDI parent of the editor and the consultation, a menu item per command of Main
	public class MainForm : Form
	{
		/// <summary>
		/// Created on the first read of Instance; the constructor is protected, so this is the
		/// usual way to get the window.
		/// </summary>
		private static MainForm instance = null;

		private MenuStrip menu = new MenuStrip();
		/// <summary>
		/// Replaced on each BuildMenu; the event handlers read these fields when the event fires,
		/// so they always reach the current items.
		/// </summary>
		private ToolStripMenuItem run = null, createExpl = null;
		/// Items that need an open base
		private List<ToolStripItem> baseItems = new List<ToolStripItem>();

		public static MainForm Instance
		{
			get
			{
				if (instance == null) instance = new MainForm();
				return instance;
			}
		}

		protected MainForm()
		{
			Main m = Main.Instance;
			Text = "ExPRO";
			IsMdiContainer = true;
			// KeyPreview lets the form see keys before the focused child control, so every key
			// press is passed on to Main.KeyDown.
			KeyPreview = true;
			Size = new System.Drawing.Size(900, 650);
			KeyDown += delegate(object sender, KeyEventArgs e) { m.KeyDown(e); };
			MainMenuStrip = menu;
			Controls.Add(menu);
			// Base items are enabled whenever Main raises OpenBZChanged and are disabled only on
			// EditorClosed.
			m.OpenBZChanged += delegate { EnableBaseItems(true); };
			m.EditorClosed += delegate { EnableBaseItems(false); };
			m.Running += delegate { run.Enabled = false; };
			m.SolutionClosed += delegate { run.Enabled = true; };
			m.CreateExplChanged += delegate { createExpl.Checked = m.CreateExpl; };
			BuildMenu();
		}

		private void EnableBaseItems(bool open)
		{
			foreach (ToolStripItem item in baseItems) item.Enabled = open;
		}

		private ToolStripMenuItem Item(string key, Action click)
		{
			// A null click gives an item that does nothing when clicked, as used for submenus and
			// placeholders.
			return new ToolStripMenuItem(ExPROConfiguration.Language.In(key), null, delegate { if (click != null) click(); });
		}

		private ToolStripMenuItem SubMenu(string key, params ToolStripItem[] items)
		{
			ToolStripMenuItem item = Item(key, null);
			item.DropDownItems.AddRange(items);
			return item;
		}

		/// <summary>
		/// Returns the item it registers so it can be nested inline in a SubMenu call.
		/// </summary>
		private ToolStripMenuItem BaseItem(ToolStripMenuItem item)
		{
			baseItems.Add(item);
			return item;
		}

		/// Built again after a change of language
		private void BuildMenu()
		{
			Main m = Main.Instance;
			EXPRO.Language.Language lang = ExPROConfiguration.Language;
			// Keeps Run disabled across a rebuild made during a consultation; on the first build
			// run is null, so Run starts enabled.
			bool canRun = run == null || run.Enabled;
			// Without clearing, items from the previous build would stay in baseItems and keep
			// being enabled and disabled.
			baseItems.Clear();
			menu.Items.Clear();

			ToolStripMenuItem recentBases = Item("Recent bases", null), recentFiles = Item("Recent files", null);
			ToolStripMenuItem file = SubMenu("File",
				Item("New base", m.NewBase),
				Item("Open base", () => m.OpenBase()),
				Item("Open example", () => m.OpenExample()),
				Item("Open tests", () => m.OpenTests()),
				BaseItem(Item("Save", m.SaveBase)),
				BaseItem(Item("Save as", m.SaveAs)),
				BaseItem(Item("Add to storage", m.AddBaseToGlobalStorage)),
				BaseItem(Item("Close base", m.CloseBase)),
				Item("Open file", m.OpenFile),
				recentBases,
				recentFiles,
				BaseItem(Item("Page setup", m.ShowPageSetupDialog)),
				BaseItem(Item("Print preview", m.ShowPrintPreviewDialog)),
				BaseItem(Item("Print", m.ShowPrintDialog)),
				Item("Exit", Close));
			// The recent lists are read each time the menu opens
			file.DropDownOpening += delegate
			{
				Recent(recentBases, ExPROConfiguration.Settings.Bases, path => m.OpenBase(path));
				Recent(recentFiles, ExPROConfiguration.Settings.Files, path =>
				{
					try
					{
						// Opens the path with the program associated with it; any failure is shown
						// as a message box with a translated caption.
						Process.Start(path);
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, lang.In("Can not open file"));
					}
				});
			};

			// The whole Editor submenu is registered as a single base item, so disabling it blocks
			// all of its children.
			ToolStripMenuItem editor = BaseItem(SubMenu("Editor",
				Item("Undo", m.UndoKNB),
				Item("Redo", m.RedoKNB),
				Item("New variable", m.NewVariable),
				Item("New rule", m.NewRule),
				Item("Add table", m.AddTable),
				Item("New class", m.NewClass),
				Item("New function", m.NewFunction),
				Item("New module", m.NewModule),
				Item("New direct network", m.NewDirectNetwork),
				Item("Goals", m.Goals),
				Item("Preview", m.Preview),
				Item("Preview code file", m.PreviewCodeFile),
				Item("Scheme", m.ShowScheme),
				Item("Base info", m.KNBInfo)));

			run = Item("Run", m.Run);
			run.Enabled = canRun;
			createExpl = Item("Create explanation", () => m.CreateExpl = !m.CreateExpl);
			createExpl.Checked = m.CreateExpl;
			ToolStripMenuItem consultation = SubMenu("Consultation", run, createExpl,
				Item("Show explanation", m.ShowExplanation),
				Item("Create document", m.CreateDoc));

			ToolStripMenuItem patterns = SubMenu("Patterns",
				Item("Create pattern document", m.CreatePatternDoc),
				Item("Edit pattern document", m.EditPatternDoc));

			ToolStripMenuItem language = Item("Language", null);
			// Each .txt file in the language folder becomes one item named after the file, for
			// example Russian.txt becomes Russian.
			foreach (string path in Directory.GetFiles(ExPROConfiguration.GetPathLang(), "*.txt"))
			{
				ToolStripMenuItem item = new ToolStripMenuItem(Path.GetFileNameWithoutExtension(path), null, delegate
				{
					// The new language is set before the queued rebuild runs, so BuildMenu reads
					// it; EditorReTranslate runs at once, before the rebuild.
					ExPROConfiguration.Language = new EXPRO.Language.Language(path);
					// The menu is not rebuilt inside its own click
					BeginInvoke(new MethodInvoker(BuildMenu));
					m.EditorReTranslate();
				});
				// lang is the language read at the start of this build, so the check marks the
				// current one.
				item.Checked = item.Text == lang.Name;
				language.DropDownItems.Add(item);
			}
			ToolStripMenuItem settings = SubMenu("Settings", Item("Font...", () =>
			{
				FontDialog dialog = new FontDialog();
				dialog.Font = ExPROConfiguration.Settings.Font;
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					ExPROConfiguration.Settings.Font = dialog.Font;
					// Saving settings persists the font before InitFont applies it.
					ExPROConfiguration.Settings.Save();
					m.InitFont();
				}
			}), language);

			ToolStripMenuItem window = Item("Window", null);
			// WinForms lists the open MDI children under this item.
			menu.MdiWindowListItem = window;
			menu.Items.AddRange(new ToolStripItem[] { file, editor, consultation, patterns, settings, window,
				SubMenu("Help", Item("Help", m.ShowHelp)) });
			// New items start enabled, so they are set here to match whether a base is open.
			EnableBaseItems(m.OpenBZ);
		}

		private void Recent(ToolStripMenuItem list, List<string> paths, Action<string> open)
		{
			list.DropDownItems.Clear();
			foreach (string path in paths) list.DropDownItems.Add(path, null, delegate { open(path); });
			// An empty list leaves the submenu disabled.
			list.Enabled = paths.Count > 0;
		}
	}
}
