/*
 * Edits one EditableStyle at a time, exposed as CurrentEditableStyle. Each time it is assigned,
 * the pane moves its weak property-change listeners to the new style and points two
 * ObjectDataProviders at it, so CombinedCharacterStyle and CombinedParagraphStyle show that
 * style's combined formatting. It also refreshes the filtered, name-sorted views behind the
 * based-on and following combos. Switching the type combo never changes the style in place: it
 * builds a fresh EditableStyle of the other kind and assigns it, keeping paragraph formatting and
 * following style in fields so a switch back restores them. updateControls then enables or
 * disables the fields.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.UI.TemplateSelectors;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Input;

namespace Ralbevio.LannoRex.Dna.UI
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public sealed partial class EditDocumentStylePane : ContentPane, IWeakEventListener
	{
		#region Fields

		/// <summary>
		/// Filtered, name-sorted view that feeds cboBasedOn; it is null while no project is bound.
		/// </summary>
		private ListCollectionView mBasedOnView;
		/// <summary>
		/// View that feeds cboFollowing; its filter reads IsNewStyle and CurrentEditableStyle, so
		/// it must be refreshed when either changes.
		/// </summary>
		private ListCollectionView mFollowingView;
		/// <summary>
		/// Paragraph formatting kept while the style is shown as a character style, or seeded by
		/// SetInitialParagraphFormatting; it is reapplied when the type goes back to paragraph.
		/// </summary>
		private ParagraphStyleInfo mSavedParagraphFormatting;
		/// <summary>
		/// Following style kept across a switch to character type, for the same round trip as the
		/// paragraph formatting.
		/// </summary>
		private ParagraphStyle mSavedFollowingStyle;
		/// <summary>
		/// Set after the first keyboard focus on the name box, so only that first focus selects all
		/// its text.
		/// </summary>
		private bool mSelectedNameText;
		/// <summary>
		/// Calls CreateCombinedCharacterFormatting on whatever object is its ObjectInstance; the
		/// constructor binds CombinedCharacterStyle to its result.
		/// </summary>
		private ObjectDataProvider mCharacterFormattingProvider;
		private ObjectDataProvider mParagraphFormattingProvider;

		#endregion

		#region Dependency Properties

		/// <summary>
		/// Assigning this drives almost everything in the pane through
		/// OnCurrentEditableStyleChanged.
		/// </summary>
		public static readonly DependencyProperty CurrentEditableStyleProperty =
			DependencyProperty.Register(
				"CurrentEditableStyle",
				typeof(EditableStyle),
				typeof(EditDocumentStylePane),
				new FrameworkPropertyMetadata((EditableStyle)null, OnCurrentEditableStyleChanged));

		public static readonly DependencyProperty CombinedParagraphStyleProperty =
			DependencyProperty.Register(
				"CombinedParagraphStyle",
				typeof(ParagraphStyleInfo),
				typeof(EditDocumentStylePane),
				new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty CombinedCharacterStyleProperty =
			DependencyProperty.Register(
				"CombinedCharacterStyle",
				typeof(CharacterStyleInfo),
				typeof(EditDocumentStylePane),
				new FrameworkPropertyMetadata(null));

		/// <summary>
		/// A change here updates control enablement and the following-list template selector.
		/// </summary>
		public static readonly DependencyProperty IsNewStyleProperty =
			DependencyProperty.Register(
				"IsNewStyle",
				typeof(bool),
				typeof(EditDocumentStylePane),
				new FrameworkPropertyMetadata(false, OnIsNewStyleChanged));

		/// <summary>
		/// The key stays private, so only OnCurrentEditableStyleChanged can set IsParagraphStyle;
		/// outside code sees a read-only property.
		/// </summary>
		private static readonly DependencyPropertyKey IsParagraphStylePropertyKey =
			DependencyProperty.RegisterReadOnly(
				"IsParagraphStyle",
				typeof(bool),
				typeof(EditDocumentStylePane),
				new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty IsParagraphStyleProperty =
			EditDocumentStylePane.IsParagraphStylePropertyKey.DependencyProperty;

		/// <summary>
		/// Re-runs updateControls because IsNewStyle controls whether type and based-on can be
		/// edited, then tells the following-list template selector whether to use its replacement
		/// style.
		/// </summary>
		private static void OnIsNewStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var pane = (EditDocumentStylePane)d;
			pane.updateControls();
			((StyleListItemTemplateSelector)pane.Resources["FollowingItemTemplateSelector"]).UseReplacementStyle = (bool)e.NewValue;
		}

		private static void OnCurrentEditableStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var pane = (EditDocumentStylePane)d;

			// Pointing both providers at the new style makes them call the CreateCombined methods
			// on it, which updates the two bound Combined properties.
			pane.mCharacterFormattingProvider.ObjectInstance = e.NewValue;
			pane.mParagraphFormattingProvider.ObjectInstance = e.NewValue;

			var oldStyle = (EditableStyle)e.OldValue;
			// Listeners are removed under the same IsParagraphStyle condition used when they were
			// added, so no subscription is left behind on the old style.
			if (oldStyle != null)
			{
				PropertyChangedEventManager.RemoveListener(oldStyle, pane, "CharacterFormatting");
				PropertyChangedEventManager.RemoveListener(oldStyle, pane, "ParentStyle");
				PropertyChangedEventManager.RemoveListener(oldStyle, pane, "FollowingStyle");
				if (oldStyle.IsParagraphStyle)
					PropertyChangedEventManager.RemoveListener(oldStyle, pane, "ParagraphFormatting");
			}

			// The new style (possibly null) is also handed to the following-list template selector
			// as TocNumberReplacementStyle.
			var newStyle = (EditableStyle)e.NewValue;
			((StyleListItemTemplateSelector)pane.Resources["FollowingItemTemplateSelector"]).TocNumberReplacementStyle = newStyle;
			if (newStyle != null)
			{
				PropertyChangedEventManager.AddListener(newStyle, pane, "CharacterFormatting");
				PropertyChangedEventManager.AddListener(newStyle, pane, "ParentStyle");
				PropertyChangedEventManager.AddListener(newStyle, pane, "FollowingStyle");
				if (newStyle.IsParagraphStyle)
					PropertyChangedEventManager.AddListener(newStyle, pane, "ParagraphFormatting");
			}

			d.SetValue(IsParagraphStylePropertyKey, (newStyle != null) && newStyle.IsParagraphStyle);

			// Both view filters read CurrentEditableStyle, so they must be re-evaluated for the
			// new style.
			if (pane.mBasedOnView != null) pane.mBasedOnView.Refresh();
			if (pane.mFollowingView != null) pane.mFollowingView.Refresh();

			// Index 0 is paragraph and 1 is character. Setting the index raises
			// cboType_SelectionChanged, but it does nothing here because the index already matches
			// the style's kind.
			if (pane.IsParagraphStyle)
			{
				pane.cboType.SelectedIndex = 0;
				pane.cboFollowing.IsEnabled = true;
			}
			else
			{
				pane.cboType.SelectedIndex = 1;
				pane.cboFollowing.IsEnabled = false;
			}

			pane.updateControls();
		}

		#endregion

		public EditDocumentStylePane()
		{
			this.InitializeComponent();

			FocusHelper.SetInitialElement(this, this.txtName);

			// ObjectInstance is left unset here; OnCurrentEditableStyleChanged supplies it when a
			// style is assigned.
			mCharacterFormattingProvider = new ObjectDataProvider { MethodName = "CreateCombinedCharacterFormatting" };
			mParagraphFormattingProvider = new ObjectDataProvider { MethodName = "CreateCombinedParagraphFormatting" };

			// The bindings are one-way: the Combined properties only reflect what the providers
			// compute.
			Binding binding = new Binding();
			binding.Mode = BindingMode.OneWay;
			binding.Source = mCharacterFormattingProvider;
			SetBinding(CombinedCharacterStyleProperty, binding);
			binding = new Binding();
			binding.Mode = BindingMode.OneWay;
			binding.Source = mParagraphFormattingProvider;
			SetBinding(CombinedParagraphStyleProperty, binding);
		}

		#region Public Properties

		internal EditableStyle CurrentEditableStyle
		{
			get { return (EditableStyle)this.GetValue(EditDocumentStylePane.CurrentEditableStyleProperty); }
			set { this.SetValue(EditDocumentStylePane.CurrentEditableStyleProperty, value); }
		}

		public ParagraphStyleInfo CombinedParagraphStyle
		{
			get { return (ParagraphStyleInfo)this.GetValue(EditDocumentStylePane.CombinedParagraphStyleProperty); }
		}

		public CharacterStyleInfo CombinedCharacterStyle
		{
			get { return (CharacterStyleInfo)this.GetValue(EditDocumentStylePane.CombinedCharacterStyleProperty); }
		}

		public bool IsNewStyle
		{
			get { return (bool)this.GetValue(EditDocumentStylePane.IsNewStyleProperty); }
			set { this.SetValue(EditDocumentStylePane.IsNewStyleProperty, value); }
		}

		public bool IsParagraphStyle
		{
			get { return (bool)this.GetValue(EditDocumentStylePane.IsParagraphStyleProperty); }
		}

		#endregion
	
		#region Internal Properties

		private CharacterStyleInfo CharacterFormatting
		{
			get
			{
				if (this.CurrentEditableStyle != null)
					return this.CurrentEditableStyle.CharacterFormatting;
				return null;
			}

			// Throws on null. With a parent style present, the value is replaced by its
			// GetDifferences result against the parent's combined character formatting before it
			// is stored. With no current style, the value is dropped.
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				if (this.ParentStyle != null)
					value = value.GetDifferences(this.ParentStyle.CreateCombinedCharacterFormatting());

				if (this.CurrentEditableStyle != null)
					this.CurrentEditableStyle.CharacterFormatting = value;
			}
		}

		private ParagraphStyleInfo ParagraphFormatting
		{
			get
			{
				if (this.CurrentEditableStyle != null && this.CurrentEditableStyle.IsParagraphStyle)
					return this.CurrentEditableStyle.ParagraphFormatting;
				return null;
			}

			// Same pattern as CharacterFormatting, but differences are taken only when the parent
			// is a ParagraphStyle, and nothing is stored unless the current style is a paragraph
			// style.
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				var parentAsParaStyle = ParentStyle as ParagraphStyle;
				if (parentAsParaStyle != null)
					value = value.GetDifferences(parentAsParaStyle.CreateCombinedParagraphFormatting());

				if (this.CurrentEditableStyle != null && this.CurrentEditableStyle.IsParagraphStyle)
					this.CurrentEditableStyle.ParagraphFormatting = value;
			}
		}

		private DocumentStyle ParentStyle
		{
			get
			{
				if (this.CurrentEditableStyle != null)
					return this.CurrentEditableStyle.ParentStyle;
				return null;
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Only the first focus selects all text, so later clicks into the box keep the caret where
		/// the user puts it.
		/// </summary>
		private void txtName_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (!this.mSelectedNameText)
			{
				this.txtName.SelectAll();
				this.mSelectedNameText = true;
			}
		}

		/// <summary>
		/// Each combo gets its own view over its own collection built from project.DocumentStyles,
		/// so the two filters and refreshes work independently.
		/// </summary>
		protected override void BindToProject(Project oldProject, Project project)
		{
			if (project != null)
			{
				this.mBasedOnView =
					new ListCollectionView(new TemporaryObservableCollection<DocumentStyle>(project.DocumentStyles));
				this.mFollowingView =
					new ListCollectionView(new TemporaryObservableCollection<DocumentStyle>(project.DocumentStyles));

				// Only styles that the current EditableStyle accepts as a parent pass; with no
				// current style the list is empty.
				this.mBasedOnView.Filter = item => {
					var style = item as DocumentStyle;
					if (style == null) return false;
					var editable = CurrentEditableStyle;
					if (editable == null) return false;
					return editable.IsValidParentStyle(style);
				};
				// Parsed as "current style is a paragraph style" AND ("item is the TocNumber
				// standard style while IsNewStyle" OR "item is a ParagraphStyle"). So editing a
				// character style leaves the list empty, and the TocNumber entry is offered for
				// new styles even if it is not a ParagraphStyle.
				this.mFollowingView.Filter = item =>
					(CurrentEditableStyle != null && CurrentEditableStyle.IsParagraphStyle)
					&& (((item is DocumentStyle) && (((DocumentStyle)item).StandardId == StandardStyleId.TocNumber) && this.IsNewStyle) || item is ParagraphStyle);

				// add sorting
				var customSorter = new SortDescription("Name", ListSortDirection.Ascending);
				this.mBasedOnView.SortDescriptions.Add(customSorter);
				this.mFollowingView.SortDescriptions.Add(customSorter);
			}
			else
			{
				this.mBasedOnView = null;
				this.mFollowingView = null;
			}

			this.cboBasedOn.ItemsSource = this.mBasedOnView;
			this.cboFollowing.ItemsSource = this.mFollowingView;

			this.updateControls();
		}

		/// <summary>
		/// Standard styles can't be renamed, and type and based-on are editable only for a new
		/// style. For a paragraph style it first refreshes the following view and reselects the
		/// following style, because the filter depends on IsNewStyle.
		/// </summary>
		private void updateControls()
		{
			if (IsParagraphStyle)
			{
				if (this.mFollowingView != null) this.mFollowingView.Refresh();
				this.showFollowingStyle();

				if (Context != null)
				{
					bool current = CurrentEditableStyle.IsStandardStyle;
					txtName.IsEnabled = !current;
					cboType.IsEnabled = !current && IsNewStyle;
					cboBasedOn.IsEnabled = !current && IsNewStyle;
				}
				else
				{
					// Without a context, the name box stays enabled regardless of whether the
					// style is standard.
					txtName.IsEnabled = true;
					cboType.IsEnabled = IsNewStyle;
					cboBasedOn.IsEnabled = IsNewStyle;
				}
			}
			else
			{
				txtName.IsEnabled = (CurrentEditableStyle != null && !CurrentEditableStyle.IsStandardStyle);
				cboType.IsEnabled = IsNewStyle;
				cboBasedOn.IsEnabled = IsNewStyle;
			}
		}

		/// <summary>
		/// Seeds the formatting that changeExistingStyleToParagraph will apply the first time the
		/// type becomes paragraph.
		/// </summary>
		internal void SetInitialParagraphFormatting(ParagraphStyleInfo formatting)
		{
			mSavedParagraphFormatting = formatting;
		}

		/// <summary>
		/// Acts only when the selection disagrees with the style's kind and a controller is
		/// available. The actual switch happens by replacing CurrentEditableStyle.
		/// </summary>
		private void cboType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (CurrentEditableStyle != null && Context != null && Context.Controller != null)
			{
				if (this.cboType.SelectedIndex == 0 && !CurrentEditableStyle.IsParagraphStyle)
					this.changeExistingStyleToParagraph(CurrentEditableStyle);
				else if (this.cboType.SelectedIndex == 1 && CurrentEditableStyle.IsParagraphStyle)
					this.changeExistingStyleToCharacter(CurrentEditableStyle);
			}
		}

		/// <summary>
		/// A selected item that is not a ParagraphStyle sets FollowingStyle to null.
		/// </summary>
		private void cboFollowing_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (CurrentEditableStyle != null && CurrentEditableStyle.IsParagraphStyle && Context != null && Context.Controller != null)
				CurrentEditableStyle.FollowingStyle = this.cboFollowing.SelectedItem as ParagraphStyle;
		}

		/// <summary>
		/// Builds a character-type copy carrying name, parent and character formatting. The
		/// paragraph-only values are kept in fields so a later switch back can restore them.
		/// </summary>
		private void changeExistingStyleToCharacter(EditableStyle style)
		{
			var name = style.Name;
			var parent = style.ParentStyle;
			var characterFormatting = style.CharacterFormatting;

			this.mSavedParagraphFormatting = style.ParagraphFormatting;
			this.mSavedFollowingStyle = style.FollowingStyle;

			var newNodeHost = new EditableStyle(style.Project, false);
			newNodeHost.Name = name;
			newNodeHost.ParentStyle = parent;
			newNodeHost.CharacterFormatting = characterFormatting;
			this.CurrentEditableStyle = newNodeHost;
		}

		/// <summary>
		/// Carries over name, parent and character formatting, plus any paragraph formatting and
		/// following style kept from an earlier switch. Assigning CurrentEditableStyle at the end
		/// rewires listeners, views and controls.
		/// </summary>
		private void changeExistingStyleToParagraph(EditableStyle style)
		{
			var name = style.Name;
			var parent = style.ParentStyle;
			var characterFormatting = style.CharacterFormatting;

			var newNodeHost = new EditableStyle(style.Project, true);
			newNodeHost.Name = name;
			try
			{
				newNodeHost.ParentStyle = parent;
			}
			catch (ArgumentException)
			{
				// If the setter rejects the old parent with ArgumentException, the project's
				// Normal standard style becomes the parent instead.
				newNodeHost.ParentStyle = Context.Project.GetStandardStyle(StandardStyleId.Normal);
			}
			newNodeHost.CharacterFormatting = characterFormatting;

			if (this.mSavedParagraphFormatting != null)
				newNodeHost.ParagraphFormatting = this.mSavedParagraphFormatting;

			if (this.mSavedFollowingStyle != null)
				newNodeHost.FollowingStyle = this.mSavedFollowingStyle;

			this.CurrentEditableStyle = newNodeHost;
		}

		private void cboFontName_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var ribbonCombo = (ActiproSoftware.Windows.Controls.Ribbon.Controls.ComboBox)sender;
			// A typeface is accepted only when exactly one item was added and it is a
			// NamedTypeface; anything else takes the reject path.
			NamedTypeface typeface = (e.AddedItems.Count == 1) ? (e.AddedItems[0] as NamedTypeface) : null;

			// Check if we should reject this change
			if (typeface == null)
			{
				if (e.RemovedItems.Count == 1)
				{
					// Bad item selected, restore prior value
					ribbonCombo.SelectedItem = e.RemovedItems[0];
				}
				else
				{
					// The custom value isn't supported, restore prior value
					TypefaceValueCommandParameter candidateCommandParameter =
						(TypefaceValueCommandParameter)ribbonCombo.CommandParameter;
					// CanExecute is called for its effect on the parameter: UpdatedValue is read
					// back from it afterwards and reselected in the combo.
					ribbonCombo.Command.CanExecute(candidateCommandParameter);
					ribbonCombo.SelectedItem = candidateCommandParameter.UpdatedValue;
				}
				return;
			}

			// Update the value
			TypefaceValueCommandParameter commandParameter = (TypefaceValueCommandParameter)ribbonCombo.CommandParameter;
			// Commit action makes the command apply the chosen typeface rather than preview it.
			commandParameter.Value = typeface;
			commandParameter.Action = ValueCommandParameterAction.Commit;
			ribbonCombo.Command.Execute(commandParameter);
		}

		/// <summary>
		/// Returns true for every PropertyChangedEventManager event to report it handled, and false
		/// for any other manager.
		/// </summary>
		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(PropertyChangedEventManager))
			{
				var args = e as System.ComponentModel.PropertyChangedEventArgs;
				if (args != null)
				{
					switch (args.PropertyName)
					{
						case "CharacterFormatting":
							this.mCharacterFormattingProvider.Refresh();
							break;

						case "ParagraphFormatting":
							this.mParagraphFormattingProvider.Refresh();
							break;

						// Combined formatting depends on the parent, so both providers must
						// recompute when the parent changes.
						case "ParentStyle":
							mCharacterFormattingProvider.Refresh();
							mParagraphFormattingProvider.Refresh();
							break;

						case "FollowingStyle":
							this.showFollowingStyle();
							break;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// A real style shows its following style even when that is null. Otherwise, with no
		/// following style set, the combo shows the project's TocNumber standard style, which
		/// matches the entry the following filter lets in for new styles.
		/// </summary>
		private void showFollowingStyle()
		{
			if (this.CurrentEditableStyle.IsReal)
				this.cboFollowing.SelectedItem = this.CurrentEditableStyle.FollowingStyle;
			else
			{
				if (this.CurrentEditableStyle.FollowingStyle != null)
					this.cboFollowing.SelectedItem = this.CurrentEditableStyle.FollowingStyle;
				else
					this.cboFollowing.SelectedItem = this.CurrentEditableStyle.Project.GetStandardStyle(StandardStyleId.TocNumber);
			}
		}

		#endregion
	}
}
