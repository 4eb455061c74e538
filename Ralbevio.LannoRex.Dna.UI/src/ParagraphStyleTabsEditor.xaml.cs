/*
 * Edits the tab stops of the paragraph style held in the CurrentStyle dependency property. The
 * text box and the list mirror each other: typing a position that matches an existing stop selects
 * it, and selecting a stop writes its position in inches into the text box and sets the alignment
 * and leader radio buttons. A shared flag keeps the two handlers from re-triggering each other.
 * Set, Clear and Clear All change CurrentStyle.TabStops directly, and the list shows that
 * collection through its binding; offsets are stored in twips.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Ralbevio.LannoRex.Dna.UI.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.UI {
	/// <summary>
	/// Interaction logic for ParagraphStyleTabsEditor.xaml
	/// </summary>
	public sealed partial class ParagraphStyleTabsEditor : System.Windows.Controls.UserControl {
		public static readonly DependencyProperty CurrentStyleProperty = DependencyProperty.Register("CurrentStyle",
			typeof(ParagraphStyleInfo), typeof(ParagraphStyleTabsEditor), new FrameworkPropertyMetadata(null,
				new PropertyChangedCallback(OnCurrentStyleChanged)));

		/// <summary>
		/// True while one of the two sync handlers runs, so the text or selection changes it makes
		/// do not fire the other handler back into a loop.
		/// </summary>
		private bool mUpdatingListAndTextBox;

		/// <summary>
		/// Called when the CurrentStyle property changes.
		/// </summary>
		private static void OnCurrentStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			ParagraphStyleInfo paragraphStyleInfo = e.NewValue as ParagraphStyleInfo;
			if (paragraphStyleInfo != null) {
				ParagraphStyleTabsEditor editor = (ParagraphStyleTabsEditor)d;
				// Selecting the first stop of a newly assigned style runs list_SelectionChanged,
				// which fills the text box and radio buttons; a style with no stops leaves the
				// selection as it was.
				if (paragraphStyleInfo.TabStops.Count > 0)
					editor.list.SelectedIndex = 0;
			}
		}

		public ParagraphStyleTabsEditor() {
			this.InitializeComponent();

			FocusHelper.SetInitialElement(this, textBox);
		}

		// Public properties

		public ParagraphStyleInfo CurrentStyle {
			get { return (ParagraphStyleInfo)GetValue(CurrentStyleProperty); }
			set { SetValue(CurrentStyleProperty, value); }
		}

		// Event handlers

		private void btnClearAll_Click(object sender, RoutedEventArgs e) {
			if (CurrentStyle != null)
				this.clearAll();
		}

		private void btnSet_Click(object sender, RoutedEventArgs e) {
			MeasureUnit? standardUnit;
			decimal standardValue;
			if (CurrentStyle != null && MeasureHelper.TryParseMeasurement(textBox.Text, CultureInfo.CurrentCulture,
				out standardUnit, out standardValue)) {

				// A value with no unit is read as inches, so "1.5" becomes 2160 twips at 1440 per
				// inch; the cast to int drops any fraction.
				int twipsOffset = (int)MeasureHelper.Convert(standardValue, standardUnit ?? MeasureUnit.Inches,
					MeasureUnit.Twips);
				// Offsets outside 0 to 1,000,000 twips are ignored without any message.
				if (twipsOffset >= 0 && twipsOffset <= 1000000) {
					TabStop tabStop = new TabStop(this.getCurrentType(), this.getCurrentLeaderType(), twipsOffset);
					// A stop already matched at this offset is removed first, so setting the same
					// position again replaces its alignment and leader rather than adding a second
					// stop.
					int tabIndex = CurrentStyle.TabStops.IndexOfOffset(tabStop);
					if (tabIndex >= 0)
						CurrentStyle.TabStops.RemoveAt(tabIndex);
					CurrentStyle.TabStops.Add(tabStop);
					// Selecting the new stop fires list_SelectionChanged, which rewrites the text
					// box in the standard format and syncs the radio buttons.
					list.SelectedItem = tabStop;
				}
			}
		}

		private void btnClear_Click(object sender, RoutedEventArgs e) {
			if (CurrentStyle != null && list.SelectedItem != null)
				this.clear((TabStop)list.SelectedItem);
		}

		private void textBox_TextChanged(object sender, TextChangedEventArgs e) {
			if (mUpdatingListAndTextBox)
				return;

			try {
				this.mUpdatingListAndTextBox = true;

				// Update list
				if (CurrentStyle != null) {
					// Text that does not parse, gives a negative offset or matches no stop leaves
					// the current selection and radio buttons untouched.
					int? enteredOffsetIndex = null;
					MeasureUnit? standardUnit;
					decimal standardValue;
					if (!string.IsNullOrEmpty(textBox.Text) && MeasureHelper.TryParseMeasurement(textBox.Text,
						CultureInfo.CurrentCulture, out standardUnit, out standardValue)) {

						int twipsOffset = (int)MeasureHelper.Convert(standardValue, standardUnit ?? MeasureUnit.Inches,
							MeasureUnit.Twips);

						if (twipsOffset >= 0) {
							// The Left and None values play no part in the lookup, which goes by
							// offset.
							TabStop tabStop = new TabStop(TabStopType.Left, TabStopLeaderType.None, twipsOffset);
							int tabIndex = CurrentStyle.TabStops.IndexOfOffset(tabStop);
							if (tabIndex != -1)
								enteredOffsetIndex = list.Items.IndexOf(CurrentStyle.TabStops[tabIndex]);
						}
					}

					if (enteredOffsetIndex.HasValue) {
						list.SelectedIndex = enteredOffsetIndex.Value;
						// The flag blocks list_SelectionChanged here, so the radio buttons are
						// synced directly and the text the user is typing is not rewritten.
						this.updateRadioButtons();
					}
				}
			}
			finally {
				this.mUpdatingListAndTextBox = false;
			}
		}

		private void list_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			if (mUpdatingListAndTextBox)
				return;

			try {
				this.mUpdatingListAndTextBox = true;

				// Update textbox
				if (CurrentStyle != null) {
					if (list.SelectedItem != null) {
						this.updateRadioButtons();

						TabStop tabStop = (TabStop)list.SelectedItem;
						// For example 720 twips is shown as 0.5 inches in the
						// TabStopOffset_Standard format; the TextChanged this raises returns at
						// once because the flag is set.
						textBox.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.TabStopOffset_Standard,
							MeasureHelper.Convert((decimal)tabStop.Offset, MeasureUnit.Twips, MeasureUnit.Inches));
					}
					else {
						textBox.Text = string.Empty;
						// Only the alignment is reset to Left; the leader choice stays as it was.
						rdoLeft.IsChecked = true;
					}
				}
			}
			finally {
				this.mUpdatingListAndTextBox = false;
			}
		}

		/// <summary>
		/// Falls back to Left when no alignment button is checked.
		/// </summary>
		private TabStopType getCurrentType() {
			if (rdoLeft.IsChecked == true)
				return TabStopType.Left;

			if (rdoRight.IsChecked == true)
				return TabStopType.Right;

			if (rdoCenter.IsChecked == true)
				return TabStopType.Center;

			if (rdoDecimal.IsChecked == true)
				return TabStopType.Decimal;
			
			return TabStopType.Left;
		}
		
		/// <summary>
		/// Falls back to None when no leader button is checked.
		/// </summary>
		private TabStopLeaderType getCurrentLeaderType() {
			if (rdoNoLeader.IsChecked == true)
				return TabStopLeaderType.None;

			if (rdoDotLeader.IsChecked == true)
				return TabStopLeaderType.Dot;

			if (rdoMiddleDotLeader.IsChecked == true)
				return TabStopLeaderType.MiddleDot;

			if (rdoUnderlineLeader.IsChecked == true)
				return TabStopLeaderType.Underline;

			if (rdoHyphenLeader.IsChecked == true)
				return TabStopLeaderType.Hyphen;

			if (rdoEqualSignLeader.IsChecked == true)
				return TabStopLeaderType.EqualSign;

			return TabStopLeaderType.None;
		}

		private void clear(TabStop tabStop) {
			if (CurrentStyle != null) {
				// The removed stop's position is kept so the selection moves to the stop that took
				// its place, or to the new last stop when the last one was removed; removing index
				// 2 of 3 selects the new index 1, and removing the only stop leaves nothing to
				// select.
				int indexToRemove = CurrentStyle.TabStops.IndexOf(tabStop);
				if (indexToRemove >= 0) {
					CurrentStyle.TabStops.Remove(tabStop);
					if (indexToRemove < CurrentStyle.TabStops.Count)
						list.SelectedItem = CurrentStyle.TabStops[indexToRemove];
					else if (indexToRemove > 0)
						list.SelectedItem = CurrentStyle.TabStops[indexToRemove - 1];
				}
			}
		}

		private void clearAll() {
			if (CurrentStyle != null)
				CurrentStyle.TabStops.Clear();
		}

		/// <summary>
		/// Requires a selected item; both callers only call it with one. A type or leader not
		/// handled here leaves that radio group unchanged.
		/// </summary>
		private void updateRadioButtons() {
			TabStop tabStop = (TabStop)list.SelectedItem;
			if (tabStop.TabType == TabStopType.Left)
				rdoLeft.IsChecked = true;
			else if (tabStop.TabType == TabStopType.Right)
				rdoRight.IsChecked = true;
			else if (tabStop.TabType == TabStopType.Center)
				rdoCenter.IsChecked = true;
			else if (tabStop.TabType == TabStopType.Decimal)
				rdoDecimal.IsChecked = true;

			if (tabStop.LeaderType == TabStopLeaderType.None)
				rdoNoLeader.IsChecked = true;
			else if (tabStop.LeaderType == TabStopLeaderType.Dot)
				rdoDotLeader.IsChecked = true;
			else if (tabStop.LeaderType == TabStopLeaderType.MiddleDot)
				rdoMiddleDotLeader.IsChecked = true;
			else if (tabStop.LeaderType == TabStopLeaderType.Hyphen)
				rdoHyphenLeader.IsChecked = true;
			else if (tabStop.LeaderType == TabStopLeaderType.Underline)
				rdoUnderlineLeader.IsChecked = true;
			else if (tabStop.LeaderType == TabStopLeaderType.EqualSign)
				rdoEqualSignLeader.IsChecked = true;
		}
	}
}
