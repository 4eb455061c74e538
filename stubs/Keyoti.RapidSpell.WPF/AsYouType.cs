/*
 * Stand-in for the Keyoti RapidSpell as-you-type checker (RapidSpellAsYouType) and the bases the
 * program derives from to hook it to WPF text boxes: the text-box interfaces IAYTTextBox and
 * ISpellCheckableTextComponent, TextBoxUtilityAdapter (which holds the underline list and paints
 * it), Underline, and TextBoxAdorner (the WPF adorner the underlines are drawn on). The checker
 * rechecks the text box on every change, keeps one Underline per flagged word, applies the
 * autocorrect map when a word is ended by a space or punctuation, and offers suggestions, "ignore
 * all", "add to dictionary" and "remove duplicate" as menu items for the word at the caret.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media;
using Forms = System.Windows.Forms;

namespace Keyoti.RapidSpell
{
	/// <summary>The editing side of a text component the checker works on.</summary>
	public interface ISpellCheckableTextComponent
	{
		string Text { get; set; }
		int SelectionStart { get; set; }
		int SelectionLength { get; set; }
		string SelectedText { get; set; }
		bool ReadOnly { get; }
		bool Enabled { get; }
	}

	/// <summary>A text box as the as-you-type checker sees it.</summary>
	public interface IAYTTextBox : ISpellCheckableTextComponent
	{
		/// <summary>The utility adapter that keeps and paints this box's underlines.</summary>
		TextBoxUtilityAdapter GetTBU();

		event EventHandler TextChanged;
		event Forms.KeyPressEventHandler KeyPress;
		event EventHandler Disposed;
	}

	/// <summary>How misspelt words are underlined.</summary>
	public enum UnderlineStyle
	{
		Wavy,
		DotDot,
		Line
	}

	/// <summary>One underlined word of a text box (end exclusive).</summary>
	public class Underline
	{
		public Underline(int start, int end, int reason)
		{
			Start = start;
			End = end;
			Reason = reason;
		}

		public int Start { get; set; }
		public int End { get; set; }
		public int Reason { get; private set; }

		/// <summary>A hidden underline is kept but not drawn.</summary>
		public bool Hidden { get; set; }
	}

	/// <summary>Keeps the underlines of one text box and paints them.</summary>
	public class TextBoxUtilityAdapter
	{
		/// <summary>The underlines to draw, in text order.</summary>
		protected ArrayList underlines = new ArrayList();

		public TextBoxUtilityAdapter(IAYTTextBox textBox)
		{
			TextBox = textBox;
		}

		public IAYTTextBox TextBox { get; private set; }

		internal ArrayList UnderlineList
		{
			get { return underlines; }
		}

		/// <summary>Repaints the underlines; <paramref name="refreshTextBox"/> also redraws the box.</summary>
		public virtual void FullPaint(bool refreshTextBox)
		{
			prePaint();
			paint();
		}

		/// <summary>Called before painting.</summary>
		protected virtual void prePaint()
		{
		}

		/// <summary>Draws the underlines.</summary>
		protected virtual void paint()
		{
		}

		internal void Paint()
		{
			prePaint();
			paint();
		}
	}

	/// <summary>
	/// The adorner the underlines of a WPF text box are drawn on. It redraws when the box scrolls,
	/// resizes or changes, until Unhook.
	/// </summary>
	public class TextBoxAdorner : Adorner
	{
		private readonly System.Windows.Controls.TextBox mTextBox;
		private bool mHooked;

		public TextBoxAdorner(System.Windows.Controls.TextBox textBox)
			: base(textBox)
		{
			mTextBox = textBox;
			IsHitTestVisible = false;
			mTextBox.TextChanged += textBox_Changed;
			mTextBox.SizeChanged += textBox_Changed;
			mTextBox.AddHandler(System.Windows.Controls.ScrollViewer.ScrollChangedEvent, new System.Windows.RoutedEventHandler(textBox_Changed));
			mHooked = true;
		}

		/// <summary>Redraws the adorner.</summary>
		public void Refresh()
		{
			InvalidateVisual();
		}

		/// <summary>Stops following the text box.</summary>
		public void Unhook()
		{
			if (mHooked)
			{
				mTextBox.TextChanged -= textBox_Changed;
				mTextBox.SizeChanged -= textBox_Changed;
				mTextBox.RemoveHandler(System.Windows.Controls.ScrollViewer.ScrollChangedEvent, new System.Windows.RoutedEventHandler(textBox_Changed));
				mHooked = false;
			}
		}

		private void textBox_Changed(object sender, EventArgs e)
		{
			InvalidateVisual();
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			RenderCore(drawingContext);
		}

		/// <summary>Draws the underlines; the base draws nothing.</summary>
		protected virtual void RenderCore(DrawingContext drawingContext)
		{
		}
	}

	/// <summary>Options of the as-you-type checker.</summary>
	public class AYTOptions
	{
		private readonly RapidSpellAsYouType mOwner;

		internal AYTOptions(RapidSpellAsYouType owner)
		{
			mOwner = owner;
			Enabled = true;
		}

		/// <summary>The user dictionary of the checker's engine.</summary>
		public UserDictionary UserDictionary
		{
			get { return mOwner.RapidSpellChecker.userDictionary; }
			set { mOwner.RapidSpellChecker.userDictionary = value; }
		}

		/// <summary>Whether the options entry of the menu is offered.</summary>
		public bool Enabled { get; set; }
	}

	/// <summary>Checks a text box while the user types.</summary>
	public class RapidSpellAsYouType : Component
	{
		private RapidSpellChecker mChecker = new RapidSpellChecker();
		private IAYTTextBox mTextComponent;
		private bool mCheckAsYouType;
		private bool mHooked;
		private Hashtable mAutoCorrectionMap;

		public RapidSpellAsYouType()
		{
			Options = new AYTOptions(this);
			CheckDisabledTextBoxes = true;
			CheckReadOnlyTextBoxes = true;
			IncludeUserDictionaryInSuggestions = true;
			ShowSuggestionsContextMenu = true;
			UnderlineStyle = UnderlineStyle.Wavy;
			AddMenuText = "Add";
			IgnoreAllMenuText = "Ignore All";
			RemoveDuplicateWordText = "Remove duplicate word";
			mAutoCorrectionMap = BuiltInAutoCorrections();
		}

		#region Engine and its options

		/// <summary>The engine that does the checking; it carries the checking options.</summary>
		public RapidSpellChecker RapidSpellChecker
		{
			get { return mChecker; }
			set { mChecker = value ?? new RapidSpellChecker(); }
		}

		public AYTOptions Options { get; private set; }

		public string DictFilePath
		{
			get { return mChecker.DictFilePath; }
			set { mChecker.DictFilePath = value; }
		}

		public LanguageType LanguageParser
		{
			get { return mChecker.LanguageParser; }
			set { mChecker.LanguageParser = value; }
		}

		public bool CheckCompoundWords
		{
			get { return mChecker.CheckCompoundWords; }
			set { mChecker.CheckCompoundWords = value; }
		}

		public bool FindCapitalizedSuggestions
		{
			get { return mChecker.FindCapitalizedSuggestions; }
			set { mChecker.FindCapitalizedSuggestions = value; }
		}

		public bool IgnoreXML
		{
			get { return mChecker.IgnoreXML; }
			set { mChecker.IgnoreXML = value; }
		}

		public bool LookIntoHyphenatedText
		{
			get { return mChecker.LookIntoHyphenatedText; }
			set { mChecker.LookIntoHyphenatedText = value; }
		}

		public bool SuggestSplitWords
		{
			get { return mChecker.SuggestSplitWords; }
			set { mChecker.SuggestSplitWords = value; }
		}

		public bool WarnDuplicates
		{
			get { return mChecker.WarnDuplicates; }
			set { mChecker.WarnDuplicates = value; }
		}

		public bool AllowAnyCase
		{
			get { return mChecker.AllowAnyCase; }
			set { mChecker.AllowAnyCase = value; }
		}

		public bool AllowMixedCase
		{
			get { return mChecker.AllowMixedCase; }
			set { mChecker.AllowMixedCase = value; }
		}

		public bool IgnoreCapitalizedWords
		{
			get { return mChecker.GetIgnoreCapitalizedWords(); }
			set { mChecker.SetIgnoreCapitalizedWords(value); }
		}

		public bool IgnoreURLsAndEmailAddresses
		{
			get { return mChecker.IgnoreURLsAndEmailAddresses; }
			set { mChecker.IgnoreURLsAndEmailAddresses = value; }
		}

		public bool IgnoreWordsWithDigits
		{
			get { return mChecker.IgnoreWordsWithDigits; }
			set { mChecker.IgnoreWordsWithDigits = value; }
		}

		public bool IncludeUserDictionaryInSuggestions
		{
			get { return mChecker.GetIncludeUserDictionaryInSuggestions(); }
			set { mChecker.SetIncludeUserDictionaryInSuggestions(value); }
		}

		#endregion

		#region As-you-type options

		public bool CheckDisabledTextBoxes { get; set; }
		public bool CheckReadOnlyTextBoxes { get; set; }
		public bool V2Parser { get; set; }
		public bool ShowSuggestionsContextMenu { get; set; }
		public UnderlineStyle UnderlineStyle { get; set; }
		public string AddMenuText { get; set; }
		public string IgnoreAllMenuText { get; set; }
		public string RemoveDuplicateWordText { get; set; }

		/// <summary>Whether a word in the autocorrect map is replaced once it is typed.</summary>
		public bool AutoCorrectEnabled { get; set; }

		/// <summary>Misspelling to correction; starts with a built-in list of common typing slips.</summary>
		public Hashtable AutoCorrectionMap
		{
			get { return mAutoCorrectionMap; }
			set { mAutoCorrectionMap = value ?? new Hashtable(); }
		}

		#endregion

		#region Text component

		/// <summary>The text box being checked.</summary>
		public IAYTTextBox TextComponent
		{
			get { return mTextComponent; }
			set
			{
				if (mTextComponent == value)
					return;
				unhook();
				mTextComponent = value;
				if (mCheckAsYouType)
				{
					hook();
					ForceCheckAll();
				}
			}
		}

		/// <summary>Stops checking <paramref name="textComponent"/> and clears its underlines.</summary>
		public void RemoveTextComponent(IAYTTextBox textComponent)
		{
			if (textComponent != null && textComponent == mTextComponent)
			{
				ClearAllHighlights();
				unhook();
				mTextComponent = null;
			}
		}

		/// <summary>Switches checking while typing on and off.</summary>
		public bool CheckAsYouType
		{
			get { return mCheckAsYouType; }
			set
			{
				if (mCheckAsYouType == value)
					return;
				mCheckAsYouType = value;
				if (value)
					hook();
				else
					unhook();
			}
		}

		private void hook()
		{
			if (!mHooked && mTextComponent != null)
			{
				mTextComponent.TextChanged += textComponent_TextChanged;
				mTextComponent.KeyPress += textComponent_KeyPress;
				mTextComponent.Disposed += textComponent_Disposed;
				mHooked = true;
			}
		}

		private void unhook()
		{
			if (mHooked && mTextComponent != null)
			{
				mTextComponent.TextChanged -= textComponent_TextChanged;
				mTextComponent.KeyPress -= textComponent_KeyPress;
				mTextComponent.Disposed -= textComponent_Disposed;
			}
			mHooked = false;
		}

		/// <summary>
		/// Rechecks after each change; the word being typed at the caret is not underlined until it
		/// is ended.
		/// </summary>
		private void textComponent_TextChanged(object sender, EventArgs e)
		{
			check(true);
		}

		private void textComponent_Disposed(object sender, EventArgs e)
		{
			unhook();
			mTextComponent = null;
		}

		/// <summary>
		/// A space or punctuation ends the word before the caret; if the autocorrect map holds
		/// that word, it is replaced.
		/// </summary>
		private void textComponent_KeyPress(object sender, Forms.KeyPressEventArgs e)
		{
			if (!AutoCorrectEnabled || mTextComponent == null || mTextComponent.ReadOnly || char.IsLetterOrDigit(e.KeyChar) || e.KeyChar == '\'')
				return;
			string text = mTextComponent.Text ?? string.Empty;
			int caret = Math.Min(mTextComponent.SelectionStart, text.Length);
			int start = caret;
			while (start > 0 && (char.IsLetterOrDigit(text[start - 1]) || text[start - 1] == '\''))
				start--;
			if (start == caret)
				return;
			string word = text.Substring(start, caret - start);
			string correction = mAutoCorrectionMap[word] as string;
			if (correction == null || correction == word)
				return;
			mTextComponent.SelectionStart = start;
			mTextComponent.SelectionLength = word.Length;
			mTextComponent.SelectedText = correction;
			mTextComponent.SelectionLength = 0;
			mTextComponent.SelectionStart = start + correction.Length;
		}

		#endregion

		#region Checking and underlines

		/// <summary>Checks the whole text now and redraws the underlines.</summary>
		public void ForceCheckAll()
		{
			check(false);
		}

		private void check(bool spareWordAtCaret)
		{
			IAYTTextBox box = mTextComponent;
			if (box == null)
				return;
			ArrayList list = box.GetTBU().UnderlineList;
			list.Clear();
			string text = box.Text ?? string.Empty;
			if ((box.ReadOnly && !CheckReadOnlyTextBoxes) || (!box.Enabled && !CheckDisabledTextBoxes))
			{
				box.GetTBU().FullPaint(false);
				return;
			}
			int caret = spareWordAtCaret ? box.SelectionStart : -1;
			foreach (BadWord bad in mChecker.FindBadWords(text))
				list.Add(new Underline(bad.StartPosition, bad.EndPosition, bad.Reason) { Hidden = caret >= bad.StartPosition && caret <= bad.EndPosition });
			box.GetTBU().FullPaint(false);
		}

		/// <summary>Removes every underline.</summary>
		public void ClearAllHighlights()
		{
			if (mTextComponent == null)
				return;
			mTextComponent.GetTBU().UnderlineList.Clear();
			mTextComponent.GetTBU().FullPaint(true);
		}

		/// <summary>Draws the current underlines again.</summary>
		public void RepaintUnderlines()
		{
			if (mTextComponent != null)
				mTextComponent.GetTBU().Paint();
		}

		/// <summary>
		/// Menu items for the underlined word at the caret: one per suggestion (choosing it
		/// replaces the word), then ignore all and add to dictionary; for a repeated word, one item
		/// that removes it. Empty when the caret is on no underlined word.
		/// </summary>
		public Forms.ToolStripItem[] GetSuggestionsToolStripItems()
		{
			List<Forms.ToolStripItem> items = new List<Forms.ToolStripItem>();
			IAYTTextBox box = mTextComponent;
			if (box == null)
				return items.ToArray();
			string text = box.Text ?? string.Empty;
			int caret = box.SelectionStart;
			Underline underline = box.GetTBU().UnderlineList.OfType<Underline>()
				.FirstOrDefault(u => caret >= u.Start && caret <= u.End && u.End <= text.Length);
			if (underline == null)
				return items.ToArray();
			string word = text.Substring(underline.Start, underline.End - underline.Start);

			if (underline.Reason == BadWord.REASON_DUPLICATE)
			{
				items.Add(menuItem(RemoveDuplicateWordText, () =>
				{
					int start = underline.Start;
					while (start > 0 && char.IsWhiteSpace(text[start - 1]))
						start--;
					replace(box, start, underline.End, string.Empty);
				}));
				return items.ToArray();
			}

			foreach (string suggestion in mChecker.FindSuggestions(word))
			{
				string replacement = suggestion;
				items.Add(menuItem(replacement, () => replace(box, underline.Start, underline.End, replacement)));
			}
			if (items.Count > 0)
				items.Add(new Forms.ToolStripSeparator());
			items.Add(menuItem(IgnoreAllMenuText, () =>
			{
				mChecker.IgnoreAll(word);
				ForceCheckAll();
			}));
			items.Add(menuItem(AddMenuText, () =>
			{
				mChecker.AddWord(word);
				ForceCheckAll();
			}));
			return items.ToArray();
		}

		private static Forms.ToolStripMenuItem menuItem(string text, Action action)
		{
			Forms.ToolStripMenuItem item = new Forms.ToolStripMenuItem(text);
			item.Click += delegate { action(); };
			return item;
		}

		private static void replace(IAYTTextBox box, int start, int end, string replacement)
		{
			box.SelectionStart = start;
			box.SelectionLength = end - start;
			box.SelectedText = replacement;
			box.SelectionLength = 0;
		}

		#endregion

		/// <summary>The built-in autocorrect map: common typing slips and their corrections.</summary>
		public static Hashtable BuiltInAutoCorrections()
		{
			Hashtable map = new Hashtable();
			string[] pairs =
			{
				"teh", "the", "adn", "and", "hte", "the", "taht", "that", "thier", "their", "wich", "which",
				"recieve", "receive", "recieved", "received", "seperate", "separate", "occured", "occurred",
				"definately", "definitely", "accomodate", "accommodate", "becuase", "because", "untill", "until",
				"wiht", "with", "beleive", "believe", "acheive", "achieve", "existance", "existence",
				"goverment", "government", "enviroment", "environment", "neccessary", "necessary",
				"occurence", "occurrence", "refered", "referred", "tommorow", "tomorrow", "truely", "truly",
				"alot", "a lot", "i", "I", "dont", "don't", "doesnt", "doesn't", "cant", "can't", "wont", "won't",
				"isnt", "isn't", "didnt", "didn't", "requirment", "requirement", "requirments", "requirements"
			};
			for (int i = 0; i + 1 < pairs.Length; i += 2)
				map[pairs[i]] = pairs[i + 1];
			return map;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				unhook();
				mCheckAsYouType = false;
			}
			base.Dispose(disposing);
		}
	}
}
