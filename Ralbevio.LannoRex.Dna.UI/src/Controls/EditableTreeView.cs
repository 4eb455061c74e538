/*
 * Adds in-place renaming to a tree view. BeginEdit records the edited data item, sets IsEditing,
 * EditingTreeViewItem and EditingText, and focuses the item's PART_EditControl; EndEdit clears
 * that state and raises ApplyEdit unless the edit was cancelled. F2 starts an edit, Enter applies
 * it and Escape cancels it, and losing focus or changing the selection also applies it. A slow
 * second click on the already selected item starts an edit once the system double-click time has
 * passed, through a thread-pool wait and a dispatcher callback, while a real double-click
 * suppresses it. Events fire in the order BeforeEdit, EditStarted, AfterEdit, ApplyEdit.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;

namespace Ralbevio.LannoRex.Dna.UI.Controls {
	#region InlineEditableTreeView

	internal class EditableTreeView : TreeViewPlus {


        #region Private fields

        /// <summary>
        /// The item that was selected when the selection last changed; only a click on this item
        /// can queue a delayed edit.
        /// </summary>
        object			mAllowedEditItem;
		/// <summary>
		/// Data context of the selected item under the last left press, cleared on every release; a
		/// non-null value at mouse-up means the release completes a press on the selected item.
		/// </summary>
		object			mMouseDownItem;
		/// <summary>
		/// Data item being edited, kept so EndEdit can still report it after the editing properties
		/// are cleared.
		/// </summary>
		object			mEditingItem;
		/// <summary>
		/// Set by a double-click or by a press on the item already being edited, and stops the next
		/// delayed edit from starting.
		/// </summary>
		bool			mSuppressDelayedEdit;
		/// <summary>
		/// True from queuing a delayed edit until its dispatcher callback runs, so at most one
		/// delayed edit is pending.
		/// </summary>
		bool			mIsDelayedEditing;
        TextBox mEditTextBox;
		#endregion // Private fields

		#region Constructor

		public EditableTreeView() {
            mEditTextBox = new TextBox();
		}

		#endregion // Constructor
		#region Dependency Properties

		#region IsEditing

		private static readonly DependencyPropertyKey IsEditingPropertyKey =
			DependencyProperty.RegisterReadOnly("IsEditing", typeof(bool), typeof(EditableTreeView),
			new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Identifies the read-only <see cref="IsEditing"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsEditingProperty =
			IsEditingPropertyKey.DependencyProperty;

		/// <summary>
		/// Gets whether an item is currently being edited.  This is a dependency property.
		/// </summary>
		public bool IsEditing {
			get { return (bool)GetValue(IsEditingProperty); }
			private set { SetValue(IsEditingPropertyKey, value); }
		}

		#endregion // IsEditing
		#region EditingTreeViewItem

		private static readonly DependencyPropertyKey EditingTreeViewItemPropertyKey =
			DependencyProperty.RegisterReadOnly("EditingTreeViewItem", typeof(TreeViewItem), typeof(EditableTreeView),
				new FrameworkPropertyMetadata(null));

		/// <summary>
		/// Identifies the read-only <see cref="EditingTreeViewItem"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty EditingTreeViewItemProperty =
			EditingTreeViewItemPropertyKey.DependencyProperty;

		/// <summary>
		/// Gets the tree-view item currently being edited.  This is a dependency property.
		/// </summary>
		public TreeViewItem EditingTreeViewItem {
			get { return (TreeViewItem)GetValue(EditingTreeViewItemProperty); }
			private set { SetValue(EditingTreeViewItemPropertyKey, value); }
		}

		#endregion // EditingTreeViewItem

		#region EditingText

		/// <summary>
		/// Identifies the <see cref="EditingText"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty EditingTextProperty =
			DependencyProperty.Register("EditingText", typeof(string), typeof(EditableTreeView));

		/// <summary>
		/// Gets or sets the text that is bound to the editing control.  This is a dependency property.
		/// </summary>
		public string EditingText {
			get { return (string)GetValue(EditingTextProperty); }
			set { SetValue(EditingTextProperty, value); }
		}

		#endregion // EditingText

		#endregion // Dependency Properties
		#region Public Methods

		/// <summary>
		/// Begins editing the given data item.
		/// </summary>
		/// <param name="item">The data item to be edited.</param>
		public void BeginEdit(object item) {
			if (item == null)
				return;
			// Any edit in progress is applied first, so at most one item is edited at a time.
			EndEdit(false);

			TreeViewItem treeViewItem = GetTreeViewItem(item, true);
			if (treeViewItem != null) {
				// BeforeEdit handlers receive empty text and may replace it with the starting
				// text, or set Cancel; the Text they leave becomes EditingText.
				TreeViewApplyEditEventArgs args = new TreeViewApplyEditEventArgs(item, String.Empty);
				OnBeforeEdit(args);
				if (args.Cancel)
					return;

				// Editing state is recorded before the edit control is focused; EndEdit reads
				// mEditingItem and EditingText to report the result.
				mEditingItem = item;
				EditingText = args.Text;
				EditingTreeViewItem = treeViewItem;
				IsEditing = true;


				object target = findEditControl(treeViewItem, item);

				UIElement element = target as UIElement;
				if (element != null) {
					// The focus handler is attached only after focusing, so the focus move itself
					// does not end the edit; a later loss of keyboard focus applies it.
					element.Focus();
					element.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(editControl_LostKeyboardFocus);
				}

				// Target is null when no edit control was found, and EditStarted still fires.
				TreeViewEditStartedEventArgs e = new TreeViewEditStartedEventArgs(item, treeViewItem, target);

				OnEditStarted(e);
			}
		}

		/// <summary>
		/// The handler unhooks itself first, so one focus loss applies the edit only once.
		/// </summary>
		void editControl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
			((UIElement)sender).LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(editControl_LostKeyboardFocus);
			EndEdit(false);
		}

		/// <summary>
		/// Looks for an element named PART_EditControl inside the item's PART_Header presenter,
		/// first through ItemTemplate, then through a matching DataTemplate from this control's own
		/// Resources; returns null when the item has no template, no header presenter or no match.
		/// </summary>
		object findEditControl(TreeViewItem treeViewItem, object target) {
			if (treeViewItem.Template != null) {
				ContentPresenter presenter = treeViewItem.Template.FindName("PART_Header", treeViewItem) as ContentPresenter;
				if (presenter != null) {
					if (ItemTemplate != null) {
						object ret = ItemTemplate.FindName("PART_EditControl", presenter);
						if (ret != null)
							return ret;
					}

					if (target != null) {
						Type targetType = target.GetType();
						DataTemplate dt = null;
						DataTemplate bestMatchDt = null;
						// An exact DataType match wins and stops the scan; otherwise the last
						// template whose DataType is assignable from the item's type is kept. For
						// example, with templates for Node and Folder and a Folder item, Folder is
						// chosen; with only Node present, Node is chosen.
						foreach (object o in Resources) {
							if (o is DictionaryEntry) {
								DataTemplate template = ((DictionaryEntry)o).Value as DataTemplate;
								if (template != null) {
									Type t = template.DataType as Type;
									if (t != null) {
										if (t == targetType) {
											bestMatchDt = template;
											break;
										} else if (t.IsAssignableFrom(targetType)) {
											dt = template;
										}
									}
								}
							}
						}
						bestMatchDt = bestMatchDt ?? dt;


						if (bestMatchDt != null) {
							object ret = bestMatchDt.FindName("PART_EditControl", presenter);
							if (ret != null)
								return ret;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Cancels any active edit that may be on-going.
		/// </summary>
		/// <param name="cancel">True if canceling the actively edited item.</param>
		public void EndEdit(bool cancel) {
			// Does nothing without an active edit, so focus loss, selection change, Enter and
			// BeginEdit can all call it freely.
			if (IsEditing) {

				object item = mEditingItem;

				// AfterEdit handlers see the current text and the cancel flag, and may change Text
				// or set Cancel to stop ApplyEdit.
				TreeViewApplyEditEventArgs aea = new TreeViewApplyEditEventArgs(item, EditingText);
				aea.Cancel = cancel;
				OnAfterEdit(aea);

				string text = aea.Text;

				// State is cleared before ApplyEdit runs, so its handlers see IsEditing false and
				// can start a new edit without this call ending it.
				mEditingItem = null;
				IsEditing = false;
				EditingTreeViewItem = null;
				EditingText = null;

                if (!aea.Cancel) {
					ApplyTreeViewEditEventArgs e = new ApplyTreeViewEditEventArgs(item, text);
					OnApplyEdit(e);
				}
			}
		}

		#endregion // Public Methods

		#region Base Class Overrides

		protected override void OnLostFocus(RoutedEventArgs e) {
			EndEdit(false);
			base.OnLostFocus(e);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e) {
			if (e == null)
				throw new ArgumentNullException("e");

			// The base handler runs first. Enter and Escape are then marked handled so they go no
			// further while editing; F2 is left unhandled, and BeginEdit ignores a null
			// SelectedItem.
			base.OnPreviewKeyDown(e);

			if (IsEditing) {
				if (e.Key == Key.Return) {
					EndEdit(false);
					e.Handled = true;
				}
				else if (e.Key == Key.Escape) {
					EndEdit(true);
					e.Handled = true;
				}
			}
			else if (e.Key == Key.F2) {
				BeginEdit(this.SelectedItem);
			}

		}

		/// <summary>
		/// The edit is applied to the old item before the selection moves. The new item becomes the
		/// only one a slow click may edit, and the pending press is dropped, so the click that
		/// selects an item never starts its edit too.
		/// </summary>
		protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e) {
			EndEdit(false);
			base.OnSelectedItemChanged(e);
			this.mAllowedEditItem = this.SelectedItem;
			this.mMouseDownItem = null;
		}

		protected override void OnPreviewMouseDown(MouseButtonEventArgs e) {
			if (e == null)
				throw new ArgumentNullException("e");

			base.OnMouseDown(e);

			// Only a left press on the selected item counts, and only while the tree already has
			// keyboard focus, so a click that first focuses the tree does not start an edit.
			if (e.ChangedButton == MouseButton.Left && this.mAllowedEditItem != null && this.IsKeyboardFocusWithin) {
				// Get the tree-view item under the mouse cursor.
				TreeViewItem treeViewItem = this.GetTreeViewItem(this.mAllowedEditItem, false);
				if (treeViewItem != null && pointIsOverItem(treeViewItem, e)) {
					// A press on the item being edited suppresses the delayed edit that the
					// matching release would otherwise queue.
					if (IsEditing && EditingTreeViewItem == treeViewItem) {
						this.mSuppressDelayedEdit = true;
						return;
					}
					this.mMouseDownItem = treeViewItem.DataContext;
				}
			}
		}

		/// <summary>
		/// Hit-tests only the header presenter when the template has PART_Header, so clicks on an
		/// expanded item's child rows do not count; without one it tests the whole item.
		/// </summary>
		static bool pointIsOverItem(TreeViewItem item, MouseButtonEventArgs e) {
			if (item.Template != null) {
				ContentPresenter presenter = item.Template.FindName("PART_Header", item) as ContentPresenter;
				if (presenter != null)
					return presenter.InputHitTest(e.GetPosition(presenter)) != null;
			}
			return item.InputHitTest(e.GetPosition(item)) != null;
		}

		protected override void OnPreviewMouseUp(MouseButtonEventArgs e) {
			if (e == null)
				throw new ArgumentNullException("e");

			base.OnMouseUp(e);

			// The suppress flag is read on every release and reset unless a delayed edit is pending,
			// in which case the delayed callback resets it after reading it.
			bool suppress = this.mSuppressDelayedEdit;
			if (!mIsDelayedEditing)
				this.mSuppressDelayedEdit = false;

			if (e.ChangedButton == MouseButton.Left) {
				object item = this.mMouseDownItem;
				this.mMouseDownItem = null;

				// Verify that this is a second click on a selected item that is not editing.
				if (!this.IsEditing && !mIsDelayedEditing && this.mAllowedEditItem != null && item != null) {

					// Get the tree-view item under the mouse cursor.
					TreeViewItem treeViewItem = this.GetTreeViewItem(this.mAllowedEditItem, false);
					if (treeViewItem != null && pointIsOverItem(treeViewItem, e) && !suppress) {
						// Set before queuing, so further clicks during the wait cannot queue a
						// second delayed edit.
						this.mIsDelayedEditing = true;
						ThreadPool.QueueUserWorkItem(this.delayedEdit, this.mAllowedEditItem);
					}
				}
			}

		}

		/// <summary>
		/// Runs on a thread-pool thread. It waits the system double-click time plus 50 ms so that a
		/// click which turns into a double-click has already set the suppress flag, then returns to
		/// the UI thread. For example, a 500 ms double-click time gives a 550 ms wait.
		/// </summary>
		void delayedEdit(object editItem) {
			Thread.Sleep(System.Windows.Forms.SystemInformation.DoubleClickTime + 50);
			this.Dispatcher.BeginInvoke((WaitCallback)this.finishDelayedEdit, editItem);
		}

		/// <summary>
		/// On the UI thread the edit starts only if nothing suppressed it, the control is still
		/// loaded and focused, and the same item is still selected; otherwise the flag is reset so
		/// it does not affect the next click.
		/// </summary>
		void finishDelayedEdit(object editItem) {
			this.mIsDelayedEditing = false;
			if (!this.mSuppressDelayedEdit && IsLoaded && this.IsKeyboardFocusWithin && this.mAllowedEditItem == editItem) {
				this.BeginEdit(editItem);
				return;
			}
			this.mSuppressDelayedEdit = false;
		}

		protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e) {
			if (e == null)
				throw new ArgumentNullException("e");

			base.OnPreviewMouseDoubleClick(e);

			if (e.ChangedButton == MouseButton.Left) {
				// Suppress any delay-triggered editing that will take place on the
				// second click of this double click.
				this.mSuppressDelayedEdit = true;
			}
		}
		#endregion // Base Class Overrides

		#region Events

		#region BeforeEdit

		/// <summary>
		/// Event fired before an edit is started.
		/// </summary>
		public event EventHandler<TreeViewApplyEditEventArgs> BeforeEdit;

		/// <summary>
		/// Raises the <see cref="BeforeEdit"/> event.
		/// </summary>
		protected virtual void OnBeforeEdit(TreeViewApplyEditEventArgs e) {
			// The delegate is copied to a local first, so a handler removed between the null check
			// and the call cannot cause a null call; the other raisers do the same.
			EventHandler<TreeViewApplyEditEventArgs> handler = BeforeEdit;
			if (handler != null)
				handler(this, e);
		}

		#endregion // BeforeEdit
		#region AfterEdit

		/// <summary>
		/// Event fired after an edit is completed.
		/// </summary>
		public event EventHandler<TreeViewApplyEditEventArgs> AfterEdit;

		/// <summary>
		/// Raises the <see cref="AfterEdit"/> event.
		/// </summary>
		protected virtual void OnAfterEdit(TreeViewApplyEditEventArgs e) {
			EventHandler<TreeViewApplyEditEventArgs> handler = AfterEdit;
			if (handler != null)
				handler(this, e);
		}

		#endregion // AfterEdit

		#region EditStarted

		/// <summary>
		/// Event fired after an edit is started.
		/// </summary>
		public event EventHandler<TreeViewEditStartedEventArgs> EditStarted;

		/// <summary>
		/// Raises the <see cref="EditStarted"/> event.
		/// </summary>
		protected virtual void OnEditStarted(TreeViewEditStartedEventArgs e) {
			EventHandler<TreeViewEditStartedEventArgs> handler = EditStarted;
			if (handler != null)
				handler(this, e);
		}

		#endregion // EditStarted

		#region ApplyEdit

		/// <summary>
		/// Event fired when an edit value should be applied to an item.
		/// </summary>
		public event EventHandler<ApplyTreeViewEditEventArgs> ApplyEdit;

		/// <summary>
		/// Raises the <see cref="ApplyEdit"/> event.
		/// </summary>
		protected virtual void OnApplyEdit(ApplyTreeViewEditEventArgs e) {
			EventHandler<ApplyTreeViewEditEventArgs> handler = ApplyEdit;
			if (handler != null)
				handler(this, e);
		}

		#endregion // ApplyEdit 
		#endregion // Events
	}

	#endregion // InlineEditableTreeView
}
