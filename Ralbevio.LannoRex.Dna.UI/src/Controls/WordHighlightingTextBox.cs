/*
 * A text box that shows a piece of text with one word in it framed by HighlightBorderBrush, as the
 * spell check dialog shows the sentence around a misspelling. SetText gives the text and the
 * word's offset and length. Edits move and resize the word as the user types: edits before it
 * shift it, edits touching it change it and raise CurrentWordChanged, and CurrentWord reads the
 * word's present text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	public class WordHighlightingTextBox : TextBox
	{
		public static readonly DependencyProperty HighlightBorderBrushProperty = DependencyProperty.Register(
			"HighlightBorderBrush", typeof(Brush), typeof(WordHighlightingTextBox),
			new FrameworkPropertyMetadata(Brushes.Red, FrameworkPropertyMetadataOptions.AffectsRender, OnHighlightBorderBrushChanged));

		private int mWordStart;
		private int mWordLength;
		private bool mSettingText;
		private HighlightAdorner mAdorner;

		public WordHighlightingTextBox()
		{
			TextWrapping = TextWrapping.Wrap;
			AcceptsReturn = false;
			Loaded += delegate { ensureAdorner(); };
			LayoutUpdated += delegate { invalidateHighlight(); };
			AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(delegate { invalidateHighlight(); }));
		}

		public Brush HighlightBorderBrush
		{
			get { return (Brush)GetValue(HighlightBorderBrushProperty); }
			set { SetValue(HighlightBorderBrushProperty, value); }
		}

		/// <summary>
		/// The present text of the highlighted word.
		/// </summary>
		public string CurrentWord
		{
			get
			{
				string text = Text ?? string.Empty;
				int start = Math.Min(Math.Max(mWordStart, 0), text.Length);
				int length = Math.Min(Math.Max(mWordLength, 0), text.Length - start);
				return text.Substring(start, length);
			}
		}

		/// <summary>
		/// Raised when an edit changes the highlighted word.
		/// </summary>
		public event EventHandler CurrentWordChanged;

		/// <summary>
		/// Shows the text with the word at the given offset and length highlighted; raises no
		/// CurrentWordChanged.
		/// </summary>
		public void SetText(string text, int wordStart, int wordLength)
		{
			mSettingText = true;
			try
			{
				Text = text;
			}
			finally
			{
				mSettingText = false;
			}
			mWordStart = wordStart;
			mWordLength = wordLength;
			invalidateHighlight();
		}

		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			base.OnTextChanged(e);
			if (mSettingText)
			{
				return;
			}
			bool wordChanged = false;
			foreach (TextChange change in e.Changes)
			{
				int wordEnd = mWordStart + mWordLength;
				int changeEnd = change.Offset + change.RemovedLength;
				if (changeEnd < mWordStart || (changeEnd == mWordStart && change.RemovedLength > 0 && change.AddedLength == 0 && change.Offset < mWordStart))
				{
					// Entirely before the word: the word moves.
					mWordStart += change.AddedLength - change.RemovedLength;
				}
				else if (change.Offset > wordEnd)
				{
					// Entirely after the word: nothing to do.
				}
				else
				{
					// Touches the word: it takes in the edit.
					int newStart = Math.Min(mWordStart, change.Offset);
					int newEnd = Math.Max(wordEnd, changeEnd) - change.RemovedLength + change.AddedLength;
					mWordStart = newStart;
					mWordLength = Math.Max(newEnd - newStart, 0);
					wordChanged = true;
				}
			}
			invalidateHighlight();
			if (wordChanged)
			{
				EventHandler handler = CurrentWordChanged;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			}
		}

		private static void OnHighlightBorderBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((WordHighlightingTextBox)d).invalidateHighlight();
		}

		private void ensureAdorner()
		{
			if (mAdorner == null)
			{
				AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
				if (layer != null)
				{
					mAdorner = new HighlightAdorner(this);
					layer.Add(mAdorner);
				}
			}
		}

		private void invalidateHighlight()
		{
			if (mAdorner != null)
			{
				mAdorner.InvalidateVisual();
			}
		}

		/// <summary>
		/// Draws the frame around the word's characters, line by line.
		/// </summary>
		private class HighlightAdorner : Adorner
		{
			private readonly WordHighlightingTextBox mOwner;

			public HighlightAdorner(WordHighlightingTextBox owner) : base(owner)
			{
				mOwner = owner;
				IsHitTestVisible = false;
			}

			protected override void OnRender(DrawingContext drawingContext)
			{
				string text = mOwner.Text ?? string.Empty;
				int start = Math.Max(mOwner.mWordStart, 0);
				int end = Math.Min(start + Math.Max(mOwner.mWordLength, 0), text.Length);
				if (start >= end || mOwner.HighlightBorderBrush == null)
				{
					return;
				}
				Pen pen = new Pen(mOwner.HighlightBorderBrush, 1);
				Rect line = Rect.Empty;
				for (int i = start; i < end; i++)
				{
					Rect leading = mOwner.GetRectFromCharacterIndex(i);
					Rect trailing = mOwner.GetRectFromCharacterIndex(i, true);
					if (leading.IsEmpty || trailing.IsEmpty)
					{
						continue;
					}
					Rect character = new Rect(leading.TopLeft, trailing.BottomRight);
					if (!line.IsEmpty && Math.Abs(character.Top - line.Top) > 0.5)
					{
						drawingContext.DrawRectangle(null, pen, line);
						line = Rect.Empty;
					}
					line.Union(character);
				}
				if (!line.IsEmpty)
				{
					drawingContext.DrawRectangle(null, pen, line);
				}
			}
		}
	}
}
