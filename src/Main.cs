/*
 * Coordinates the knowledge-base workflow through one lazily created instance: opening, creating,
 * saving and closing a base, running the solver on it, printing it and forwarding editor commands.
 * The OpenBZ setter is the hub. Setting it true builds an editor form around the current base as
 * an MDI child of MainForm. Setting it false closes that editor, whose FormClosing handler asks
 * about unsaved changes and may refuse, so callers re-read OpenBZ after setting it false. While an
 * editor is open, the KNB getter returns the editor's own base. A solver window hands its
 * explanation back through Expl when it closes, and state changes are announced through the events
 * at the end.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using EXPRO.GlobalStg;
using EXPRO.Language;
using System.Drawing.Printing;
using EXPRO.BZ;
using EXPRO.BZEditor;
using EXPRO.MLV;
using Controls;
using EXPRO.Config;
using EXPRO.MLV.Explanation;

namespace EXPRO
{
	public class Main
	{
		#region ExPRO

		/// <summary>
		/// Single shared instance, created on first use by Init or Instance.
		/// </summary>
		private static Main instance = null;

		/// <summary>
		/// The print dialog fields are already built by their initializers when this body runs.
		/// Setting OpenBZ to false here leaves opbz false, because no editor exists yet.
		/// </summary>
		protected Main()
		{
			OpenBZ = false;
			ed = null;
			KNB = null;
			FileKNB = "";
			CreateExpl = true;
			
			// Reads the preview dialog icon from the resources of MainForm, not of this class.
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));

			// 
			// pageSetupDialog1
			// 
			
			this.pageSetupDialog1.Document = this.printDocument1;
			this.pageSetupDialog1.ShowHelp = true;			
			this.pageSetupDialog1.HelpRequest += new System.EventHandler(this.pageSetupDialog1_HelpRequest);
			// 
			// printDocument1
			// 
			this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
			// 
			// printDialog1
			// 
			this.printDialog1.Document = this.printDocument1;
			this.printDialog1.UseEXDialog = true;
			// 
			// printPreviewDialog1
			// 
			this.printPreviewDialog1.AutoScrollMargin = new System.Drawing.Size(0, 0);
			this.printPreviewDialog1.AutoScrollMinSize = new System.Drawing.Size(0, 0);
			this.printPreviewDialog1.ClientSize = new System.Drawing.Size(400, 300);
			// The page setup, print and preview dialogs all share printDocument1, so each of them
			// ends up in printDocument1_PrintPage.
			this.printPreviewDialog1.Document = this.printDocument1;
			this.printPreviewDialog1.Enabled = true;
			this.printPreviewDialog1.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreviewDialog1.Icon")));
			this.printPreviewDialog1.Name = "printPreviewDialog1";
			this.printPreviewDialog1.Visible = false;
			
		}
		public static void Init()
		{
			// Not locked, so the first call is expected to come from the UI thread.
			if (instance == null) instance = new Main();
		}
		
        public static Main Instance
        {
            get
            {
                Init();
                return instance;
            }
        }
		
		public IKNBEditor Editor
		{
			// Null whenever no editor window is open.
			get{return ed;}
		}
		
		private EXPRO.Language.Language lang
		{
			// Always reads the current configured language, so a language switch takes effect on
			// the next lookup.
			get{return ExPROConfiguration.Language;}
		}
		
		#endregion ExPRO


		/// <summary>
		/// Расположение файла с Базой Знаний
		/// </summary>
		private string fileknb = "";

		/// <summary>
		/// Расположение файла с Базой Знаний
		/// </summary>
		public string FileKNB
		{
			set
			{
				fileknb = value;
			}
			get
			{
				return fileknb;
			}
		}

		/// <summary>
		/// определяет, необходимо ли создавать объяснение
		/// </summary>
		private bool _crExpl = true;
		public bool CreateExpl
		{
			get
			{
				return _crExpl;
			}
			set
			{
				_crExpl = value;
				// Raises CreateExplChanged on every assignment, even when the value does not
				// change.
				OnCreateExplChanged();
			}
		}

		/// <summary>
		/// Filled from the solver when its window closes. Run clears it before each new run.
		/// </summary>
		private EXPRO.MLV.Explanation.Explanation expl;
		public Explanation Expl
		{
			get{return expl;}
			set
			{
				expl=value;
				OnExplChanged();
			}
		}

		/// <summary>
		/// Cached base. The KNB getter overwrites it from the editor whenever a base is open.
		/// </summary>
		private EXPRO.BZ.BZ kNB;

		public EXPRO.BZ.BZ KNB
		{
			get
			{
				// An open editor owns the live base, so its copy is pulled in here. Without this,
				// later edits would not reach saving, printing or the solver.
				if (OpenBZ&&ed!=null)
					kNB = ed.KNB;
				return kNB;
			}
			set
			{
				kNB=value;
			}
		}

		/// <summary>
		/// Определяет, открыта ли База Знаний
		/// </summary>
		private bool opbz = false;
		public bool OpenBZ
		{
			set
			{
				if (value)
				{
					// opbz is set before the KNB check, so the getter below already treats the
					// base as open.
					opbz=true;
					if (KNB != null)
					{
						ed = new EXPRO.BZEditor.BZEditorStandart();
						// The editor gets whatever file path fileknb holds at this moment.
						ed.SetKNB(kNB, fileknb);
						ed.FormClosing+=new FormClosingEventHandler(ed_FormClosing);
						ed.Print+=new EventHandler(ed_Print);
						// The editor becomes an MDI child of the main form. Its FormClosing and
						// Print events route back into this class.
						ed.MdiParent=MainForm.Instance;

						this.ed.Show();
						OnOpenBZChanged();
					}
					else opbz=false;
				}
				else
				{
					// opbz is not cleared here. ed_FormClosing decides it, and it stays true if
					// the user cancels the save prompt. With no editor, the flag is simply reset.
					if (ed!=null) ed.Close();
					else opbz=false;
				}
			}
			get
			{
				return opbz;
			}
		}
		
		#region editorevent
		
		void ed_FormClosing(object sender, FormClosingEventArgs e)
		{
			// CloseKNB returns false only when the user picks Cancel. In that case opbz stays true
			// and the close is cancelled below.
			opbz = !CloseKNB();
			if (OpenBZ) e.Cancel = true;
			else
			{
				// Once the close goes ahead, all per-base state is cleared before EditorClosed is
				// raised, so handlers see no open base.
				ed = null;
				KNB = null;
				fileknb = "";
				OnEditorClosed();
			}
		}
		
		#endregion

		/// <summary>
		/// Редактор КНБ
		/// </summary>
		private IKNBEditor ed = null;
		/// <summary>
		/// Solver window currently shown, or null. InitFont uses it and Sol_FormClosing clears it.
		/// </summary>
		private MLV.Solution Sol = null;



		#region Help

		/// Удалить пробелы из строки
		private void RemoveSpace(ref string s)
  		{
     		// Drops spaces that lie outside double-quoted sections and keeps the quotes
     		// themselves. For example, a b "c d" e becomes ab"c d"e: par turns on at the first
     		// quote, keeps the inner space, and turns off at the second quote.
     		System.Text.StringBuilder res=new System.Text.StringBuilder();
     		bool par=false;
     		for (int i=0;i<s.Length;i++)
      		if (s[i]=='\"') {par=!par;res=res.Append(s[i]);}
     		else
      		if (par) res=res.Append(s[i]);
     		else
      		if(s[i]==' ') ;
     		else
      		res=res.Append(s[i]);
     		s = res.ToString();
  		}

		#endregion

		#region MeinMenu

		#region Print

		private PageSetupDialog pageSetupDialog1 = new PageSetupDialog();
		private PrintDialog printDialog1 = new PrintDialog();
		private PrintDocument printDocument1 = new PrintDocument();
		private PrintPreviewDialog printPreviewDialog1 = new PrintPreviewDialog();
		
		private void ed_Print(object sender, EventArgs e)
		{
			printDocument1.Print();
		}

		/// <summary>
		/// TextKB and numStr survive between PrintPage calls. numStr is the index of the next line
		/// to print across all pages of one job.
		/// </summary>
		List<string> TextKB = null;
		int numStr = 0;
		private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e) {
     		// A new job starts with numStr at 0, so the text is fetched once per job from the base
     		// in the configured language.
     		if (numStr==0) TextKB=KNB.InText(Config.ExPROConfiguration.Language);
     		float YPos=e.MarginBounds.Top;
     		System.Drawing.Font printFont = new System.Drawing.Font(FontFamily.GenericSansSerif, 12);
     		// Each line is measured wrapped to the margin width, so a long line takes several text
     		// rows.
     		float height = e.Graphics.MeasureString(TextKB[numStr], printFont,e.MarginBounds.Width).Height;
     		while ((height+YPos<e.MarginBounds.Bottom)&&(numStr<TextKB.Count))
	     		{
		     		e.Graphics.DrawString (TextKB[numStr], printFont, Brushes.Black,
		        		new RectangleF(e.MarginBounds.Left, YPos, e.MarginBounds.Width,height ));
		     		numStr++;
		     		YPos+=height;
		     		// The next line is measured only if one exists, so the loop condition never
		     		// reads past the list.
		     		if (numStr<TextKB.Count) height = e.Graphics.MeasureString(TextKB[numStr], printFont,e.MarginBounds.Width).Height;
	     		}
			if (numStr < TextKB.Count) e.HasMorePages = true;
			else
			{
				// Resetting to 0 at the end of the job lets preview, dialog and direct printing
				// each start again from the first line.
				numStr = 0;
				e.HasMorePages = false;
			}
			printFont.Dispose();
  		}
		#endregion Print

		#region File Work

		/// <summary>
		/// Закрывает базу знаний, при наличии в ней изменений
		/// спрашивает пользователя,сохранять ли редактируемую
		/// базу. Если закрытие базы происходит удачно,
		/// OpenBZ приравнивается false.
		/// </summary>
		/// <returns></returns>
		private bool CloseKNB()
		{
			// Defaults to No, so when nothing changed or no base is open the method reports
			// success without prompting. Yes saves first, and Cancel returns false.
			bool Res = true;
			DialogResult save = DialogResult.No;
			if (opbz && ed.Changed)
			{
				save=MessageBox.Show(lang.In("SaveChangeBZ"),
				                     lang.In("SaveCapBZ"), MessageBoxButtons.YesNoCancel );
			}

			if (save!=DialogResult.Cancel)
			{
				if (save==DialogResult.Yes) SaveBase();
			}
			else
			{
				Res=false;
			}
			
			// Runs whatever the answer was, setting the working directory to the base's folder.
			if (fileknb != null && fileknb.Length>0) {
				System.IO.Directory.SetCurrentDirectory(new FileInfo(fileknb).Directory.FullName);
			}
			
			return Res;
		}

		/// <summary>
		/// Создание новой базы знаний
		/// </summary>
		public void NewBase()
		{
			// Asks to close the current base first. The body runs only if that close was not
			// cancelled.
			OpenBZ = false;
			if (!OpenBZ)
			{
				NewBZ newbz = new NewBZ();
				newbz.Transl();
	            newbz.ShowDialog();
	            if (newbz.Result)
	            {
			        KNB = new EXPRO.BZ.BZ(null);
			        KNB.Name = newbz.NameBZ;
			 		KNB.Author = newbz.Author;
			 		KNB.Comment = newbz.Comment;
					KNB.Group = newbz.GroupBZ;
					// Opens an editor on the new in-memory base before it has a file.
					OpenBZ = true;
					
					// Returns the stored file path, or null. On success OpenBase closes the editor
					// just opened and reopens the base from that file.
					string res = EXPRO.GlobalStg.AddForm.saveToStorage(KNB.Name, KNB, KNB.Group);
			        if (res != null)
			        {
			        	OpenBase(res);
			        }
			        else
			        {
			        	MessageBox.Show("error");
			        }
	            }
			}
		}

		public bool LoadBase(string path, out EXPRO.BZ.BZ Base)
		{
			// The comparison is exact, so only a lowercase .cknb extension is treated as
			// encrypted. Every other file goes to the plain loader.
			bool res = Path.GetExtension(path) == ".cknb";
			if (res)
			{
				QuestionForm question = new QuestionForm("ExPRO", lang.In("GetPassword"));
				question.ValidateText += delegate(object _sender, ValidateEventArgs _e)
				{
					// Rejects an empty password.
					_e.Cancel = string.IsNullOrEmpty(question.Rezult);
				};
				if (question.ShowDialog() == DialogResult.OK)
				{
					return EXPRO.BZ.BZ.CryptLoad(path, out Base, question.Rezult);
				}
				else
				{
					// On a cancelled prompt the out value is an empty base rather than null, and
					// the call reports failure.
					Base = new EXPRO.BZ.BZ();
					return false;
				}
			}
			else return EXPRO.BZ.BZ.Load(path, out Base);
		}
		/// <summary>
		/// Открытие базы знаний из файла
		/// </summary>
		/// <param name="path">
		/// путь к файлу с Базой Знаний
		/// </param>
		public bool OpenBase(string path)
		{
			try
			{
				KNBUpdater knbupd = new KNBUpdater();
				// The file is updated before the current base is closed, so this step runs even if
				// the user then keeps the old base.
				knbupd.Update(path);
					
				OpenBZ = false;
				if (!OpenBZ)
				{
					KNB = new EXPRO.BZ.BZ(null);
					EXPRO.BZ.BZ tmp;
					// LoadBase picks the plain or encrypted loader from the file extension and
					// asks for a password if needed.
					bool res = LoadBase(path, out tmp);
					KNB = tmp;
					// Setting true opens the editor on the loaded base. Setting false leaves no
					// editor, which leads to the message below.
					OpenBZ = res;	
					if (!OpenBZ) MessageBox.Show(lang.In("Can not open KNB"));
					else
					{
						fileknb=path;
						// Relative paths used by the base are resolved from the base's own folder.
						Directory.SetCurrentDirectory(new FileInfo(path).Directory.FullName);
					}
				}
			}
			catch (Exception)
			{
				// Any exception ends with no base open. If an editor was open, this goes through
				// its close prompt.
				OpenBZ = false;
			}

			
			// Если OpenBZ == true, т.е. Редактор Базы Знаний открыт,
			// и, следовательно, база была успешно прочитана,
			// return true; иначе - return false;
			return OpenBZ;
		}

		/// <summary>
		/// Открытие базы знаний из файла
		/// </summary>
		/// <param name="path">
		/// путь к файлу с Базой Знаний
		/// </param>
		public bool OpenBase(string path, string password)
		{
			try
			{
				OpenBZ = false;
				if (!OpenBZ)
				{
					KNB = new EXPRO.BZ.BZ(null);
					EXPRO.BZ.BZ tmp;
					// Same as OpenBase(path) but always decrypts with the given password, without
					// a prompt, an extension check or the update step.
					bool res = EXPRO.BZ.BZ.CryptLoad(path, out tmp, password);
					KNB = tmp;
					OpenBZ = res;
					
					if (!OpenBZ) MessageBox.Show(lang.In("Can not open KNB"));
					else
					{
						fileknb=path;
						Directory.SetCurrentDirectory(new FileInfo(path).Directory.FullName);
					}
				}
			}
			catch
			{
				OpenBZ = false;
			}
			
			// Если OpenBZ == true, т.е. Редактор Базы Знаний открыт,
			// и, следовательно, база была успешно прочитана,
			// return true; иначе - return false;
			return OpenBZ;
		}

		/// <summary>
		/// Открытие базы знаний из старого файла .knb EXPRO
		/// </summary>
		/// <param name="path">
		/// путь к файлу с Базой Знаний
		/// </param>
		public bool OpenUnknownBase(string path)
		{
			OpenBZ = false;
			if (!OpenBZ)
			{
				// fileknb and the working directory are set before the load, so they point at this
				// file even if loading fails.
				fileknb = path;
				KNB=new EXPRO.BZ.BZ(null);
				Directory.SetCurrentDirectory(new FileInfo(fileknb).Directory.FullName);
				try
				{
					// Tries the old format first. Only IncorrectVarException is caught here, and
					// its message is shown with the variable name; other exceptions propagate to
					// the caller.
					OpenBZ=KNB.LoadFromOldKNB(path);
				}
				catch
				(EXPRO.BZ.Variable.IncorrectVarException ex)
				{
					MessageBox.Show(lang.In(ex.Message)+": "+ex.NameVar);
				}
				if (!OpenBZ)
				{
					// Falls back to the current format, plain or encrypted by extension.
					EXPRO.BZ.BZ tmp = new EXPRO.BZ.BZ();
					bool res = LoadBase(path, out tmp);
					KNB = tmp;
					OpenBZ = res;    
				}
				if (!OpenBZ) MessageBox.Show(lang.In("Can not open KNB"));
			}

			// Если OpenBZ == true, т.е. Редактор Базы Знаний открыт,
			// и, следовательно, база была успешно прочитана,
			// return true; иначе - return false;
			return OpenBZ;
		}

		public bool OpenBaseInDirectory(string initialDirectory)
		{
			OpenBZ = false;
			if (!OpenBZ)
			{
				OpenFileDialog diag = new OpenFileDialog();
				diag.InitialDirectory = initialDirectory;
				// Three filters: 1 is current-format .knb, 2 is encrypted .cknb, and 3 is
				// old-format .knb. Filters 1 and 3 share an extension, so the chosen filter, not
				// the file name, selects the parser.
				diag.Filter = lang.In("doc XML")+" (*.KNB)|*.knb|"+lang.In("Crypt Base")+"(*.CKNB)|*.cknb|"+lang.In("old KNB")+" (*.KNB)|*.knb";
				diag.FileName="";
		
				if (diag.ShowDialog() == DialogResult.OK)
				{
					fileknb=diag.FileName;
					KNB=new EXPRO.BZ.BZ(null);
					
					// OpenBase routes again by extension through LoadBase, so filter 2 and filter
					// 1 share one path.
					if (diag.FilterIndex == 1 || diag.FilterIndex == 2) {
						return OpenBase(fileknb);
					} else 
					if (diag.FilterIndex == 3) // открываем старый KNB
					{
						try
						{
							OpenBZ=KNB.LoadFromOldKNB(fileknb);
						}
						catch
						(EXPRO.BZ.Variable.IncorrectVarException ex)
						{
							MessageBox.Show(lang.In(ex.Message)+": "+ex.NameVar);
							return false;
						}

					}
					// Also reached when the old-format loader returns false without throwing.
					if (!OpenBZ) MessageBox.Show(lang.In("Can not open KNB"));
				}
			}
			// If the user kept the current base in the close prompt, this returns true, because
			// that base is still open.
			return OpenBZ;
		}

		/// <summary>
		/// Открытие базы знаний из файла
		/// </summary>
		/// <returns>
		/// OpenBase==true - база открыта, необходимо показать
		/// окно редактора
		/// or
		/// OpenBase==false - база не открыта
		/// </returns>
		public bool OpenBase()
		{
			// OpenBase, OpenExample and OpenTests differ only in the folder where the file dialog
			// starts.
			return OpenBaseInDirectory(ExPROConfiguration.GetPathUserBases());
		}
		
		public bool OpenExample()
		{
			return OpenBaseInDirectory(ExPROConfiguration.GetPathKNB());
		}
		
		public bool OpenTests()
		{
			return OpenBaseInDirectory(ExPROConfiguration.GetPathTests());
		}

		/// <summary>
		/// Сохраняет файл с расширением .knb
		/// </summary>
		/// Имя для сохранения файла не выбирается с помощью диалога
		public void SaveBase()
		{
			if (OpenBZ)
			{
				// Shows the editor's base-information dialog before every save.
				ed.ShowKNBInfo();
				
				// A base with no password is written plainly. One with a password is re-encrypted
				// with it. Any error in either case, or a base that has never been saved, falls
				// through to the SaveAs dialog.
				if (fileknb!="" && String.IsNullOrEmpty(KNB.Password))
				{
					try
					{
						KNB.Save(fileknb); // сохранить базу
						// Tells the editor the base is now saved to this file.
						ed.SaveCh(fileknb);
					}
					catch
					{
						SaveAs();
					}
				} else if (fileknb!="") {
					try
					{
						KNB.CryptSave(fileknb, KNB.Password); // сохранить базу
						ed.SaveCh(fileknb);
					}
					catch
					{
						SaveAs();
					}
				} else {
					SaveAs();
				}
			}
		}

		/// <summary>
		/// Сохраняет редактируемую Базу Знаний в отдельный файл
		/// </summary>
		/// При этом вызывается диалоговое окно, в котором полльзователь
		/// указывает файл, в кот нобходимо сохранить базу.
		public void SaveAs()
		{
			if (OpenBZ) // Если открыта Рдактируемая База Знаний
			{
				// The base-information dialog is shown here too, so SaveBase falling through to
				// SaveAs shows it twice.
				ed.ShowKNBInfo();
				SaveFileDialog saveFile = new SaveFileDialog();

				saveFile.InitialDirectory = ExPROConfiguration.GetPathUserBases();
				saveFile.Filter = lang.In("doc XML")+"(*.KNB)|*.knb|"+lang.In("Crypt Base")+"(*.CKNB)|*.cknb";

				if (saveFile.ShowDialog() == DialogResult.OK)
				{
					// Filter index 1 saves plain. Any other index first asks for a password, which is
					// trimmed and must not be empty; a cancel writes nothing.
					QuestionForm question = new QuestionForm("ExPRO", lang.In("SetPassword"));
					question.ValidateText += delegate(object _sender, ValidateEventArgs _e) {
						_e.Cancel = string.IsNullOrEmpty(question.Rezult.Trim());
					};
					if (saveFile.FilterIndex != 1 && question.ShowDialog() != DialogResult.OK) return;
					// Creates the chosen file, or empties an existing one, before the base is
					// written into it.
					File.Create(saveFile.FileName).Close();
					// The chosen path becomes the base's file, so later SaveBase calls write there
					// without a dialog.
					fileknb=saveFile.FileName;
					if (saveFile.FilterIndex == 1)
					{
						KNB.Save(fileknb);
					} else {
						KNB.CryptSave(fileknb, question.Rezult.Trim());
					}
					ed.SaveCh(fileknb);
				}
			}
		}
		#endregion

		#region Run

		/// <summary>
		/// Запуск решателя
		/// </summary>
		public void Run()
		{
			// Clearing Expl raises ExplChanged, so listeners drop the previous explanation before
			// the new run.
			Expl=null;
			if(OpenBZ)
			{
				// The solver gets the editor's current base through the KNB getter, along with the
				// current explanation setting.
				Sol = new Solution(KNB, _crExpl);
				Sol.FormClosing+=new FormClosingEventHandler(Sol_FormClosing);
				// Running is raised before the window is shown, and the window is maximized only
				// after Show.
				OnRunning();
				Sol.MdiParent = MainForm.Instance;
				Sol.Show();
				Sol.WindowState = FormWindowState.Maximized;
			}
			else
			{
				// With no base open, the solver runs straight from a file without opening the
				// editor. A failed load shows nothing.
				OpenFileDialog diag=new OpenFileDialog();
				diag.InitialDirectory = ExPROConfiguration.GetPathUserBases();
				diag.Filter=lang.In("doc XML")+"(*.KNB)|*.knb|"+lang.In("Crypt Base")+"(*.CKNB)|*.cknb";
				if (diag.ShowDialog()==DialogResult.OK)
				{
					EXPRO.BZ.BZ kb=new EXPRO.BZ.BZ(null);
					if(LoadBase(diag.FileName, out kb)) 
					{
						fileknb = diag.FileName;
						// The working directory is moved to the base's folder, as when opening for
						// editing.
						Directory.SetCurrentDirectory(new FileInfo(diag.FileName).Directory.FullName);
						Sol = new Solution(kb, _crExpl);
						Sol.FormClosing+=new FormClosingEventHandler(Sol_FormClosing);
						OnRunning();
						
						Sol.MdiParent = MainForm.Instance;
						Sol.Show();
						Sol.WindowState = FormWindowState.Maximized;
					}
				}
			}
		}
		
		void Sol_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The explanation is taken while the solver form is still closing. Assigning Expl
			// raises ExplChanged.
			Expl = (sender as Solution).GetExplanation();
			Sol = null;
			OnSolutionClosed();
		}

		#endregion

		#region MeinMenu
		
		/// <summary>
		/// Закрытие активного окна редактора баз знаний
		/// </summary>
		public void CloseBase()
		{
			// Closes through the editor's closing handler, which may ask about saving and keep the
			// base open.
			OpenBZ=false;
		}
		
		/// <summary>
		/// обработчик нажатия клавиш
		/// </summary>
		/// <param name="e">
		/// Событие KeyArgs
		/// <para>F5 - запуск решателя</para>
		/// <para>F1 - помощь</para>
		/// ctrl Z, ctrl Y - undo, redo
		/// </param>
		public void KeyDown(KeyEventArgs e)
		{
			// F5 and F1 are checked without looking at modifier keys. Ctrl+Z and Ctrl+Y act only
			// when an editor is open.
			if (e.KeyCode == Keys.F5)
			{
				Run();
				return;
			}
			if (e.KeyCode == Keys.F1)
			{
				ShowHelp();
				return;
			}
			if (ed != null)
			{
				if (e.Control && e.KeyCode == Keys.Z)
				{
					ed.UndoKNB();
					return;
				}
				if (e.Control && e.KeyCode == Keys.Y)
				{
					ed.RedoKNB();
					return;
				}
			}
		}

		public void UndoKNB()
		{
			if (ed!=null) ed.UndoKNB();
		}

		public void RedoKNB()
		{
			if (ed!=null) ed.RedoKNB();
		}

		public void ShowExplanation()
		{
			// Checks the field directly. Without an explanation from a finished solver run,
			// nothing is shown.
			if (expl != null)
			{
				Explan ex = new Explan();
				ex.SetExplanation(Expl);
				ex.ShowDialog();
			}
		}
		
		/// <summary>
		/// Запуск файла помощи
		/// </summary>
		public void ShowHelp()
		{
			try {
				// The help file location comes from the Help key in the application settings. Any
				// failure to open it is shown as an information message.
				Help.ShowHelp(MainForm.Instance, System.Configuration.ConfigurationManager.AppSettings["Help"]);
			}
			catch(System.Exception ex) {
				MessageBox.Show(ex.Message, lang.In("Help"), MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

        

        public void ShowPageSetupDialog()
        {
            pageSetupDialog1.ShowDialog();
        }

        public void ShowPrintPreviewDialog()
        {
            printPreviewDialog1.ShowDialog();
        }

        public void ShowPrintDialog()
        {
            // Prints only when the dialog is confirmed. PrintPage then pages through the base
            // text.
            if (printDialog1.ShowDialog() == DialogResult.OK)
                printDocument1.Print();
        }
		
		public void Print()
		{
			printDocument1.Print();
		}

		private void pageSetupDialog1_HelpRequest(object sender, EventArgs e)
		{
			ShowHelp();
		}
		
		public void InitFont()
		{
			// Passes a font change on to whichever of the editor and solver windows are open.
			if (ed!=null) ed.InitFont();
			if (Sol!=null) Sol.InitFont();
		}
		
		#endregion

		#endregion
		#region Patterns doc
		public void CreatePatternDoc()
		{
			SaveFileDialog cd = new SaveFileDialog();
			cd.InitialDirectory = ExPROConfiguration.GetPathPatternsDoc();
			cd.Filter = lang.In("PatternsDocHTML")+"(*.htm)|*.htm";
			if (cd.ShowDialog() == DialogResult.OK) {
				// Creates an empty file first, so the pattern editor opens an existing file.
				File.Create(cd.FileName).Close();
				PatternDoc.EditDoc(cd.FileName);
			}
		}
		
		public void EditPatternDoc()
		{
			OpenFileDialog od = new OpenFileDialog();
			od.InitialDirectory = ExPROConfiguration.GetPathPatternsDoc();
			od.Filter = lang.In("PatternsDocHTML")+"(*.htm)|*.htm";
			if (od.ShowDialog() == DialogResult.OK)
				PatternDoc.EditDoc(od.FileName);
		}
		#endregion
		
		#region Завершённая документация
		public void CreateDoc() 
		{
			if (Expl != null) {

				// The document is built from the variables of the last solver explanation.
				CreateDoc cr = new CreateDoc(Expl.Variables);
				cr.ShowDialog();
			}
			else MessageBox.Show(lang.In("NotVariables"));
		}		
		#endregion

		#region Редактор
		
		public void NewRule()
		{
			// Each editor command below is forwarded only when both an editor and a base exist,
			// and otherwise does nothing.
			if (ed!= null && KNB != null) ed.NewRule();
		}
		
		public void NewVariable()
		{
			if (ed!= null && KNB != null) ed.NewVar();
		}
		
		public void AddTable()
		{
			if (ed != null && KNB != null) ed.NewTable();
		}
		
		public void NewClass()
		{
			if (ed != null && KNB != null) ed.NewClass();
		}

		public void NewFunction()
		{
			if (ed != null && KNB != null) ed.NewFunction();
		}
		
		public void NewModule()
		{
			if (ed != null && KNB != null) ed.NewSubBase();
		}
		
		public void NewDirectNetwork()
		{
			if (ed != null && KNB != null) ed.newNetwork(1);
		}
		
		public void Goals()
		{
			if (ed != null && KNB != null) ed.Goals();
		}

		/// <summary>
		/// Предварительный просмотр
		/// </summary>
		public void Preview()
		{
			if (ed != null && KNB != null) ed.Prev();
		}
		
		public void PreviewCodeFile()
		{
			if (ed != null && KNB != null) ed.PrevCode();
		}
		
		public void ShowScheme()
		{
			// Builds a scheme from the current base and shows it in a non-modal window.
			new FormSch(KNB.CreateScheme()).Show();
		}
		
		public void KNBInfo()
		{
			if (ed != null && KNB != null) ed.ShowKNBInfo();
		}

		#endregion

		public void OpenFile()
		{
			OpenFileDialog diag = new OpenFileDialog();
			diag.InitialDirectory = ExPROConfiguration.GetPathUserBases();
			// Each filter string is passed through the translator whole, extension patterns
			// included.
			diag.Filter = lang.In("All Files (*.*)|*.*|") +
							lang.In("DOC_Word|*.doc; *.xml; *.htm; *.html; *.mht; *.mhtml; *.dot; *.rtf; *.txt|") +
							lang.In("DOC_Excel|*.xls; *.xl; *.xlt; *.csv; *.txt|")+
							lang.In("Text Files (*.txt)|*.txt");
			if (diag.ShowDialog() == DialogResult.OK) {
				try {
					// The chosen filter index, not the file extension, decides the program that
					// opens the file: the shell default, Word, Excel or Notepad.
					if (diag.FilterIndex == 1) // all files
						Process.Start(diag.FileName);
					else
					if (diag.FilterIndex == 2) // DOC_Word 
						Process.Start("WINWORD", string.Format("\"{0}\"", diag.FileName));
					else
					if (diag.FilterIndex == 3) // DOC_Excel
						Process.Start("EXCEL", string.Format("\"{0}\"", diag.FileName));
					else
					if (diag.FilterIndex == 4) // Text Files
						Process.Start("notepad", diag.FileName);
					// The file is added to the recent-files settings only if launching did not
					// throw.
					ExPROConfiguration.Settings.NewOpenFile(diag.FileName);
				}catch(System.Exception ex) {MessageBox.Show(ex.Message, lang.In("Can not open file"));}
			}
		}
		
		public void EditorReTranslate()
		{
			if (ed != null) ed.ReTranslate();
		}
		
		public void AddBaseToGlobalStorage()
		{
			// Passing null lets the storage form start without a preset group.
			saveBaseToGlobalStorage(null);
		}
		
		public void AddBaseToGlobalStorage(GroupInfo refr)
		{
			saveBaseToGlobalStorage(refr);
		}
			
		public void SaveBaseToGlobalStorage()
		{
			MessageBox.Show("If You see this window say that to developers, please!");
			
			if (OpenBZ)
			{
				AddForm baseconf = new AddForm(KNB, fileknb);
				if (baseconf.ShowDialog() == DialogResult.OK)
				{
					if (baseconf.LastModule.PathToBase != null)
					{
						fileknb = baseconf.LastModule.PathToBase;
						SaveBase();
					}
				}
			}
		}
		
		private void saveBaseToGlobalStorage(GroupInfo refr)
		{
			if (OpenBZ)
			{
				AddForm baseconf;
				if (refr == null )
				{
					baseconf = new AddForm(KNB, fileknb);
				} else
				{
					// The group is passed on so the storage form starts with it.
					baseconf = new AddForm(KNB, fileknb, refr);
				}
				if (baseconf.ShowDialog() == DialogResult.OK)
				{
					if (baseconf.LastModule.PathToBase != null)
					{
						// The storage form reports where it placed the base. That path becomes the
						// working file, the base is saved there and recorded as recently opened.
						fileknb = baseconf.LastModule.PathToBase;
						SaveBase();
						ExPROConfiguration.Settings.NewOpenBase(fileknb);
					}
				}
			}
		}

		#region Events
		/// <summary>
		/// Each On method raises its event only when a handler is attached, always with this
		/// instance as sender and empty arguments.
		/// </summary>
		public event EventHandler CreateExplChanged;
		protected void OnCreateExplChanged() {
			if (CreateExplChanged != null) CreateExplChanged(this, new EventArgs());
		}
		
		public event EventHandler ExplChanged;
		protected void OnExplChanged() {
			if (ExplChanged != null) ExplChanged(this, new EventArgs());
		}
		
		public event EventHandler OpenBZChanged;
		protected void OnOpenBZChanged() {
			if (OpenBZChanged != null) OpenBZChanged(this, new EventArgs());
		}
		
		public event EventHandler EditorClosed;
		protected void OnEditorClosed() {
			if (EditorClosed != null) EditorClosed(this, new EventArgs());
		}
		
		public event EventHandler Running;
		protected void OnRunning() {
			if (Running != null) Running(this, new EventArgs());
		}
		
		public event EventHandler SolutionClosed;
		protected void OnSolutionClosed() {
			if (SolutionClosed != null) SolutionClosed(this, new EventArgs());
		}
		
		public event EventHandler GroupsChanged;
		protected void OnGroupsChanged() {
			if (GroupsChanged != null) GroupsChanged(this, new EventArgs());
		}
		#endregion
	}
}
