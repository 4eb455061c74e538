/*
 * Stand-in for FirstFloor.Documents.TextRange and TextSelection: a stretch of fixed-document text
 * between two TextPointers. TextSelection is the viewer's live selection: it carries the selected
 * text and raises PropertyChanged for Start, End and Text when it is set or cleared. An empty
 * selection is a range with equal ends (where the selection began, or the start of the page in
 * view), never one without ends.
 */
using System.ComponentModel;

namespace FirstFloor.Documents
{
	/// <summary>The text between two positions of a fixed document.</summary>
	public class TextRange
	{
		public TextRange(TextPointer start, TextPointer end)
		{
			Start = start;
			End = end;
		}

		public TextPointer Start { get; protected set; }

		public TextPointer End { get; protected set; }

		/// <summary>True when the range holds no text (no ends, or both ends at one position).</summary>
		public bool IsEmpty
		{
			get { return Start == null || End == null || Start == End; }
		}

		/// <summary>True when the position lies between the range's ends (inclusive start, exclusive end).</summary>
		public bool Contains(TextPointer position)
		{
			if (IsEmpty || position == null) return false;
			TextPointer first = Start < End ? Start : End;
			TextPointer last = Start < End ? End : Start;
			return !(position < first) && position < last;
		}
	}

	/// <summary>The selection of a document viewer.</summary>
	public class TextSelection : TextRange, INotifyPropertyChanged
	{
		private string mText = string.Empty;

		public TextSelection() : base(new TextPointer(1, 0), new TextPointer(1, 0))
		{
		}

		/// <summary>The selected text; empty when nothing is selected.</summary>
		public string Text
		{
			get { return mText; }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Selects the text between two positions.</summary>
		public void Select(TextPointer start, TextPointer end, string text)
		{
			Start = start;
			End = end;
			mText = text ?? string.Empty;
			OnPropertyChanged("Start");
			OnPropertyChanged("End");
			OnPropertyChanged("Text");
		}

		/// <summary>Clears the selection, leaving both ends where it began.</summary>
		public void Unselect()
		{
			Select(Start, Start, string.Empty);
		}

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
