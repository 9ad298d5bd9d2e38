/*
 * Highlights the bracket at the caret and its matching partner with translucent rectangles. Each
 * Draw calls FillPList, which pushes the caret bracket onto the shared CoordBrackets stack and
 * lets FindBracket scan lines forward or backward, pushing and popping brackets until the stack
 * empties on the partner; the pair's viewport positions land in PList for Draw to paint. Both
 * collections are cleared and rebuilt on every draw.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit;
namespace WPFEmbeddedUserControl
{
	internal class HighlightBracketBackgroundRenderer : IBackgroundRenderer
	{
		private TextEditor _editor;
		private char[] ArrayBrackets = new char[] { '(', ')', '{', '}', '[', ']' };
		private char[] ArrayOpenBrackets = new char[] { '(', '{', '[' };
		private char[] ArrayCloseBrackets = new char[] { ')', '}', ']' };
		private const int cNotFound = -1;
		private List<Point> PList = new List<Point>();
		/// <summary>
		/// Brackets pending during a search; a match is recorded only when popping leaves it empty.
		/// </summary>
		private Stack<PointBracket> CoordBrackets = new Stack<PointBracket>();
		public HighlightBracketBackgroundRenderer(TextEditor editor)
		{
			this._editor = editor;
		}
		public KnownLayer Layer
		{
			get
			{
				return KnownLayer.Caret;
			}
		}
		public void Draw(TextView textView, DrawingContext drawingContext)
		{
			FillPList();
			if (PList.Count == 0)
				return;
			for (int i = 0; i < PList.Count; i++)
			{
				Rect r = RectCreate(PList[i]);
				drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(64, 0, 0, 255)), null, r); 
			}
		}
		private Rect RectCreate(Point p)
		{
			// Each rectangle starts at the line top, is 8 units wide and as tall as the caret.
			double height = this._editor.TextArea.Caret.CalculateCaretRectangle().Height;
			Rect rect = new Rect(p.X, p.Y, 8, height);
			return rect;
		}
		private Point GetPosition(int Line, int Column)
		{
			// Subtracting the scroll offset turns visual document coordinates into the viewport
			// coordinates the drawing context uses; TextViewPosition columns are 1-based.
			Point p = this._editor.TextArea.TextView.GetVisualPosition(new ICSharpCode.AvalonEdit.TextViewPosition(Line, Column), VisualYPosition.LineTop) - this._editor.TextArea.TextView.ScrollOffset;
			return p;
		}
		private void FillPList()
		{
			PList.Clear();
			CoordBrackets.Clear();
			int Line = _editor.TextArea.Caret.Position.Line;
			int Column = _editor.TextArea.Caret.Position.Column;
			int offset = _editor.Document.GetOffset(Line, Column);
			char Bracket;
			// If reading one character at the caret offset throws, as at the document end, the
			// character before the caret is used and Column moves left to match it.
			try
			{
				Bracket = _editor.Document.GetText(offset, 1)[0];
			}
			catch
			{
				Bracket = _editor.Document.GetText(offset - 1, 1)[0];
				--Column;
			}
			if (Array.IndexOf(ArrayBrackets, Bracket) > cNotFound)
			{
				CoordBrackets.Push(new PointBracket(Bracket, GetTypeBracket(Bracket), GetPosition(Line, Column)));
				// Searches for the partner: a ')' at the caret starts a backward search for '(', a
				// '(' a forward search for ')'.
				FindBracket(GetReverseBracket(Bracket), Line, Column);
			}
		}
		private TypeBracket GetTypeBracket(char Symbol)
		{
			if (Symbol == ArrayBrackets[0] || Symbol == ArrayBrackets[1])
				return TypeBracket.CircleBracket;
			else if (Symbol == ArrayBrackets[2] || Symbol == ArrayBrackets[3])
				return TypeBracket.FigureBracket;
			else if (Symbol == ArrayBrackets[4] || Symbol == ArrayBrackets[5])
				return TypeBracket.SquareBracket;
			else
				return TypeBracket.NotBracket;
		}
		/// <summary>
		/// Any other character gives '\0', which FindBracket ignores because it is in neither
		/// array.
		/// </summary>
		private char GetReverseBracket(char Bracket)
		{
			switch (Bracket)
			{
				case '(': return ')';
				case '{': return '}';
				case '[': return ']';
				case ')': return '(';
				case '}': return '{';
				case ']': return '[';
			}
			return '\0';
		}

		private void FindOpenBracket(char Bracket, int Line, int Column)
		{
			bool PListAdd = false;
			bool lf = false;
			PointBracket pb = null;
			int IndexBracket = Array.IndexOf(ArrayOpenBrackets, Bracket);
			if (IndexBracket == cNotFound)
				return;
			for (int numberLine = Line; numberLine > 0;--numberLine)
			{
				DocumentLine l = _editor.TextArea.TextView.Document.GetLineByNumber(numberLine);
				string str = _editor.Document.GetText(l);
				int nStart = str.Length - 1;
				// Column is 1-based, so the caret bracket is at index Column - 1 and the scan
				// starts just left of it; at column 1 nothing is left of it on its line.
				if (numberLine == Line)
					nStart = Column - 2;
				if (nStart < 0)
					continue;
				if (str.Length == 0)
					continue;
				// A one-character line is skipped when its only character is the bracket on top of
				// the stack at column 1.
				if (str.Length == 1)
					if (CoordBrackets.Count != 0)
					{
						pb = CoordBrackets.Peek();
						if (pb.Symbol == str[0] && pb.P == GetPosition(numberLine, 1))
							continue;
					}

				// Example: the caret on the last ')' of (a(b)) at column 6 pushes it; index 4
				// pushes the inner ')'; the '(' at index 2 pops that with one entry left, so
				// nothing is recorded; the '(' at index 0 pops the caret bracket, empties the
				// stack and records columns 6 and 1.
				for (int posSymbol = nStart; posSymbol >= 0;--posSymbol)
				{
					char ch = str[posSymbol];
					if (Array.IndexOf(ArrayOpenBrackets, ch) > cNotFound)
					{
						if (CoordBrackets.Count != 0)
						{
							pb = CoordBrackets.Pop();
							// A popped entry that does not pair with ch, or that leaves other
							// entries behind, is dropped, not pushed back.
							if (pb.TB == GetTypeBracket(ch) && !(ch == pb.Symbol))
								if (CoordBrackets.Count == 0)
								{
									PList.Add(pb.P);
									PList.Add(GetPosition(numberLine, posSymbol + 1));
									PListAdd = true;
									break;
								}
						}
						else
							CoordBrackets.Push(new PointBracket(ch, GetTypeBracket(ch), GetPosition(numberLine, posSymbol + 1)));
					}
					else if (Array.IndexOf(ArrayCloseBrackets, ch) > cNotFound)
					{
						CoordBrackets.Push(new PointBracket(ch, GetTypeBracket(ch), GetPosition(numberLine, posSymbol + 1)));
					}
					else if (ch == '\n' || ch == '\r')
					{
						lf = true;
					}
				}
				// The inner break leaves only the current line; PListAdd also ends the line loop
				// unless lf was set.
				if (lf)
				{ }
				else if (PListAdd)
					break;
			}
		}
		private void FindCloseBracket(char Bracket, int Line, int Column)
		{
			bool PListAdd = false;
			bool lf = false;
			PointBracket pb = null;
			int IndexBracket = Array.IndexOf(ArrayCloseBrackets, Bracket);
			if (IndexBracket == cNotFound)
				return;
			for (int numberLine = Line; numberLine < _editor.Document.LineCount + 1;++ numberLine)
			{
				DocumentLine l = _editor.TextArea.TextView.Document.GetLineByNumber(numberLine);
				string str = _editor.Document.GetText(l);
				int nStart = 0;
				// nStart takes Column before the decrement; since the caret bracket sits at index
				// Column - 1, scanning starts just right of it, e.g. a '(' at column 2 starts the
				// scan at index 2.
				if (numberLine == Line)
					nStart = Column--;
				if (str.Length == 0)
					continue;
				for (int posSymbol = nStart; posSymbol < str.Length; ++posSymbol)
				{
					char ch = str[posSymbol];
					if (Array.IndexOf(ArrayOpenBrackets, ch) > cNotFound)
					{
						CoordBrackets.Push(new PointBracket(ch, GetTypeBracket(ch), GetPosition(numberLine, posSymbol + 1)));
					}
					else if (Array.IndexOf(ArrayCloseBrackets, ch) > cNotFound)
					{
						if (CoordBrackets.Count != 0)
						{
							pb = CoordBrackets.Pop();
							if (pb.TB == GetTypeBracket(ch) && !(ch == pb.Symbol))
								if (CoordBrackets.Count == 0)
								{
									PList.Add(pb.P);
									PList.Add(GetPosition(numberLine, posSymbol + 1));
									PListAdd = true;
									break;
								}
						}
						else
							CoordBrackets.Push(new PointBracket(ch, GetTypeBracket(ch), GetPosition(numberLine, posSymbol + 1)));
					}
					else if (ch == '\n' || ch == '\r')
					{
						lf = true;
					}
				}
				if (lf)
				{ }
				else if (PListAdd)
					break;
			}
		}
		private void FindBracket(char Bracket, int Line, int Column)
		{
			// Bracket is the partner being looked for, so a closing one means a forward search.
			if (Array.IndexOf(ArrayCloseBrackets, Bracket) > cNotFound)
				FindCloseBracket(Bracket, Line, Column);
			else if (Array.IndexOf(ArrayOpenBrackets, Bracket) > cNotFound)
				FindOpenBracket(Bracket, Line, Column);
		}
	}
	public enum TypeBracket
	{
		NotBracket,
		CircleBracket,
		FigureBracket,
		SquareBracket
	}
	class PointBracket
	{
		public char Symbol
		{
			get;
			
		}
		public TypeBracket TB
		{
			get;
		}
		public Point P
		{
			get;
		}
		public PointBracket(char symbol, TypeBracket typebracket, Point point)
		{
			Symbol = symbol;
			TB = typebracket;
			P = point;
		}
	}
}
