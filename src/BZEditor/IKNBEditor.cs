using System;
using System.Windows.Forms;

namespace EXPRO.BZEditor
{
	/// <summary>
	/// What Main needs of a knowledge-base editor. Form supplies FormClosing, MdiParent, Show and Close.
	/// </summary>
	public interface IKNBEditor
	{
		EXPRO.BZ.BZ KNB { get; }
		void SetKNB(EXPRO.BZ.BZ knb, string file);
		event FormClosingEventHandler FormClosing;
		event EventHandler Print;
		Form MdiParent { get; set; }
		void Show();
		void Close();
		bool Changed { get; }
		void SaveCh(string file);
		void ShowKNBInfo();
		void UndoKNB();
		void RedoKNB();
		void InitFont();
		void NewRule();
		void NewVar();
		void NewTable();
		void NewClass();
		void NewFunction();
		void NewSubBase();
		void newNetwork(int type);
		void Goals();
		void Prev();
		void PrevCode();
		void ReTranslate();
	}
}
