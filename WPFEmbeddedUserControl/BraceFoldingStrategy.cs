/*
 * Folds each pair of matching brace characters that spans more than one line, using one pass over
 * the text with a stack of opening-brace offsets; the brace characters can be changed through the
 * two properties.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.NRefactory.Editor;
namespace WPFEmbeddedUserControl
{
	public class BraceFoldingStrategy : AbstractFoldingStrategy
	{
		public BraceFoldingStrategy()
		{
			this.OpeningBrace = '{';
			this.ClosingBrace = '}';
		}
		public override IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset)
		{
			// Always reports -1, so no error offset is passed to the manager.
			firstErrorOffset = -1;
			return CreateNewFoldings(document);
		}
		public IEnumerable<NewFolding> CreateNewFoldings(ITextSource document)
		{
			List<NewFolding> list = new List<NewFolding>();
			Stack<int> stack = new Stack<int>();
			int lastNewLineOffset = 0;
			char openingBrace = this.OpeningBrace;
			char closingBrace = this.ClosingBrace;
			for (int i = 0; i < document.TextLength; i++)
			{
				char c = document.GetCharAt(i);
				if (c == openingBrace)
				{
					stack.Push(i);
				}
				else if (c == closingBrace && stack.Count > 0)
				{
					// A closing brace met with an empty stack is skipped, and an opening brace
					// never closed stays on the stack and folds nothing.
					int startOffset = stack.Pop();
					// Only a pair whose opening brace lies before the latest line start folds: in
					// the text a{ newline }, the newline sets lastNewLineOffset to 3, so the brace
					// at 1 gives a folding from 1 to 4.
					if (startOffset < lastNewLineOffset)
					{
						list.Add(new NewFolding(startOffset, i + 1));
					}
				}
				else if (c == '\n' || c == '\r')
				{
					lastNewLineOffset = i + 1;
				}
			}
			// Inner pairs close first, so the list is built in end-offset order and must be
			// re-sorted by start offset.
			list.Sort((NewFolding a, NewFolding b) => a.StartOffset.CompareTo(b.StartOffset));
			return list;
		}
		public char OpeningBrace
		{
			get;
			set;
		}
		public char ClosingBrace
		{
			get;
			set;
		}
	}
}
