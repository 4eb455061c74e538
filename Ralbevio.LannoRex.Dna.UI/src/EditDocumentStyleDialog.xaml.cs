/*
 * Shows one of four panes in a shared grid cell, chosen by the list selection. Leaving the font,
 * paragraph or tabs pane writes that pane's formatting back into CurrentEditableStyle, reduced to
 * its differences from the parent style's combined formatting. Entering one of those panes loads
 * it with a clone of the style's combined formatting. When the style is not a paragraph style, the
 * Paragraph and Tabs entries are taken out of the list, and they are put back when a paragraph
 * style is set. mInitialized keeps selection changes raised during InitializeComponent from being
 * handled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI
{
	public partial class EditDocumentStyleDialog : Window
	{
#region Private Members

		/// <summary>
		/// Holds the Paragraph and Tabs list items while they are removed. It is null while the
		/// list is complete, so removal and restoration each run only once per switch.
		/// </summary>
		List<object> mRemovedListItems;
		bool mInitialized;

#endregion

#region Public Properties

		/// <summary>
		/// Identifies the <see cref="CurrentEditableStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CurrentEditableStyleProperty = DependencyProperty.Register(
			"CurrentEditableStyle", typeof(EditableStyle), typeof(EditDocumentStyleDialog),
			new FrameworkPropertyMetadata(null, OnCurrentEditableStyleChanged));

		static void OnCurrentEditableStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EditDocumentStyleDialog editorDialog = (EditDocumentStyleDialog)d;

			EditableStyle editable = e.NewValue as EditableStyle;
			// A null style counts as a non-paragraph style, so clearing the style also trims the
			// list.
			bool isParagraphStyle = (editable != null) && editable.IsParagraphStyle;
			if (isParagraphStyle)
			{
				if (editorDialog.mRemovedListItems != null)
				{
					foreach (object item in editorDialog.mRemovedListItems)
					{
						editorDialog.list.Items.Add(item);
					}
					editorDialog.mRemovedListItems = null;
				}
			}
			else
			{
				if (editorDialog.mRemovedListItems == null)
				{
					// Example: the list has 4 items, so the capacity is 2. Index 2 is removed
					// twice, first Paragraph and then Tabs, so adding them back in stored order
					// restores the original order.
					editorDialog.mRemovedListItems = new List<object>(editorDialog.list.Items.Count - 2);
					while (editorDialog.list.Items.Count > 2)
					{
						editorDialog.mRemovedListItems.Add(editorDialog.list.Items[2]);
						editorDialog.list.Items.RemoveAt(2);
					}
				}
			}
		}

		internal EditableStyle CurrentEditableStyle
		{
			get
			{
				return (EditableStyle)GetValue(CurrentEditableStyleProperty);
			}
			set
			{
				SetValue(CurrentEditableStyleProperty, value);
			}
		}

		public bool IsNewStyle
		{
			get
			{
				return editor.IsNewStyle;
			}
			set
			{
				editor.IsNewStyle = value;
			}
		}

		/// <summary>
		/// The getter returns the style's own formatting, without the parent chain; the panes are
		/// loaded from GetCombinedCharacterFormatting instead.
		/// </summary>
		CharacterStyleInfo CharacterFormatting
		{
			get
			{
				if (CurrentEditableStyle != null)
				{
					return CurrentEditableStyle.CharacterFormatting;
				}
				return null;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				DocumentStyle parentStyle = ParentStyle;
				if (parentStyle != null)
				{
					// Keeps only what differs from the parent chain, so inherited values are not
					// stored as overrides.
					value = value.GetDifferences(parentStyle.CreateCombinedCharacterFormatting());
				}
				if (CurrentEditableStyle != null)
				{
					CurrentEditableStyle.CharacterFormatting = value;
				}
			}
		}

		ParagraphStyleInfo ParagraphFormatting
		{
			get
			{
				if (CurrentEditableStyle != null && CurrentEditableStyle.IsParagraphStyle)
				{
					return CurrentEditableStyle.ParagraphFormatting;
				}
				return null;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				// If the parent is not a paragraph style, the value is stored unreduced.
				ParagraphStyle parentStyle = ParentStyle as ParagraphStyle;
				if (parentStyle != null)
				{
					value = value.GetDifferences(parentStyle.CreateCombinedParagraphFormatting());
				}
				if (CurrentEditableStyle != null && CurrentEditableStyle.IsParagraphStyle)
				{
					CurrentEditableStyle.ParagraphFormatting = value;
				}
			}
		}

		DocumentStyle ParentStyle
		{
			get
			{
				if (CurrentEditableStyle != null)
				{
					return CurrentEditableStyle.ParentStyle;
				}
				return null;
			}
		}

#endregion

#region Public Methods

        /// <summary>
        /// The context is attached before InitializeComponent, so it is already set when the panes
        /// declared in XAML are created.
        /// </summary>
        public EditDocumentStyleDialog(ApplicationContext context)
        {
            WindowUtility.HideIcon(this);
			ContentPane.SetContext(this, context);
			InitializeComponent();
			// The Style page edits this dialog's style, and hands back the style it makes when the
			// kind is changed there.
			editor.SetBinding(EditDocumentStylePane.CurrentEditableStyleProperty,
				new Binding { Source = this, Path = new PropertyPath(CurrentEditableStyleProperty), Mode = BindingMode.TwoWay });
            mInitialized = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

			// Releases the style held by the font pane and disposes the paragraph pane once the
			// window is gone.
			fontEditor.CurrentStyle = null;
			paragraphEditor.Dispose();
        }

		internal void SetInitialParagraphFormatting(ParagraphStyleInfo formatting)
		{
			editor.SetInitialParagraphFormatting(formatting);
		}

#endregion

#region Private Methods

		CharacterStyleInfo GetCombinedCharacterFormatting()
		{
			if (CurrentEditableStyle != null)
			{
				return CurrentEditableStyle.CreateCombinedCharacterFormatting();
			}
			return null;
		}

		ParagraphStyleInfo GetCombinedParagraphFormatting()
		{
			if (CurrentEditableStyle != null && CurrentEditableStyle.IsParagraphStyle)
			{
				return CurrentEditableStyle.CreateCombinedParagraphFormatting();
			}
			return null;
		}

		void btnOK_Click(object sender, RoutedEventArgs e)
		{
			// Commits the visible pane first; otherwise edits made in it would be lost when
			// DialogResult closes the window.
			saveChangesAndHideCurrentEditor();
			DialogResult = true;
		}

		/// <summary>
		/// At most one formatting pane is visible, so only one branch runs. Each branch hands a
		/// clone to the property setter, then clears the pane's style and hides it. The paragraph
		/// and tabs panes both write ParagraphFormatting.
		/// </summary>
		void saveChangesAndHideCurrentEditor()
		{
			if (fontEditor.Visibility == Visibility.Visible)
			{
				CharacterFormatting = fontEditor.CurrentStyle.Clone();
				fontEditor.CurrentStyle = null;
				fontEditor.Visibility = Visibility.Hidden;
			}
			else if (paragraphEditor.Visibility == Visibility.Visible)
			{
				ParagraphFormatting = paragraphEditor.CurrentStyle.Clone();
				paragraphEditor.CurrentStyle = null;
				paragraphEditor.Visibility = Visibility.Hidden;
			}
			else if (tabsEditor.Visibility == Visibility.Visible)
			{
				ParagraphFormatting = tabsEditor.CurrentStyle.Clone();
				tabsEditor.CurrentStyle = null;
				tabsEditor.Visibility = Visibility.Hidden;
			}
		}

		void list_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (!mInitialized)
				return;

			// Saving before loading the new pane means the Tabs pane, for example, starts from
			// formatting that already includes edits just made on the Paragraph page.
			saveChangesAndHideCurrentEditor();
			if (list.SelectedIndex == 0)
			{
				editor.Visibility = Visibility.Visible;
			}
			else if (list.SelectedIndex == 1)
			{
				fontEditor.CurrentStyle = GetCombinedCharacterFormatting().Clone();
				fontEditor.Visibility = Visibility.Visible;
				editor.Visibility = Visibility.Hidden;
			}
			else if (list.SelectedIndex == 2)
			{
				paragraphEditor.CurrentStyle = GetCombinedParagraphFormatting().Clone();
				paragraphEditor.Visibility = Visibility.Visible;
				editor.Visibility = Visibility.Hidden;
			}
			else if (list.SelectedIndex == 3)
			{
				tabsEditor.CurrentStyle = GetCombinedParagraphFormatting().Clone();
				tabsEditor.Visibility = Visibility.Visible;
				editor.Visibility = Visibility.Hidden;
			}
		}

#endregion
	}
}
