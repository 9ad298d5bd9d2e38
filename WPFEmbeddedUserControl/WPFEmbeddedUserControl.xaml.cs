/*
 * Hosts an AvalonEdit-based editor in a WPF user control and exposes editing actions to its host.
 * The constructor sets the font, C# highlighting, code completion and a formatter, installs brace
 * folding refreshed by a one-second timer, re-attaches the bracket highlighter on each caret move,
 * and wires a context menu and the find/replace manager. Most public methods forward to the
 * editor; AddComment and RemoveComment rewrite the selected text piece by piece.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media;
using System.Runtime.InteropServices;
using FindReplace;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.NRefactory.CSharp;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Folding;
namespace WPFEmbeddedUserControl
{
	/// <summary>
	/// Логика взаимодействия для WPFEmbeddedUserControl.xaml
	/// </summary>
	public partial class EmbeddedUserControl : UserControl
	{
		/// <summary>
		/// Resets the C runtime floating-point state through P/Invoke; the constructor calls it
		/// before InitializeComponent, and msvcr110.dll must be loadable at run time.
		/// </summary>
		[DllImport("msvcr110.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int _fpreset();
		public bool IsModified { get { return avaloneditor.IsModified; } }

		/// <summary>
		/// The path comes from the current working directory, not the assembly folder: name save
		/// gives the file save.png in the Images folder under that directory.
		/// </summary>
		private static Image LoadBitmap(string name)
		{
			Image br = new Image();
			br.Source = new BitmapImage(new Uri(Directory.GetCurrentDirectory() + @"\Images\" + name + ".png"));
			return br;
		}

		private FindReplaceMgr mFindReplaceDialog;
		private CSharpFormatter mFormatter;
		/// <summary>
		/// Shared between the constructor and the timer tick, which reuses the manager installed in
		/// the constructor.
		/// </summary>
		FoldingManager foldingManager;
		AbstractFoldingStrategy foldingStrategy;
		DispatcherTimer foldingUpdateTimer;
		public EmbeddedUserControl()
		{
			_fpreset();
			InitializeComponent();
			avaloneditor.FontFamily = new System.Windows.Media.FontFamily("Consolas");
			avaloneditor.FontSize = 13;
			avaloneditor.SyntaxHighlighting = HighlightingManager.Instance.GetDefinition("C#");
			avaloneditor.Completion = new ICSharpCode.CodeCompletion.CSharpCompletion(null);

			var options = FormattingOptionsFactory.CreateSharpDevelop();
			mFormatter = new CSharpFormatter(options);

			foldingStrategy = new BraceFoldingStrategy();
			if (foldingStrategy != null)
			{
				// The manager is installed once on the text area, then foldings are computed for
				// the initial document.
				if (foldingManager == null)
					foldingManager = FoldingManager.Install(avaloneditor.TextArea);
				foldingStrategy.UpdateFoldings(foldingManager, avaloneditor.Document);
			}
			else
			{
				if (foldingManager != null)
				{
					FoldingManager.Uninstall(foldingManager);
					foldingManager = null;
				}
			}
			// DispatcherTimer ticks on the UI thread, so the whole document is re-folded about
			// once a second without locking.
			foldingUpdateTimer = new DispatcherTimer();
			foldingUpdateTimer.Interval = TimeSpan.FromSeconds(1);
			foldingUpdateTimer.Tick += foldingUpdateTimer_Tick;
			foldingUpdateTimer.Start();
			avaloneditor.TextArea.Caret.PositionChanged += Caret_PositionChanged;
			#region Context Menu
			var contextMenu = new ContextMenu();

			MenuItem Copy = new MenuItem();
			MenuItem Cut = new MenuItem();
			MenuItem Paste = new MenuItem();
			MenuItem Undo = new MenuItem();
			MenuItem Redo = new MenuItem();
			MenuItem SelectAll = new MenuItem();

			Copy.Header = "Copy";
			Cut.Header = "Cut";
			Paste.Header = "Paste";
			Undo.Header = "Undo";
			Redo.Header = "Redo";
			SelectAll.Header = "SelectAll";

			Copy.Command = ApplicationCommands.Copy;
			Cut.Command = ApplicationCommands.Cut;
			Paste.Command = ApplicationCommands.Paste;
			Undo.Command = ApplicationCommands.Undo;
			Redo.Command = ApplicationCommands.Redo;
			SelectAll.Command = ApplicationCommands.SelectAll;
			// default menu items
			contextMenu.Items.Add(Undo);
			contextMenu.Items.Add(Redo);

			contextMenu.Items.Add(Copy);
			contextMenu.Items.Add(Cut);
			contextMenu.Items.Add(Paste);
			contextMenu.Items.Add(new Separator());
			contextMenu.Items.Add(SelectAll);
			avaloneditor.ContextMenu = contextMenu;
			#endregion
			mFindReplaceDialog = new FindReplaceMgr();
			// The adapter lets the find/replace manager drive this editor; adding its bindings to
			// the control makes the Find, Replace and FindNext gestures work while focus is inside
			// it.
			mFindReplaceDialog.CurrentEditor = new TextEditorAdapter(this.avaloneditor);
			mFindReplaceDialog.ShowSearchIn = false;
			CommandBindings.Add(mFindReplaceDialog.FindBinding);
			CommandBindings.Add(mFindReplaceDialog.ReplaceBinding);
			CommandBindings.Add(mFindReplaceDialog.FindNextBinding);
		}

		private void foldingUpdateTimer_Tick(object sender, EventArgs e)
		{
			if (foldingStrategy != null)
			{
				foldingStrategy.UpdateFoldings(foldingManager, avaloneditor.Document);
			}
		}

		void Caret_PositionChanged(object sender, EventArgs e)
		{
			// Clearing every background renderer stops highlighters piling up on each caret move,
			// and also removes any other renderer on the view; none is added while the document is
			// empty.
			avaloneditor.TextArea.TextView.BackgroundRenderers.Clear();
			if(avaloneditor.TextArea.Document.TextLength != 0)
			avaloneditor.TextArea.TextView.BackgroundRenderers.Add(new HighlightBracketBackgroundRenderer(avaloneditor));
		}
		public void OpenFile(string fileName)
		{
			avaloneditor.OpenFile(fileName);
		}
		public void Save(string fileName)
		{
			avaloneditor.Save(fileName);
		}
		public void SaveFile()
		{
			avaloneditor.SaveFile();
		}
		public void Formatter()
		{
			// Replaces the whole document text with the formatter's output for the current text.
			avaloneditor.Document.Text = mFormatter.Format(avaloneditor.Text);
		}
		public void Undo()
		{
			avaloneditor.Undo();
		}
		public void Redo()
		{
			avaloneditor.Redo();
		}
		public void AddAssembly(string fileName)
		{
			avaloneditor.Completion.AddAssembly(fileName);
		}
		public void ShowAsFind()
		{
			// The current selection seeds the search text before the dialog opens.
			mFindReplaceDialog.TextToFind = avaloneditor.SelectedText;
			mFindReplaceDialog.ShowAsFind();
		}
		public void ShowAsReplace()
		{
			mFindReplaceDialog.TextToFind = avaloneditor.SelectedText;
			mFindReplaceDialog.ShowAsReplace();
		}
		public void FindNext()
		{
			mFindReplaceDialog.FindNext(false);
		}
		public void Cut()
		{
			avaloneditor.Cut();
		}
		public void Copy()
		{
			avaloneditor.Copy();
		}
		public void Paste()
		{
			avaloneditor.Paste();
		}
		public void SelectAll()
		{
			avaloneditor.SelectAll();
		}
		public void SetCursor(int line, int col)
		{
			// line and col are 1-based; an empty selection at the offset moves the caret there.
			int offset = avaloneditor.Document.GetOffset(line, col);
			avaloneditor.Select(offset, 0);
			avaloneditor.ScrollToLine(line);
			avaloneditor.Focus();
		}

		public void AddComment()
		{
			// Splitting on '\n' leaves any '\r' at the end of its piece, so rejoining with '\n'
			// keeps CRLF endings: a CRLF b becomes //a CRLF //b. An empty selection gives one
			// empty piece, so // is inserted at the caret.
			List<string> mListLine = new List<string>(avaloneditor.SelectedText.Split('\n'));
			for (int i = 0; i < mListLine.Count; i++)
			{
				mListLine[i] = "//" + mListLine[i];
			}
			avaloneditor.Document.Remove(avaloneditor.SelectionStart, avaloneditor.SelectionLength);
			avaloneditor.Document.Insert(avaloneditor.SelectionStart, String.Join("\n", mListLine));
		}
		public void RemoveComment()
		{
			// IndexOf finds the first //, which the TrimStart check makes the leading one; pieces
			// without it stay unchanged.
			List<string> mListLine = new List<string>(avaloneditor.SelectedText.Split('\n'));
			for (int i = 0; i < mListLine.Count; i++)
			{
				// Removes only the leading "//" of the piece, after any indentation.
				if (mListLine[i].TrimStart().StartsWith("//"))
					mListLine[i] = mListLine[i].Remove(mListLine[i].IndexOf("//"), 2);
			}
			avaloneditor.Document.Remove(avaloneditor.SelectionStart, avaloneditor.SelectionLength);
			avaloneditor.Document.Insert(avaloneditor.SelectionStart, String.Join("\n", mListLine));
		}
	}
}
