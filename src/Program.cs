using System;
using System.Windows.Forms;

namespace EXPRO
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			// A base given on the command line opens once the window is shown
			if (args.Length > 0) MainForm.Instance.Shown += delegate { EXPRO.Main.Instance.OpenUnknownBase(System.IO.Path.GetFullPath(args[0])); };
			Application.Run(MainForm.Instance);
		}
	}
}
