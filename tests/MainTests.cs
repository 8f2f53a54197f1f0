/*
 * Uses xUnit to drive the shared Main singleton and the shown MainForm through whole features:
 * editing, encryption, old-format import, consultation, scheme, patterns, storage, language and
 * settings. Parallel runs are turned off because all tests share one Main, one settings object and
 * one open base. Example gives each test its own copy of the example base. Answering answers modal
 * dialogs from Application.Idle while an action runs, then pumps messages until a condition holds
 * or 20 seconds pass.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;
using EXPRO;
using EXPRO.BZ;
using EXPRO.Config;
using EXPRO.GlobalStg;
using EXPRO.MLV;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MainTests
{
	/// <summary>
	/// The same instance serves every test, so a base left open by one test is still open in the
	/// next unless it is closed.
	/// </summary>
	private Main m = Main.Instance;

	static MainTests()
	{
		// Shows the window once, so MDI children and dialogs have a parent.
		MainForm.Instance.Show();
	}

	/// A copy of the example base in a folder of its own
	private static string Example()
	{
		// A random folder keeps copies from colliding between tests.
		string path = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName + "/weather.knb";
		File.Copy(ExPROConfiguration.GetPathKNB() + "/weather.knb", path);
		return path;
	}

	/// <summary>
	/// Searches depth-first in Controls order and returns the first match; the parent itself is not
	/// tested, and the result is null when nothing matches.
	/// </summary>
	private static T Find<T>(Control parent) where T : Control
	{
		foreach (Control c in parent.Controls)
		{
			T res = c as T ?? Find<T>(c);
			if (res != null) return res;
		}
		return null;
	}

	/// Runs the action and the program until done, answering each modal dialog; returns their captions
	private static List<string> Answering(Action action, Func<bool> done = null, params string[] answers)
	{
		List<string> seen = new List<string>();
		Queue<string> queue = new Queue<string>(answers);
		EventHandler idle = delegate
		{
			// Idle fires repeatedly, so each new dialog is handled in turn, and a dialog that
			// stays open is handled again with the next answer.
			Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
			if (dialog == null) return;
			seen.Add(dialog.Text);
			// A file dialog's second type and second box take the answer; null cancels
			Control box = (Control)Find<TextBox>(dialog) ?? dialog.Controls.OfType<ComboBox>().ElementAtOrDefault(1);
			if (box is ComboBox) Find<ComboBox>(dialog).SelectedIndex = 1;
			// An assignment's value is the assigned value, so a null answer sets Text to null and
			// closes the dialog; otherwise, and once the queue is empty, the dialog is accepted or
			// closed.
			if (box != null && queue.Count > 0 && (box.Text = queue.Dequeue()) == null) dialog.Close();
			else if (dialog.AcceptButton != null) dialog.AcceptButton.PerformClick();
			else dialog.Close();
		};
		Application.Idle += idle;
		action();
		// With done null there is no loop, and only dialogs raised inside action are answered; a
		// timeout ends the loop without failing.
		for (DateTime end = DateTime.Now.AddSeconds(20); done != null && !done() && DateTime.Now < end; Thread.Sleep(10)) Application.DoEvents();
		Application.Idle -= idle;
		return seen;
	}

	[Fact]
	public void EditUndoRedoAndSave()
	{
		string path = Example();
		Assert.True(m.OpenBase(path));
		m.NewRule();
		m.NewVariable();
		m.UndoKNB();
		// The first undo removes the new variable, leaving the example's 3; after undo and redo
		// the new rule stays, giving 4 rules.
		Assert.Equal(3, m.KNB.Variables.Count);
		m.UndoKNB();
		m.RedoKNB();
		Assert.Equal(4, m.KNB.Rules.Count);
		m.SaveBase();
		m.CloseBase();
		Assert.False(m.OpenBZ);
		Assert.True(BZ.Load(path, out BZ saved) && saved.Rules.Count == 4 && saved.Variables.Count == 3);
	}

	[Fact]
	public void EncryptedBaseOpensWithItsPasswordOnly()
	{
		string path = Path.ChangeExtension(Example(), ".cknb");
		BZ.Load(Path.ChangeExtension(path, ".knb"), out BZ bz);
		bz.CryptSave(path, "secret");
		// A password that differs only in case fails.
		Assert.False(BZ.CryptLoad(path, out BZ wrong, "Secret"));
		// The empty password is refused and the prompt stays open for the next answer
		Assert.Equal(2, Answering(() => m.OpenBase(path), null, "", "secret").Count);
		m.NewRule();
		m.SaveBase();
		m.CloseBase();
		Assert.True(m.OpenBase(path, "secret") && m.KNB.Rules.Count == 4 && m.FileKNB == path);
		m.NewRule();
		// A cancelled password keeps the file and the change
		Answering(m.SaveAs, null, path, null);
		// The cancelled save as leaves the file readable with the first password.
		Assert.True(BZ.CryptLoad(path, out bz, "secret"));
		// Closing with an unsaved change raises exactly one dialog, which is accepted.
		Assert.Single(Answering(m.CloseBase));
		Answering(() => Assert.False(m.OpenBase(path, "Secret")));
	}

	[Fact]
	public void OldFormatOpensAndIsUpdated()
	{
		string path = Path.Combine(Path.GetDirectoryName(Example()), "old.knb");
		// GOAL marks take, the second variable, as a goal.
		File.WriteAllLines(path, new[] { "; comment", "VAR sky;Sky?;clear,cloudy", "VAR take", "RULE R1;sky=clear;take=nothing", "GOAL take" });
		Assert.True(m.OpenUnknownBase(path) && m.KNB.Variables[1].Goal);
		m.CloseBase();
		new KNBUpdater().Update(path);
		Assert.True(BZ.Load(path, out BZ bz) && bz.Rules[0].If == "sky=clear");
		File.WriteAllLines(path, new[] { "VAR sky", "RULE R1;rain=yes;sky=grey" });
		// rain is not declared, so the exception names it.
		Assert.Equal("rain", Assert.Throws<Variable.IncorrectVarException>(() => new BZ().LoadFromOldKNB(path)).NameVar);
	}

	[Fact]
	public void ConsultationAsksAndReachesTheGoal()
	{
		m.OpenBase(Example());
		m.CreateExpl = true;
		Solution sol = null;
		// "sunny" is not among the sky's values, so the question is asked again
		List<string> seen = Answering(m.Run, () => (sol = MainForm.Instance.MdiChildren.OfType<Solution>().FirstOrDefault()) != null
			&& Find<TextBox>(sol).Text != "", "sunny", "cloudy", "rain");
		Assert.Equal(new[] { "sky", "sky", "forecast" }, seen);
		Assert.Equal("take = umbrella", Find<TextBox>(sol).Text);
		sol.Close();
		Assert.Equal(3, m.Expl.Lines.Count);
		Assert.Contains(m.Expl.Variables, v => v.Value == "umbrella");
		m.CloseBase();
	}

	[Fact]
	public void CyclicRulesEndWithoutAValue()
	{
		BZ bz = new BZ();
		bz.Variables.Add(new Variable { Name = "a", Goal = true });
		bz.Variables.Add(new Variable { Name = "b" });
		bz.Rules.Add(new Rule { Name = "R1", If = "b=1", Then = "a=1" });
		bz.Rules.Add(new Rule { Name = "R2", If = "a=1", Then = "b=1" });
		// R1 needs b and R2 needs a, so the goal ends as not found instead of looping.
		Solution sol = new Solution(bz, false);
		Answering(sol.Show, () => Find<TextBox>(sol).Text != "");
		Assert.Equal("a = not found", Find<TextBox>(sol).Text);
		sol.Close();
	}

	[Fact]
	public void TextAndSchemeOfTheExample()
	{
		BZ.Load(Example(), out BZ bz);
		Assert.Contains("  R1: IF sky=cloudy & forecast=rain THEN take=umbrella", bz.InText(ExPROConfiguration.Language));
		TreeNode take = bz.CreateScheme().Nodes[0];
		// The root is the goal with one child per rule, and R1's children are its condition
		// variables.
		Assert.Equal("take R1 R2 R3", take.Text + string.Concat(take.Nodes.Cast<TreeNode>().Select(n => " " + n.Text)));
		Assert.Equal("sky", take.Nodes[0].Nodes[0].Text);
		Assert.Equal("forecast", take.Nodes[0].Nodes[1].Text);
	}

	[Fact]
	public void PatternIsFilledWithValues()
	{
		List<Variable> vars = new List<Variable> { new Variable { Name = "Take", Value = "umbrella" } };
		// Placeholders match names without regard to case, and an unknown one is left as it is.
		Assert.Equal("<p>umbrella, umbrella [sky]</p>", CreateDoc.Fill("<p>[Take], [take] [sky]</p>", vars));
	}

	[Fact]
	public void BaseIsAddedToTheStorage()
	{
		m.OpenBase(Example());
		Answering(() => m.AddBaseToGlobalStorage(new GroupInfo { Name = "Tests" }));
		string path = Path.Combine(ExPROConfiguration.GetPathStorage(), "Tests", "Weather.knb");
		// After the add, the open file is the storage copy and it is first among the recent bases.
		Assert.Equal(new[] { path, path }, new[] { m.FileKNB, ExPROConfiguration.Settings.Bases[0] });
		Assert.True(BZ.Load(path, out BZ bz) && bz.Group == "Tests");
		Assert.Null(AddForm.saveToStorage("a/b", bz, "Tests"));
		m.CloseBase();
	}

	[Fact]
	public void LanguageFallsBackToTheKeyAndRecentFilesKeepTheirOrder()
	{
		EXPRO.Language.Language ru = new EXPRO.Language.Language(ExPROConfiguration.GetPathLang() + "/Russian.txt");
		// A missing key is returned unchanged.
		Assert.Equal("Сохранить No such key", ru.In("Save") + " " + ru.In("No such key"));
		Settings s = ExPROConfiguration.Settings;
		for (int i = 0; i < 12; i++) s.NewOpenFile("f" + i);
		s.NewOpenFile("f5");
		// Twelve files keep the newest 10, f11 to f2; reopening f5 moves it to the front without
		// repeating it.
		Assert.Equal(new[] { "f5", "f11", "f10", "f9", "f8", "f7", "f6", "f4", "f3", "f2" }, s.Files);
		// The list is also persisted to settings.xml in the application folder.
		Assert.Equal(s.Files, Settings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml")).Files);
	}
}
