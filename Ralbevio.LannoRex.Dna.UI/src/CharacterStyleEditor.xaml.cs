/*
 * Edits the CharacterStyleInfo held in CurrentStyle. The XAML binds size, bold/italic, underline
 * and strikethrough to it directly, while this code-behind fills the font list from the installed
 * typefaces and keeps the font-name box, font list and style list in step. Typing a font name
 * selects the first matching typeface and auto-completes the rest of its name, and picking a
 * typeface rebuilds the style list from the variants that typeface has. Colour commands go through
 * a command table that dispatches to handlers writing the style's colours. An adorner draws guide
 * lines at the preview's baseline on both sides of the text.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Media;

	using ActiproSoftware.Windows.Controls;
	using ActiproSoftware.Windows.Controls.Ribbon.Input;
	using Ralbevio.LannoRex.Dna.UI.Commands;
	using Ralbevio.LannoRex.Dna.UI.Converters;

	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public partial class CharacterStyleEditor : UserControl
	{
		/// <summary>
		/// Identifies the <see cref="ShowHighlightColor"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowHighlightColorProperty = DependencyProperty.Register(
			"ShowHighlightColor", typeof(bool), typeof(CharacterStyleEditor));

		/// <summary>
		/// The style being edited; the Grid's DataContext binds to it, so every XAML binding reads
		/// and writes this object, and its change callback manages the one binding made in code.
		/// </summary>
		public static readonly DependencyProperty CurrentStyleProperty = DependencyProperty.Register(
			"CurrentStyle", typeof(CharacterStyleInfo), typeof(CharacterStyleEditor),
			new FrameworkPropertyMetadata(null, OnCurrentStylePropertyChanged));

		/// <summary>
		/// Adds the font-list SelectedItem binding only when the style goes from null to an object,
		/// and removes it only on the reverse; swapping one style for another keeps the binding,
		/// which follows the inherited DataContext. The converter maps the style's font-family
		/// string to a list item.
		/// </summary>
		private static void OnCurrentStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CharacterStyleEditor editor = (CharacterStyleEditor)d;

			if (e.NewValue != null && e.OldValue == null)
			{
				Binding binding = new Binding("FontFamily");
				binding.Converter = (IValueConverter)editor.FindResource("StringToSystemTypefaceConverter");
				editor.lstFontFamily.SetBinding(ListBox.SelectedItemProperty, binding);
			}
			else if (e.NewValue == null && e.OldValue != null)
			{
				BindingOperations.ClearBinding(editor.lstFontFamily, ListBox.SelectedItemProperty);
			}
		}

		/// <summary>
		/// Initializes a new instance of the CharacterStyleEditor class.
		/// </summary>
		public CharacterStyleEditor()
		{
			// Must run first so named elements such as txtFontName, lstFontFamily and previewer
			// exist before the lines below use them.
			InitializeComponent();

			FocusHelper.SetInitialElement(this, this.txtFontName);

			this.InitializeCommands();

			// Filled once through Items rather than ItemsSource, which is why the auto-complete
			// loop indexes lstFontFamily.Items directly.
			foreach (NamedTypeface typeface in FontItemsCollection.Instance.SystemTypefaces)
			{
				lstFontFamily.Items.Add(typeface);
			}

			// Runs alongside the XAML handler listBox_SelectionChanged, which only scrolls; this
			// one rebuilds the style list and updates the name box.
			lstFontFamily.SelectionChanged += lstFontFamily_SelectionChanged;

			// The adorner is added to the layer above previewer and reads this editor's
			// previewBorder when it renders.
			AdornerLayer.GetAdornerLayer(previewer).Add(new PreviewLineAdorner(previewer, this));

			// Lets a focus request made before loading be applied once the control is loaded.
			this.Loaded += this_Loaded;

			// Starts empty so the first typed character counts as lengthening the text and
			// triggers auto-complete.
			mLastTypedFontName = string.Empty;
		}

		public bool ShowHighlightColor
		{
			get { return (bool)GetValue(ShowHighlightColorProperty); }
			set { SetValue(ShowHighlightColorProperty, value); }
		}

		public CharacterStyleInfo CurrentStyle
		{
			get { return (CharacterStyleInfo)GetValue(CurrentStyleProperty); }
			set { SetValue(CurrentStyleProperty, value); }
		}

		public string PreviewText
		{
			get { return previewer.PreviewText; }
			set { previewer.PreviewText = value; }
		}

		/// <summary>
		/// Focus is also recorded in a flag so this_Loaded can repeat the call if this runs before
		/// the control is loaded.
		/// </summary>
		internal void FocusUnderline()
		{
			cboUnderline.Focus();
			mFocusUnderline = true;
		}

		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribes first so the deferred focus is applied on the first load only.
			this.Loaded -= this_Loaded;

			if (mFocusUnderline)
			{
				cboUnderline.Focus();
				mFocusUnderline = false;
			}
		}

		private void txtFontName_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Empty text is skipped entirely, leaving the style's font and the recorded text
			// unchanged; the flag blocks the nested TextChanged raised when Text is set below.
			if (txtFontName.Text.Length == 0 || mIsUpdatingFontName)
				return;

			try
			{
				mIsUpdatingFontName = true;

				// Detect whether the font name has gotten shorter, in which case
				// we want to turn off AutoComplete
				int commonLength = Math.Min(txtFontName.Text.Length, mLastTypedFontName.Length);
				// Auto-complete runs only when the text grew or its prefix changed. Example: last
				// text "A", now "Ar" runs it; after completion to "Arial", deleting the selected
				// tail gives "Ar", which is shorter with the same two-character prefix, so it is
				// skipped.
				if (txtFontName.Text.Length > mLastTypedFontName.Length
					|| string.Compare(txtFontName.Text, 0, mLastTypedFontName, 0, commonLength, StringComparison.Ordinal) != 0)
				{
					mLastTypedFontName = txtFontName.Text;

					// Select a font list item based on the text
					for (int i = 0; i < lstFontFamily.Items.Count; i++)
					{
						// Takes the first item in list order whose name starts with the text,
						// ignoring case; if none matches, the previous selection stays.
						if (((NamedTypeface)lstFontFamily.Items[i]).DisplayName.StartsWith(txtFontName.Text, StringComparison.CurrentCultureIgnoreCase))
						{
							// Fires lstFontFamily_SelectionChanged, which sees mIsUpdatingFontName
							// and leaves the text box alone.
							lstFontFamily.SelectedIndex = i;
							break;
						}
					}

					// Apply AutoComplete based on currently selected font item
					if (lstFontFamily.SelectedItem != null)
					{
						string fullFontName = ((NamedTypeface)lstFontFamily.SelectedItem).DisplayName;
						int inputLength = txtFontName.Text.Length;
						// Re-checks the prefix because, when nothing matched, the selection may be
						// an earlier font that no longer fits the text.
						if (inputLength <= fullFontName.Length && string.Compare(fullFontName.Substring(0, inputLength), txtFontName.Text, StringComparison.OrdinalIgnoreCase) == 0)
						{
							// Apply the AutoComplete
							int oldSelectionStart = txtFontName.SelectionStart;
							txtFontName.Text = fullFontName;
							if (fullFontName.Length - inputLength >= 0)
							{
								// If the caret was at the end of the typed text, the added tail is
								// selected so more typing replaces it; e.g. "Ar" completed to
								// "Arial" selects start 2, length 3. Otherwise the caret returns
								// to where it was.
								if (oldSelectionStart == inputLength)
									txtFontName.Select(inputLength, fullFontName.Length - inputLength);
								else
									txtFontName.Select(oldSelectionStart, 0);
							}
						}
					}
				}
				else
				{
					// Only records the shorter text, so a deletion is not immediately undone by
					// auto-complete.
					mLastTypedFontName = txtFontName.Text;
				}
			}
			finally
			{
				mIsUpdatingFontName = false;
			}

			// Prefers the selected item's full name; the raw typed text reaches the style only
			// when nothing is selected in the list.
			if (this.CurrentStyle != null)
			{
				if (lstFontFamily.SelectedItem != null)
					this.CurrentStyle.FontFamily = ((NamedTypeface)lstFontFamily.SelectedItem).DisplayName;
				else
					this.CurrentStyle.FontFamily = txtFontName.Text;
			}
		}

		/// <summary>
		/// Selects the style-list entry equal to the text, ignoring case; partial text selects
		/// nothing. Selecting rewrites this box through its OneWay binding, so caret and selection
		/// are saved and restored, clamped to the new text length.
		/// </summary>
		private void txtFontStyle_TextChanged(object sender, TextChangedEventArgs e)
		{
			string fontStyleNameInput = txtFontStyle.Text;

			foreach (string fontStyleName in lstFontStyle.Items)
			{
				if (string.Compare(fontStyleName, fontStyleNameInput, StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					int oldSelectionStart = txtFontStyle.SelectionStart;
					int oldSelectionLength = txtFontStyle.SelectionLength;

					lstFontStyle.SelectedItem = fontStyleName;

					txtFontStyle.SelectionStart = Math.Min(oldSelectionStart, txtFontStyle.Text.Length);
					txtFontStyle.SelectionLength = Math.Min(txtFontStyle.Text.Length - oldSelectionStart, oldSelectionLength);
					break;
				}
			}
		}

		/// <summary>
		/// Hands the new typeface to the converter first, since the two-way SelectedIndex binding
		/// for bold/italic depends on which variants that typeface has, then rebuilds the style
		/// list and reselects the entry for the style's bold/italic, unset values counting as
		/// false. A negative index leaves the new list without a selection.
		/// </summary>
		private void lstFontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			NamedTypeface selectedTypeface = (NamedTypeface)lstFontFamily.SelectedItem;

			CharacterStyleToStyleListIndexConverter indexConverter = (CharacterStyleToStyleListIndexConverter)this.FindResource("StyleIndexConverter");
			indexConverter.Typeface = selectedTypeface;

			if (selectedTypeface != null)
			{
				lstFontStyle.ItemsSource = buildStyleList(selectedTypeface);

				int index = this.CurrentStyle == null ? -1 : (int)indexConverter.Convert(new object[] { this.CurrentStyle.IsBold ?? false, this.CurrentStyle.IsItalic ?? false }, typeof(int), null, null);
				if (index >= 0)
					lstFontStyle.SelectedItem = ((IList<string>)lstFontStyle.ItemsSource)[index];

				// While typing, the name box belongs to txtFontName_TextChanged; otherwise it
				// shows the picked font's name.
				if (!mIsUpdatingFontName)
					txtFontName.Text = selectedTypeface.DisplayName;
			}
			else
			{
				lstFontStyle.ItemsSource = null;
				txtFontName.Text = string.Empty;
			}
		}

		/// <summary>
		/// Lists only variants the typeface has, always in the order Regular, Bold, Italic, Bold
		/// Italic; a font with only Regular and Bold gives two items, so the converter's index
		/// refers to this list.
		/// </summary>
		private static IEnumerable buildStyleList(NamedTypeface typeface)
		{
			List<string> styleNameList = new List<string>();

			if (FontItemsCollection.Instance.SystemTypefaces.HasRegularVariant(typeface))
				styleNameList.Add("Regular");
			if (FontItemsCollection.Instance.SystemTypefaces.HasBoldVariant(typeface))
				styleNameList.Add("Bold");
			if (FontItemsCollection.Instance.SystemTypefaces.HasItalicVariant(typeface))
				styleNameList.Add("Italic");
			if (FontItemsCollection.Instance.SystemTypefaces.HasBoldItalicVariant(typeface))
				styleNameList.Add("Bold Italic");

			return styleNameList;
		}

		private void strikethroughItem_Draw(object sender, CustomDrawEventArgs<CustomDrawElement> e)
		{
		}

		/// <summary>
		/// Shared by all three lists; keeps a selection set from code or a binding scrolled into
		/// view, and acts only when the event source is a ListBox.
		/// </summary>
		private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ListBox listBox = e.Source as ListBox;
			if (listBox != null && listBox.SelectedItem != null)
				listBox.ScrollIntoView(listBox.SelectedItem);
		}

		#region Colors

		#region Command Handler

		/// <summary>
		/// Every command in the table gets a CommandBinding on this control, so commands raised by
		/// the ribbon buttons inside it are caught here; both handlers forward to mCommandHandler,
		/// built from this table.
		/// </summary>
		private void InitializeCommands()
		{
			CommandTable table = new CommandTable();

			table.AddCommand(DocumentCommands.SetSpecificTextColor, canSetSpecificTextColor, executeSetSpecificTextColor);
			table.AddCommand(DocumentCommands.SetAutomaticTextColor, canSetAutomaticTextColor, executeSetAutomaticTextColor);
			table.AddCommand(DocumentCommands.ChooseTextColor, canChooseTextColor, executeChooseTextColor);
			table.AddCommand(DocumentCommands.SetSpecificHighlightColor, canSetSpecificHighlightColor, executeSetSpecificHighlightColor);
			table.AddCommand(DocumentCommands.SetBlankHighlightColor, canSetBlankHighlightColor, executeSetBlankHighlightColor);
			table.AddCommand(DocumentCommands.ChooseHighlightColor, canChooseHighlightColor, executeChooseHighlightColor);

			foreach (ICommand command in table.HandledCommands)
				this.CommandBindings.Add(new CommandBinding(command, command_Executed, command_CanExecute));

			mCommandHandler = new CommandTunneler(table, null);
		}

		private void command_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			mCommandHandler.ProcessCanExecute(e);
		}

		private void command_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			mCommandHandler.ProcessExecute(e);
		}

		#endregion // Command Handler

		#region Text Color

		/// <summary>
		/// Reports the current colour back through the parameter for display: a brush for a set,
		/// non-default colour, null when unset or default. Enabled whenever a style is present.
		/// </summary>
		private bool canSetSpecificTextColor(ICommand command, object parameter)
		{
			BrushValueCommandParameter value = parameter as BrushValueCommandParameter;
			if (value != null && this.CurrentStyle != null)
			{
				if (this.CurrentStyle.TextColor != null && this.CurrentStyle.TextColor.Value != CharacterStyleInfo.Default.TextColor)
					value.UpdatedValue = new SolidColorBrush(DocumentUtility.ToMediaColor(this.CurrentStyle.TextColor.Value));
				else
					value.UpdatedValue = null;
				value.Handled = true;
			}

			return this.CurrentStyle != null;
		}

		private bool executeSetSpecificTextColor(ICommand command, object parameter)
		{
			// Closed before any check, so the popup closes even when the command changes nothing.
			btnTextColor.IsPopupOpen = false; // Close popup regardless

			BrushValueCommandParameter value = parameter as BrushValueCommandParameter;

			if (value == null || this.CurrentStyle == null)
				return false;
			// Only the Execute action changes the style; other actions return false without
			// marking the parameter handled.
			if (value.Action == ValueCommandParameterAction.Commit)
			{
				SolidColorBrush fontColorBrush = value.Value as SolidColorBrush;

				if (fontColorBrush == null)
					return false;

				this.CurrentStyle.TextColor = DocumentUtility.ToColorInfo(fontColorBrush.Color);
				DocumentUtility.UpdateTextColorBrush(fontColorBrush, false);

				value.Handled = true;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Checked when the colour equals the default, unchecked for any other colour, and
		/// indeterminate when the colour is unset.
		/// </summary>
		private bool canSetAutomaticTextColor(ICommand command, object parameter)
		{
			if (this.CurrentStyle != null)
			{
				ICheckableCommandParameter value = parameter as ICheckableCommandParameter;
				if (value != null)
				{
					if (this.CurrentStyle.TextColor != null)
						value.IsChecked = this.CurrentStyle.TextColor.Value == CharacterStyleInfo.Default.TextColor;
					else
						value.IsChecked = null;
					value.Handled = true;
				}
			}

			return this.CurrentStyle != null;
		}

		private bool executeSetAutomaticTextColor(ICommand command, object parameter)
		{
			if (this.CurrentStyle == null)
				return false;

			this.CurrentStyle.TextColor = CharacterStyleInfo.Default.TextColor;

			ICheckableCommandParameter isCheckedValue = parameter as ICheckableCommandParameter;
			if (isCheckedValue != null)
			{
				isCheckedValue.IsChecked = true;
				isCheckedValue.Handled = true;
			}

			// Passes a null brush to match the automatic choice.
			DocumentUtility.UpdateTextColorBrush(null, false);

			return true;
		}

		private bool canChooseTextColor(ICommand command, object parameter)
		{
			return this.CurrentStyle != null;
		}

		/// <summary>
		/// Opens the dialog at the style colour, an unset colour counting as the default; the
		/// default is shown as the system window-text colour. Only an OK result stores the dialog's
		/// colour; cancelling returns false and leaves the style unchanged.
		/// </summary>
		private bool executeChooseTextColor(ICommand command, object parameter)
		{
			if (this.CurrentStyle == null)
				return false;

			ColorPickerDialog dialog = new ColorPickerDialog();
			dialog.ShowTransparency = true;

			dialog.Owner = Window.GetWindow(this);
			ColorInfo initialColor = this.CurrentStyle.TextColor ?? CharacterStyleInfo.Default.TextColor.Value;
			bool useWindowsColor = initialColor == CharacterStyleInfo.Default.TextColor;
			dialog.InitialColor = dialog.Color = useWindowsColor ? SystemColors.WindowTextColor : DocumentUtility.ToMediaColor(initialColor);
			dialog.ShowTransparency = true;

			if (dialog.ShowDialog() == true)
			{
				this.CurrentStyle.TextColor = DocumentUtility.ToColorInfo(dialog.Color);
				DocumentUtility.UpdateTextColorBrush(new SolidColorBrush(dialog.Color), true);
				return true;
			}

			return false;
		}

		#endregion // Text Color

		#region Highlight Color

		/// <summary>
		/// Same reporting as canSetSpecificTextColor, but for BackgroundColor against the default
		/// background.
		/// </summary>
		private bool canSetSpecificHighlightColor(ICommand command, object parameter)
		{
			if (this.CurrentStyle != null)
			{
				BrushValueCommandParameter value = parameter as BrushValueCommandParameter;
				if (value != null && this.CurrentStyle != null)
				{
					if (this.CurrentStyle.BackgroundColor != null && this.CurrentStyle.BackgroundColor.Value != CharacterStyleInfo.Default.BackgroundColor.Value)
						value.UpdatedValue = new SolidColorBrush(DocumentUtility.ToMediaColor(this.CurrentStyle.BackgroundColor.Value));
					else
						value.UpdatedValue = null;
					value.Handled = true;
				}
			}

			return this.CurrentStyle != null;
		}

		/// <summary>
		/// Same flow as executeSetSpecificTextColor, writing BackgroundColor and passing the brush
		/// to the highlight update.
		/// </summary>
		private bool executeSetSpecificHighlightColor(ICommand command, object parameter)
		{
			btnBackgroundColor.IsPopupOpen = false; // Close popup regardless

			BrushValueCommandParameter value = parameter as BrushValueCommandParameter;

			if (value == null || this.CurrentStyle == null)
				return false;
			if (value.Action == ValueCommandParameterAction.Commit)
			{
				SolidColorBrush fontColorBrush = value.Value as SolidColorBrush;

				if (fontColorBrush == null)
					return false;

				this.CurrentStyle.BackgroundColor = DocumentUtility.ToColorInfo(fontColorBrush.Color);
				DocumentUtility.UpdateHighlightColorBrush(fontColorBrush, false);

				value.Handled = true;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Checked when the background equals the default, unchecked otherwise, indeterminate when
		/// unset.
		/// </summary>
		private bool canSetBlankHighlightColor(ICommand command, object parameter)
		{
			if (this.CurrentStyle != null)
			{
				ICheckableCommandParameter value = parameter as ICheckableCommandParameter;
				if (value != null)
				{
					if (this.CurrentStyle.BackgroundColor != null)
						value.IsChecked = this.CurrentStyle.BackgroundColor.Value == CharacterStyleInfo.Default.BackgroundColor.Value;
					else
						value.IsChecked = null;
					value.Handled = true;
				}
			}

			return this.CurrentStyle != null;
		}

		private bool executeSetBlankHighlightColor(ICommand command, object parameter)
		{
			if (this.CurrentStyle == null)
				return false;

			this.CurrentStyle.BackgroundColor = CharacterStyleInfo.Default.BackgroundColor;

			ICheckableCommandParameter isCheckedValue = parameter as ICheckableCommandParameter;
			if (isCheckedValue != null)
			{
				isCheckedValue.IsChecked = true;
				isCheckedValue.Handled = true;
			}

			DocumentUtility.UpdateHighlightColorBrush(null, false);

			return true;
		}

		private bool canChooseHighlightColor(ICommand command, object parameter)
		{
			return this.CurrentStyle != null;
		}

		/// <summary>
		/// Unlike the text colour, the default background is shown as its stored value, with no
		/// system colour substituted.
		/// </summary>
		private bool executeChooseHighlightColor(ICommand command, object parameter)
		{
			if (this.CurrentStyle == null)
				return false;

			ColorPickerDialog dialog = new ColorPickerDialog();
			dialog.ShowTransparency = true;

			dialog.Owner = Window.GetWindow(this);
			ColorInfo initialColor = this.CurrentStyle.BackgroundColor ?? CharacterStyleInfo.Default.BackgroundColor.Value;
			dialog.InitialColor = dialog.Color = DocumentUtility.ToMediaColor(initialColor);
			dialog.ShowTransparency = true;

			if (dialog.ShowDialog() == true)
			{
				this.CurrentStyle.BackgroundColor = DocumentUtility.ToColorInfo(dialog.Color);
				DocumentUtility.UpdateHighlightColorBrush(new SolidColorBrush(dialog.Color), true);
				return true;
			}

			return false;
		}
		#endregion // Highlight Color

		#endregion // Colors

		#region PreviewLineAdorner

		/// <summary>
		/// Draws two short horizontal lines at the preview text's baseline, one on each side of the
		/// text, within the width of the editor's previewBorder.
		/// </summary>
		internal class PreviewLineAdorner : Adorner
		{
			private CharacterStyleEditor mEditor;

			public PreviewLineAdorner(TextBlock adornedElement, CharacterStyleEditor editor)
				: base(adornedElement)
			{
				this.IsHitTestVisible = false;
				mEditor = editor;
			}

			protected override void OnRender(DrawingContext drawingContext)
			{
				if (drawingContext == null)
					return;

				CharacterStylePreviewControl preview = (CharacterStylePreviewControl)this.AdornedElement;
				Size previewSize = preview.RenderSize;
				Typeface typeface = new Typeface(preview.FontFamily, preview.FontStyle, preview.FontWeight, preview.FontStretch);
				double fontSize = preview.FontSize;

				Pen pen = new Pen(SystemColors.WindowTextBrush, 1);

				// The family's Baseline is a fraction of the em size, so multiplying by the font
				// size gives the baseline distance in device-independent units.
				double baseline = typeface.FontFamily.Baseline * fontSize;
				double top = baseline;

				double previewMargin = (mEditor.previewBorder.RenderSize.Width - previewSize.Width) / 2;
				// When the preview is wider than the border, no lines are drawn.
				if (previewMargin < 0)
					return;

				double border = mEditor.previewBorder.RenderSize.Width / 4;
				double gap = border * 0.7;

				double x1 = -previewMargin;
				double x21 = Math.Min(-previewMargin + border, -gap);

				double x51 = mEditor.previewBorder.RenderSize.Width - previewMargin;
				double x4 = Math.Max(x51 - border, previewSize.Width + gap);

				// Shifts the baseline by half the difference between the rendered height and
				// InnerRenderHeight, placing it as if the inner text were centred vertically.
				double y = top + (previewSize.Height - preview.InnerRenderHeight) / 2;

				// Guidelines half a unit either side of each coordinate snap the 1-unit lines to
				// device pixels so they stay sharp; the set is popped after drawing.
				drawingContext.PushGuidelineSet(new GuidelineSet(
					new double[] { x1 - 0.5, x1 + 0.5, x21 - 0.5, x21 + 0.5, x4 - 0.5, x4 + 0.5, x51 - 0.5, x51 + 0.5 },
					new double[] { y - 0.5, y + 0.5 }));

				drawingContext.DrawLine(pen, new Point(x1, y), new Point(x21, y));
				drawingContext.DrawLine(pen, new Point(x4, y), new Point(x51, y));

				drawingContext.Pop();
			}
		} // class PreviewLineAdorner
		#endregion // PreviewLineAdorner

		/// <summary>
		/// Dispatches the colour commands registered in InitializeCommands.
		/// </summary>
		private CommandTunneler mCommandHandler;
		/// <summary>
		/// Set by FocusUnderline so this_Loaded repeats the focus once loaded.
		/// </summary>
		private bool mFocusUnderline = false;
		/// <summary>
		/// True while txtFontName_TextChanged rewrites text or selection; blocks re-entry and stops
		/// lstFontFamily_SelectionChanged overwriting the name box.
		/// </summary>
		private bool mIsUpdatingFontName = false;
		/// <summary>
		/// Name-box text after the last change, compared with new text to tell typing from
		/// deleting.
		/// </summary>
		private string mLastTypedFontName;
	} // class CharacterStyleEditor
} // namespace Ralbevio.LannoRex.Dna.UI
