/*
 * Presents the open project as an editable tree and turns user gestures on it into undoable
 * controller actions. Mode picks the tree's root and context menu and decides which commands
 * apply, and resetTree rebuilds the tree whenever Mode or the bound project changes. Drag-and-drop
 * runs through a TreeDragController. QueryCanDrop and Drop both call the same handleDrop methods:
 * with doDrop false they only preview the effect, and with true they carry out the moves inside
 * one held transaction. Selection flows from the tree into ActiveCategory, ActiveSection and the
 * SelectedItem dependency property, which the command handlers read. A weakly held cache maps tree
 * items to the panes they open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using ActiproSoftware.Windows.Controls.Ribbon.UI;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.UI.Controls;
using Ralbevio.LannoRex.Dna.UI.Commands;
using Ralbevio.LannoRex.Dna.UI.Converters;

namespace Ralbevio.LannoRex.Dna.UI
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    partial class ProjectExplorerTree : ContentPane, IDisposable
    {
        #region Constants

        private const int DefaultDispatcherWaitTimeout = 30000;

        #endregion

        #region Data Members

        /// <summary>
        /// Cache that ties tree items to the pane creators that open them. Entries hold their items
        /// weakly, and dead entries are pruned whenever getInfoForNode or SelectWindowItem walks
        /// the list.
        /// </summary>
        private List<TreeNodeWithPaneInfo> mNodeInfoList;
        /// <summary>
        /// A single converter shared by every instance, used only to phrase an online review's
        /// closing time in its screen tip.
        /// </summary>
        private static FutureRelativeDateTimeConverter mFutureDateTimeOffsetConverter = new FutureRelativeDateTimeConverter();
        /// <summary>
        /// Transaction opened by executeAddCategory and left open while the new category is renamed
        /// in place. finishTransaction seals it and sets this field back to null.
        /// </summary>
        private MergableTransactionAction mNewItemTransaction;
        /// <summary>
        /// Created in the constructor and disposed in Dispose. Its begin, can-drop, drop and
        /// drag-over events drive all drag-and-drop handling in this pane.
        /// </summary>
        private TreeDragController mDragController;
        /// <summary>
        /// The collapsed item under the pointer during a drag, together with the time the pointer
        /// reached it. DragOver expands the item once the hover has lasted long enough, and
        /// DragLeave clears the item.
        /// </summary>
        private TreeViewItem mDraggedOverItem;
        private DateTimeOffset mDraggedItemDelayStart;
        /// <summary>
        /// Set when, in SectionSelection mode, the selection moves from one Section to another.
        /// executeAddSection places a new section after the active one in that mode only once this
        /// is true.
        /// </summary>
        private bool mSelectedDifferentSection;
        /// <summary>
        /// The item under the left button when it was pressed, unless that item was being edited.
        /// MouseLeftButtonUp compares against it to detect a complete click in CategoryPopup mode.
        /// </summary>
        private TreeViewItem mMouseDownItem;

        #endregion

        #region Events

        /// <summary>
        /// Raised by activateItem in the modes that are neither Full nor CategoryPopup, when the
        /// user double-clicks or presses Return on an item.
        /// </summary>
        public event EventHandler ItemActivated;
        /// <summary>
        /// Raised on every change of the SelectedItem dependency property, after the tree's own
        /// selection has been brought in line.
        /// </summary>
        public event EventHandler SelectedItemChanged;

        #endregion

        #region Properties

        /// <summary>
        /// The default is Full. Any change calls resetTree, which clears the tree and rebuilds it
        /// with the root and context menu for the new mode.
        /// </summary>
        public static DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(ProjectExplorerTreeMode),
                                        typeof(ProjectExplorerTree),
                                        new FrameworkPropertyMetadata(ProjectExplorerTreeMode.Full, OnModeChanged));

        /// <summary>
        /// Holds the selection as callers see it. In CategoryPopup mode this differs from the
        /// tree's own item; getInternalSelectedItem and getExternalSelectedItem convert between the
        /// two forms.
        /// </summary>
        public static DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object),
                                        typeof(ProjectExplorerTree),
                                        new FrameworkPropertyMetadata(null, OnSelectedItemChanged));

        public ProjectExplorerTreeMode Mode
        {
            get { return (ProjectExplorerTreeMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Command behind the context menu's generate entry. canGenerateFromItem rewrites its Label
        /// on every query so that it names the selected snapshot.
        /// </summary>
        private readonly RibbonCommand mGenerateFromItem = new RibbonCommand("Generate", typeof(SpecCommands), string.Empty,
                                                                             CommandUtility.MakeResourcePath(
                                                                                 "/Images/Commands/GenerateSpec32.png"),
                                                                             CommandUtility.MakeResourcePath(
                                                                                 "/Images/Commands/GenerateSpec.png"));

        public RibbonCommand GenerateFromItem
        {
            get { return mGenerateFromItem; }
        }

        /// <summary>
        /// Same pattern for comparisons: canGenerateComparisonFromItem relabels this command from
        /// the selected snapshot.
        /// </summary>
        private readonly RibbonCommand mGenerateComparisonFromItem = new RibbonCommand("GenerateComparison", typeof(SpecCommands), string.Empty,
                                                                             CommandUtility.MakeResourcePath(
                                                                                 "/Images/Commands/SetFullComparison32.png"),
                                                                             CommandUtility.MakeResourcePath(
                                                                                 "/Images/Commands/SetFullComparison32.png"));

        public RibbonCommand GenerateComparisonFromItem
        {
            get { return mGenerateComparisonFromItem; }
        }

        #endregion

        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public ProjectExplorerTree()
        {
            InitializeComponent();
            FocusHelper.SetInitialElement(this, tree);

            // Walks the items of the Ribbon menu nested as the first child of the first item in
            // the FullContextMenu resource, and binds the two generate commands by each element's
            // Tag. The casts assume exactly this nesting; any other layout in the resource throws
            // here, during construction.
            foreach (FrameworkElement element in ((ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu)((StackPanel)((ContextMenu)Resources["FullContextMenu"]).Items[0]).Children[0]).Items)
            {
                string tag = element.Tag as string;
                if (tag == "btnGenerate")
                {
                    ((ActiproSoftware.Windows.Controls.Ribbon.Controls.Button)element).Command = GenerateFromItem;
                }
                else if (tag == "btnGenerateComparison")
                {
                    ((ActiproSoftware.Windows.Controls.Ribbon.Controls.Button)element).Command = GenerateComparisonFromItem;
                }
            }
            mNodeInfoList = new List<TreeNodeWithPaneInfo>();

            // The drag controller reports begin, can-drop, drop and drag-over through the handlers
            // wired below. The tree's DragLeave is hooked directly so that the hover-to-expand
            // state resets when the pointer leaves the tree.
            mDragController = new TreeDragController(tree, true, true);
            mDragController.QueryBeginDrag += mDragController_QueryBeginDrag;
            mDragController.QueryCanDrop += mDragController_QueryCanDrop;
            mDragController.Drop += mDragController_Drop;
            mDragController.DragOver += mDragController_DragOver;
            tree.DragLeave += tree_DragLeave;
            // Between-items is only the starting indicator. QueryCanDrop switches to OntoItem
            // while Shift is held or when requirements are dragged.
            mDragController.DefaultIndicatorType = DropIndicatorType.BetweenItems;

            // The Loaded handler applies any SelectedItem set before the control was loaded,
            // because OnSelectedItemChanged selects in the tree only once IsLoaded is true.
            Loaded += ProjectExplorerTree_Loaded;

            // Press and release handlers that together detect a full click on one item; they close
            // the owning popup in CategoryPopup mode.
            tree.PreviewMouseLeftButtonDown += tree_PreviewMouseLeftButtonDown;
            tree.MouseLeftButtonUp += tree_MouseLeftButtonUp;
        }

        private void tree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // FindAncestor walks up from the element actually hit to its TreeViewItem, so a click
            // on a node's text or icon counts as a click on the node.
            TreeViewItem itemTarget = TreeUtility.FindAncestor<TreeViewItem>(e.OriginalSource as DependencyObject);

            // A press on the item being renamed is not recorded, so clicking inside the editor
            // never counts as a closing click.
            if (itemTarget != tree.EditingTreeViewItem)
            {
                mMouseDownItem = itemTarget;
            }
        }

        private void tree_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem itemTarget = TreeUtility.FindAncestor<TreeViewItem>(e.OriginalSource as DependencyObject);

            // The popup closes only when press and release land on the same item, that item is not
            // being edited, and the tree is in CategoryPopup mode. The recorded press is cleared
            // in every case.
            if ((itemTarget == mMouseDownItem) &&
                (itemTarget != tree.EditingTreeViewItem) &&
                (Mode == ProjectExplorerTreeMode.CategoryPopup))
            {
                closeOwningPopup();
            }

            mMouseDownItem = null;
        }

        private static void closeOwningPopup()
        {
            // Closes every open Ribbon popup, not only the one hosting this tree, and gives
            // LostFocus as the reason.
            PopupControlService.CloseAllPopups(ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupCloseReason.LostFocus);
        }

        private void ProjectExplorerTree_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies a SelectedItem assigned before loading. The value is first mapped to its
            // tree form, so in CategoryPopup mode a null or EmptyCategory.Instance selection
            // highlights the root categories node.
            if (tree.SelectedItem != SelectedItem)
            {
                tree.SelectItem(getInternalSelectedItem(SelectedItem));
            }
        }

        public void Dispose()
        {
            // Releases the drag controller created in the constructor.
            mDragController.Dispose();
        }

        protected override string CalculateTitle()
        {
            return Properties.Resources.ProjectExplorerTree_Title;
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Converts the new value to tree form and selects it only when the tree is loaded and
            // shows something else. When the change came from tree_SelectedItemChanged, the tree
            // already shows that item, which stops the update from looping.
            ProjectExplorerTree explorer = (ProjectExplorerTree)d;
            object internalNewValue = explorer.getInternalSelectedItem(e.NewValue);
            if (explorer.tree.SelectedItem != internalNewValue && explorer.IsLoaded)
            {
                explorer.tree.SelectItem(internalNewValue);
            }
            // Records a switch from one section to another for executeAddSection. A first
            // selection of a section from nothing does not count, because OldValue must also be a
            // Section.
            if (explorer.Mode == ProjectExplorerTreeMode.SectionSelection &&
                e.OldValue is Section &&
                e.NewValue is Section)
            {
                explorer.mSelectedDifferentSection = true;
            }

            explorer.OnSelectedItemChanged(EventArgs.Empty);
        }

        /// <summary>
        /// In CategoryPopup mode the tree has one root, the project's root categories collection,
        /// which stands for "no category". Both null and EmptyCategory.Instance map to it. Every
        /// other value, and every value in the other modes, passes through unchanged.
        /// </summary>
        private object getInternalSelectedItem(object externalSelectedItem)
        {
            if (Mode == ProjectExplorerTreeMode.CategoryPopup)
            {
                if (externalSelectedItem == EmptyCategory.Instance ||
                    externalSelectedItem == null)
                {
                    return Context.Project.RootSubcategories;
                }
            }
            return externalSelectedItem;
        }

        /// <summary>
        /// Reverses getInternalSelectedItem: in CategoryPopup mode, selecting the root categories
        /// collection reports EmptyCategory.Instance, so callers never receive the collection
        /// itself. The type test matches any collection of that type, not only the project's root
        /// instance.
        /// </summary>
        private object getExternalSelectedItem(object internalSelectedItem)
        {
            if (Mode == ProjectExplorerTreeMode.CategoryPopup &&
                internalSelectedItem is ReferenceTargetCollection<Category, Category>)
            {
                return EmptyCategory.Instance;
            }
            return internalSelectedItem;
        }

        protected override void BindToProject(Project oldProject, Project project)
        {
            // Binding a different project, or none, rebuilds the tree from scratch.
            resetTree();
        }

        private static void OnModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProjectExplorerTree)d).resetTree();
        }

        private void resetTree()
        {
            // ItemsSource is cleared before Items because WPF refuses to modify Items while a
            // source is bound. SectionSelection mode binds a source; the other modes add to Items
            // directly.
            tree.ItemsSource = null;
            tree.Items.Clear();
            tree.ContextMenu = null;

            // With no context or no project, the tree stays empty and has no context menu.
            if (Context != null && Context.Project != null)
            {
                // In Full mode the project is the single root and gets the full context menu. The
                // selection modes show only the categories or sections subtree, and CategoryPopup
                // has no context menu at all.
                if (Mode == ProjectExplorerTreeMode.Full)
                {
                    tree.Items.Add(Context.Project);
                    tree.ContextMenu = (ContextMenu)Resources["FullContextMenu"];
                }
                else if (Mode == ProjectExplorerTreeMode.CategorySelection)
                {
                    tree.Items.Add(Context.Project.RootSubcategories);
                    tree.ContextMenu = (ContextMenu)Resources["CategorySelectionContextMenu"];
                }
                else if (Mode == ProjectExplorerTreeMode.SectionSelection)
                {
                    // Here the root sections themselves become the top-level nodes, with no parent
                    // node above them. This is why handleDropSections treats a null drop parent in
                    // this mode as the root sections collection.
                    tree.ItemsSource = Context.Project.RootSubsections;
                    tree.ContextMenu = (ContextMenu)Resources["SectionSelectionContextMenu"];
                }
                else if (Mode == ProjectExplorerTreeMode.CategoryPopup)
                {
                    tree.Items.Add(Context.Project.RootSubcategories);
                    tree.ContextMenu = null;
                }
            }
        }

        protected override void UpdateProject()
        {
            // Seals any pending new-category transaction when the pane is asked to push its edits
            // into the project.
            finishTransaction();
        }

        private void tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The pending new-category transaction is sealed before anything else reacts to the
            // new selection. ActiveCategory and ActiveSection are each set to null unless the new
            // item has that type, and the command handlers depend on them. Assigning SelectedItem
            // then runs OnSelectedItemChanged with the external form of the item.
            finishTransaction();
            ActiveCategory = e.NewValue as Category;
            ActiveSection = e.NewValue as Section;
            SelectedItem = getExternalSelectedItem(e.NewValue);
        }

        private void tree_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button double click activates the item, and marking the event handled
            // stops it from going any further.
            if (e.ChangedButton == MouseButton.Left)
            {
                activateItem(tree.SelectedItem);
                e.Handled = true;
            }
        }

        private void tree_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return does the same as a left double click on the selected item.
            if (e.Key == Key.Return)
            {
                activateItem(tree.SelectedItem);
                e.Handled = true;
            }
        }

        /// <summary>
        /// In Full mode this opens the item's pane, or runs its double-click action, and returns
        /// true. getInfoForNode gives null for items without a pane, such as the project or its
        /// collections, and then nothing happens. CategoryPopup mode closes the popup, and the
        /// remaining modes raise ItemActivated. Only the two Full-mode paths return true.
        /// </summary>
        private bool activateItem(object item)
        {
            if (item != null)
            {
                if (Mode == ProjectExplorerTreeMode.Full)
                {
                    TreeNodeWithPaneInfo info = getInfoForNode(item);
                    if (info != null)
                    {
                        if (info.PaneCreator != null)
                        {
                            Context.ContentPaneManager.ShowPane(info.PaneCreator);
                            return true;
                        }
                        if (info.DoubleClickAction != null)
                        {
                            info.DoubleClickAction(Context, item);
                            return true;
                        }
                    }
                }
                else if (Mode == ProjectExplorerTreeMode.CategoryPopup)
                {
                    closeOwningPopup();
                }
                else
                {
                    OnItemActivated(EventArgs.Empty);
                }
            }
            return false;
        }

        internal void SelectWindowItem(ContentPaneCreator creator)
        {
            // Walks backwards so that RemoveAt on a dead entry does not shift entries not yet
            // visited. The first live entry whose creator Matches the given one is selected.
            for (int i = mNodeInfoList.Count - 1; i >= 0; i--)
            {
                object item = mNodeInfoList[i].TreeItem.Target;
                if (item == null)
                {
                    mNodeInfoList.RemoveAt(i);
                }
                else
                {
                    if (mNodeInfoList[i].PaneCreator != null &&
                        mNodeInfoList[i].PaneCreator.Matches(creator))
                    {
                        tree.SelectItem(item);
                        return;
                    }
                }
            }
            // No cached entry matched. One is built from the creator's type and id, which also
            // caches it for the next call.
            object treeItem = createNodeInfoFromPaneCreator(creator);
            if (treeItem != null)
            {
                tree.SelectItem(treeItem);
            }
        }

        private void finishTransaction()
        {
            // Seal closes the new-category transaction so that later actions are recorded
            // separately. Clearing the field makes further calls do nothing until
            // executeAddCategory opens another transaction.
            if (mNewItemTransaction != null)
            {
                mNewItemTransaction.Seal();
                mNewItemTransaction = null;
            }
        }

        private void mDragController_DragOver(object sender, DragOverEventArgs e)
        {
            if (e.DraggedOverItem != null)
            {
                TreeViewItem item = tree.GetTreeViewItem(e.DraggedOverItem, false);
                if (item != null)
                {
                    if (!item.IsExpanded)
                    {
                        // Hovering over a collapsed item's expander toggle expands that item at
                        // once.
                        ToggleButton toggle = TreeUtility.FindAncestor<ToggleButton>(e.OriginalSource as DependencyObject);
                        if (toggle != null)
                        {
                            item.IsExpanded = true;
                            return;
                        }
                        // Otherwise the item expands once the pointer has stayed on it for
                        // SystemParameters.MenuShowDelay milliseconds. The first event on a new
                        // item starts the clock, and later events on the same item compare against
                        // it. For example, with a 400 ms delay and events at 0, 250 and 420 ms,
                        // the item expands at 420.
                        if (mDraggedOverItem != item)
                        {
                            mDraggedOverItem = item;
                            mDraggedItemDelayStart = DateTime.Now;
                        }
                        else
                        {
                            if ((DateTime.Now - mDraggedItemDelayStart).TotalMilliseconds >= SystemParameters.MenuShowDelay)
                            {
                                item.IsExpanded = true;
                            }
                        }
                    }
                    else
                    {
                        // An already expanded item clears the hover, so coming back to a collapsed
                        // item later restarts the clock.
                        mDraggedOverItem = null;
                    }
                }
            }
        }

        private void tree_DragLeave(object sender, DragEventArgs e)
        {
            // Leaving the tree forgets the hovered item, so re-entering starts a fresh delay.
            mDraggedOverItem = null;
        }

        private void mDragController_Drop(object sender, DropEventArgs e)
        {
            // Stays None unless one of the handlers performed a drop. None later hands the data to
            // the general HandleDrop.
            DragDropEffects doneEffect = DragDropEffects.None;
            if (Context != null && Context.Project != null)
            {
                if (e.Data.GetDataPresent(typeof(DraggedItemsInfo)))
                {
                    DraggedItemsInfo info = (DraggedItemsInfo)e.Data.GetData(typeof(DraggedItemsInfo));
                    // Only drags that carry project ids from this same application are applied
                    // inside the tree.
                    if (info.IsFromCurrentApplication && info.IdPairs != null && info.IdPairs.Count > 0)
                    {
                        // Holding Shift means dropping onto the item under the pointer rather than
                        // between items. The handlers receive this by ref and may change it.
                        bool dropOnto = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                        bool shouldMove = (e.Effects & DragDropEffects.Move) == DragDropEffects.Move;
                        // Copy applies only when it is allowed and either Move is not allowed or
                        // Ctrl is held, and then move is cleared. For example, with Copy|Move
                        // allowed and no Ctrl the result is a move; with Ctrl it is a copy, which
                        // the category and section handlers reject.
                        bool shouldCopy =
                            (e.Effects & DragDropEffects.Copy) == DragDropEffects.Copy &&
                            (!shouldMove || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
                        shouldMove &= !shouldCopy;
                        if (shouldMove || shouldCopy)
                        {
                            IdPair pair = info.IdPairs[0];
                            // The first id's type picks the handler for the whole drag, and each
                            // handler ignores ids of other types. Only "CAT", "REQ" and "SEC" are
                            // applied here; any other type falls through to HandleDrop.
                            switch (pair.IdType)
                            {
                                case "CAT":
                                    doneEffect = handleDropCategories(info.IdPairs, e.InsertionParent, e.OverInsertionIndex, e.BetweenInsertionIndex, ref dropOnto, shouldCopy, true);
                                    break;
                                case "REQ":
                                    doneEffect = handleDropRequirements(info.IdPairs, e.InsertionParent, e.OverInsertionIndex, ref dropOnto, true);
                                    break;
                                case "SEC":
                                    doneEffect = handleDropSections(info.IdPairs, e.InsertionParent, e.OverInsertionIndex, e.BetweenInsertionIndex, ref dropOnto, shouldCopy, true);
                                    break;
                            }
                        }
                    }
                }
            }
            if (doneEffect == DragDropEffects.None)
            {
                // Falls back to the pane's generic drop handling, passing the owning window as the
                // input element when there is one.
                HandleDrop(e.Data, (IInputElement)Window.GetWindow(this) ?? this);
            }
            else
            {
                e.Effects = doneEffect;
            }
        }

        private void mDragController_QueryCanDrop(object sender, CanDropEventArgs e)
        {
            // Starts with no effect and the between-items indicator, so every early exit reports
            // that nothing can be dropped.
            e.SupportedEffects = DragDropEffects.None;
            e.IndicatorType = DropIndicatorType.BetweenItems;
            if (Context != null && Context.Project != null)
            {
                if (e.Data.GetDataPresent(typeof(DraggedItemsInfo)))
                {
                    DraggedItemsInfo info = (DraggedItemsInfo)e.Data.GetData(typeof(DraggedItemsInfo));
                    if (info.IsFromCurrentApplication && info.IdPairs != null && info.IdPairs.Count > 0)
                    {
                        bool dropOnto = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                        // Same key and effect rules as in mDragController_Drop. The handlers run
                        // with doDrop false, so they only validate and report the effect a real
                        // drop would produce.
                        e.IndicatorType = dropOnto ? DropIndicatorType.OntoItem : DropIndicatorType.BetweenItems;
                        bool shouldMove = (e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move;
                        bool shouldCopy =
                            (e.AllowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy &&
                            (!shouldMove || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
                        shouldMove &= !shouldCopy;
                        if (shouldMove || shouldCopy)
                        {
                            IdPair pair = info.IdPairs[0];
                            switch (pair.IdType)
                            {
                                case "CAT":
                                    e.SupportedEffects = handleDropCategories(info.IdPairs, e.InsertionParent, e.OverInsertionIndex, e.BetweenInsertionIndex, ref dropOnto, shouldCopy, false);
                                    break;
                                case "REQ":
                                    e.SupportedEffects = handleDropRequirements(info.IdPairs, e.InsertionParent, e.OverInsertionIndex, ref dropOnto, false);
                                    break;
                                case "SEC":
                                    e.SupportedEffects = handleDropSections(info.IdPairs, e.InsertionParent, e.OverInsertionIndex, e.BetweenInsertionIndex, ref dropOnto, shouldCopy, false);
                                    break;
                            }
                        }
                        // Recomputed after the handlers because handleDropRequirements forces
                        // dropOnto to true, so requirement drags always show the onto-item
                        // indicator.
                        e.IndicatorType = dropOnto ? DropIndicatorType.OntoItem : DropIndicatorType.BetweenItems;
                    }
                }
            }
            // Effects reported by GetSupportedDropEffects are added on top of the tree's own. When
            // there are any, the drop indicator is hidden.
            DragDropEffects paneEffects = GetSupportedDropEffects(e.Data);
            if (paneEffects != DragDropEffects.None)
            {
                e.SupportedEffects |= paneEffects;
                e.IndicatorType = DropIndicatorType.None;
            }
        }

        /// <summary>
        /// Checks, and when doDrop is true performs, moving the dragged categories to the drop
        /// point. It returns Move on success and None otherwise, and copying is never supported.
        /// dropOverIndex is used as the position of the item under the pointer and dropBetweenIndex
        /// as the gap being pointed at, both among dropParent's children; isDroppingOnto decides
        /// which one applies.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private DragDropEffects handleDropCategories(IList<IdPair> idPairs, object dropParent, int dropOverIndex, int dropBetweenIndex, ref bool isDroppingOnto, bool isCopying, bool doDrop)
        {
            if (isCopying)
            {
                return DragDropEffects.None;
            }
            int insertIndex = isDroppingOnto ? dropOverIndex : dropBetweenIndex;

            // Works out the collection that will receive the categories and the id of its owner,
            // which is null at the root level.
            Category category = dropParent as Category;
            ReferenceTargetCollection<Category, Category> targetCollection;
            long? targetId;
            if (category != null)
            {
                targetCollection = category.Subcategories;
                targetId = category.Id;
            }
            else if (dropParent == Context.Project.RootSubcategories)
            {
                targetCollection = Context.Project.RootSubcategories;
                targetId = null;
            }
            else if ((dropParent == Context.Project)&&(isDroppingOnto)&&(insertIndex==2))
            {
                targetCollection = Context.Project.RootSubcategories;
                targetId = null;
            }
            else
            {
                return DragDropEffects.None;
            }
            int insertPosition;
            // For onto-drops, the target becomes the children of the category at insertIndex, and
            // the moved categories are appended after its existing children; in the project case
            // they are appended at the root level. Between-drops insert at the gap index as given.
            // An onto index outside the collection refuses the drop.
            if (isDroppingOnto)
            {
                if ((dropParent == Context.Project) && (isDroppingOnto) && (insertIndex == 2))
                {
                    insertPosition = targetCollection.Count;
                }
                else if (insertIndex >= 0 && insertIndex < targetCollection.Count)
                {
                    category = targetCollection[insertIndex];
                    targetCollection = category.Subcategories;
                    insertPosition = targetCollection.Count;
                    targetId = category.Id;
                }
                else
                {
                    return DragDropEffects.None;
                }
            }
            else
            {
                insertPosition = insertIndex;
            }
            // Collects the target and all of its ancestors. Dropping a category into itself or
            // into one of its descendants would create a cycle, so any dragged id found in this
            // set refuses the whole drop.
            HashSet<long> ancestorIds = new HashSet<long>();
            if (targetId != null)
            {
                for (Category ancestor = Context.Project.Categories.GetById(targetId.Value); ancestor != null; ancestor = ancestor.ParentCategory)
                {
                    ancestorIds.Add(ancestor.Id);
                }
            }

            // Ids that no longer exist in the project are skipped. If none remain, nothing is
            // dropped.
            List<Category> categories = new List<Category>(idPairs.Count);

            for (int i = 0; i < idPairs.Count; i++)
            {
                IdPair pair = idPairs[i];
                if (pair.IdType == "CAT")
                {
                    if (ancestorIds.Contains(idPairs[i].Value))
                    {
                        return DragDropEffects.None;
                    }
                    Category otherSection;
                    if (Context.Project.Categories.TryGetById(idPairs[i].Value, out otherSection))
                    {
                        categories.Add(otherSection);
                    }
                }
            }
            if (categories.Count == 0)
            {
                return DragDropEffects.None;
            }

            // A preview ends here. Validation has passed, so a move is reported without touching
            // the project.
            if (doDrop == false)
            {
                return DragDropEffects.Move;
            }

            MergableTransactionAction moveTransaction = new MergableTransactionAction(Properties.Resources.ProjectExplorerTree_DropCategories);
            Category firstCategory = null;
            DragDropEffects doneEffect;
            // Every action below is held inside one transaction, so the whole drop becomes a
            // single undo step.
            Context.Controller.ExecuteHold(moveTransaction);
            try
            {
                foreach (Category movingCategory in categories)
                {
                    if (firstCategory == null)
                    {
                        firstCategory = movingCategory;
                    }
                    // A category already under the target parent is reordered with
                    // MoveCategoryAction. Its own removal shifts later positions down by one, so a
                    // target past its current index is reduced by one, and the insert point
                    // advances only when the category came from after it. Example: with children
                    // [A,B,C,D] and A dropped into the gap before D (3), curIndex is 0 and
                    // NewIndex is 2, giving [B,C,A,D]; the insert point stays 3 for the next
                    // category.
                    if (checkIdMatch(movingCategory.ParentCategory, targetId))
                    {
                        MoveCategoryAction moveAction = new MoveCategoryAction();
                        moveAction.Id = movingCategory.Id;
                        int curIndex = targetCollection.IndexOf(movingCategory);
                        if (insertPosition > curIndex)
                        {
                            moveAction.NewIndex = insertPosition - 1;
                        }
                        else
                        {
                            moveAction.NewIndex = insertPosition;
                        }
                        if (insertPosition < curIndex)
                        {
                            insertPosition++;
                        }
                        Context.Controller.Execute(moveAction);
                    }
                    else
                    {
                        // A category from another parent is reparented at the insert point, which
                        // then advances so that several dropped categories keep their dragged
                        // order.
                        RecategorizeCategoryAction moveAction = new RecategorizeCategoryAction();
                        moveAction.Id = movingCategory.Id;
                        moveAction.NewIndex = insertPosition;
                        moveAction.NewParentId = targetId;
                        Context.Controller.Execute(moveAction);
                        insertPosition++;
                    }
                }
            }
            finally
            {
                // This runs in finally, so the held transaction is closed even if an action
                // throws. When actions were recorded, the transaction is finished and the first
                // moved category is selected. When none were, Undo is called instead of FinishHold
                // and None is returned.
                if (moveTransaction.HasActions)
                {
                    Context.Controller.FinishHold();
                    if (firstCategory != null)
                    {
                        tree.SelectItem(firstCategory);
                    }
                    doneEffect = DragDropEffects.Move;
                }
                else
                {
                    Context.Controller.Undo();
                    doneEffect = DragDropEffects.None;
                }
            }
            return doneEffect;
        }

        /// <summary>
        /// Applies the same algorithm as handleDropCategories to sections. MoveSectionAction
        /// reorders within the target parent, and ReparentSectionAction moves a section between
        /// parents. The result is Move or None, and copying is refused.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private DragDropEffects handleDropSections(IList<IdPair> idPairs, object dropParent, int dropOverIndex, int dropBetweenIndex, ref bool isDroppingOnto, bool isCopying, bool doDrop)
        {
            if (isCopying)
            {
                return DragDropEffects.None;
            }
            int insertIndex = isDroppingOnto ? dropOverIndex : dropBetweenIndex;

            Section section = dropParent as Section;
            ReferenceTargetCollection<Section, Section> targetCollection;
            long? targetId;
            if (section != null)
            {
                targetCollection = section.Subsections;
                targetId = section.Id;
            }
            else if ((Mode == ProjectExplorerTreeMode.Full && dropParent == Context.Project.RootSubsections) ||
                (Mode == ProjectExplorerTreeMode.SectionSelection && dropParent == null))
            {
                dropParent = Context.Project.RootSubsections;
                targetCollection = Context.Project.RootSubsections;
                targetId = null;
            }
            else if ((dropParent == Context.Project) && (isDroppingOnto) && (insertIndex == 0))
            {
                targetCollection = Context.Project.RootSubsections;
                targetId = null;
            }
            else
            {
                return DragDropEffects.None;
            }
            int insertPosition;
            if (isDroppingOnto)
            {
                if ((dropParent == Context.Project) && (isDroppingOnto) && (insertIndex == 0))
                {
                    insertPosition = targetCollection.Count;
                }
                else if (insertIndex >= 0 && insertIndex < targetCollection.Count)
                {
                    section = targetCollection[insertIndex];
                    targetCollection = section.Subsections;
                    insertPosition = targetCollection.Count;
                    targetId = section.Id;
                }
                else
                {
                    return DragDropEffects.None;
                }
            }
            else
            {
                insertPosition = insertIndex;
            }
            // The ancestor chain of the target. A dragged section found here would end up inside
            // itself, so the drop is refused.
            HashSet<long> ancestorIds = new HashSet<long>();
            if (targetId != null)
            {
                for (Section ancestor = Context.Project.Sections.GetById(targetId.Value); ancestor != null; ancestor = ancestor.ParentSection)
                {
                    ancestorIds.Add(ancestor.Id);
                }
            }

            List<Section> sections = new List<Section>(idPairs.Count);

            for (int i = 0; i < idPairs.Count; i++)
            {
                IdPair pair = idPairs[i];
                if (pair.IdType == "SEC")
                {
                    if (ancestorIds.Contains(idPairs[i].Value))
                    {
                        return DragDropEffects.None;
                    }
                    Section otherSection;
                    if (Context.Project.Sections.TryGetById(idPairs[i].Value, out otherSection))
                    {
                        sections.Add(otherSection);
                    }
                }
            }
            if (sections.Count == 0)
            {
                return DragDropEffects.None;
            }

            if (doDrop == false)
            {
                return DragDropEffects.Move;
            }

            MergableTransactionAction moveTransaction =
                new MergableTransactionAction(
                    Properties.Resources.ProjectExplorerTree_DropSections);
            Section firstSection = null;
            DragDropEffects doneEffect;
            Context.Controller.ExecuteHold(moveTransaction);
            try
            {
                foreach (Section movingSection in sections)
                {
                    if (firstSection == null)
                    {
                        firstSection = movingSection;
                    }
                    // Same reorder arithmetic as for categories. Example: with [A,B,C] and C
                    // dropped into gap 0, curIndex is 2 and NewIndex is 0, giving [C,A,B]; the
                    // insert point becomes 1, so a second section from after it lands behind C.
                    if (checkIdMatch(movingSection.ParentSection, targetId))
                    {
                        MoveSectionAction moveAction = new MoveSectionAction();
                        moveAction.Id = movingSection.Id;
                        int curIndex = targetCollection.IndexOf(movingSection);
                        if (insertPosition > curIndex)
                        {
                            moveAction.NewIndex = insertPosition - 1;
                        }
                        else
                        {
                            moveAction.NewIndex = insertPosition;
                        }
                        if (insertPosition < curIndex)
                        {
                            insertPosition++;
                        }
                        Context.Controller.Execute(moveAction);
                    }
                    else
                    {
                        // A section from another parent is reparented at the insert point, which
                        // then advances to keep the dragged order.
                        ReparentSectionAction moveAction = new ReparentSectionAction();
                        moveAction.Id = movingSection.Id;
                        moveAction.NewIndex = insertPosition;
                        moveAction.NewParentId = targetId;
                        Context.Controller.Execute(moveAction);
                        insertPosition++;
                    }
                }
            }
            finally
            {
                // When any action ran, the held transaction is finished and the first moved
                // section is selected. Otherwise Undo is called and None is returned.
                if (moveTransaction.HasActions)
                {
                    Context.Controller.FinishHold();
                    if (firstSection != null)
                    {
                        tree.SelectItem(firstSection);
                    }
                    doneEffect = DragDropEffects.Move;
                }
                else
                {
                    Context.Controller.Undo();
                    doneEffect = DragDropEffects.None;
                }
            }
            return doneEffect;
        }

        /// <summary>
        /// Files the dragged requirements under the category found at dropOverIndex under
        /// dropParent, or defines them in the section found there. The result is Copy on success
        /// and None otherwise. Requirement drops always target an item, so isDroppingOnto is forced
        /// to true for the caller's indicator.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private DragDropEffects handleDropRequirements(IList<IdPair> idPairs, object dropParent, int dropOverIndex, ref bool isDroppingOnto, bool doDrop)
        {
            isDroppingOnto = true;
            Category category = dropParent as Category;
            Section section = dropParent as Section;
            bool rootCategoryFlag = false;
          
            // When dropParent is a category, the target is its child at dropOverIndex. An index
            // out of range leaves no target, and the drop is refused.
            if (category != null)
            {
                if (dropOverIndex >= 0 && dropOverIndex < category.Subcategories.Count)
                {
                    category = category.Subcategories[dropOverIndex];
                }
                else
                {
                    category = null;
                }
            }
            else if (dropParent == Context.Project.RootSubcategories &&
                dropOverIndex >= 0 && dropOverIndex < Context.Project.RootSubcategories.Count)
            {
                category = Context.Project.RootSubcategories[dropOverIndex];
            }
            else if (dropParent == Context.Project && dropOverIndex == 2)
            {
                rootCategoryFlag = true;
            }
            else if (section != null)
            {
                if (dropOverIndex >= 0 && dropOverIndex < section.Subsections.Count)
                {
                    section = section.Subsections[dropOverIndex];
                }
                else
                {
                    section = null;
                }
            }
            else if (dropParent == Context.Project.RootSubsections &&
                dropOverIndex >= 0 && dropOverIndex < Context.Project.RootSubsections.Count)
            {
                section = Context.Project.RootSubsections[dropOverIndex];
            }

            if (category != null || rootCategoryFlag)
            {
                DragDropEffects doneEffect = DragDropEffects.Copy;
                // Without doDrop this only reports Copy. Requirements already in the target
                // category are skipped, so a drop that changes nothing ends with no actions, a
                // call to Undo and None.
                if (doDrop)
                {
                    MergableTransactionAction moveTransaction = new MergableTransactionAction(Properties.Resources.ProjectExplorerTree_DropRequirementsOntoCategory);
                    Context.Controller.ExecuteHold(moveTransaction);
                    try
                    {
                        foreach (IdPair pair in idPairs)
                        {
                            if (pair.IdType == "REQ")
                            {
                                Requirement requirement;
                                if (Context.Project.Requirements.TryGetById(pair.Value, out requirement))
                                {
                                    if (requirement.Category != category)
                                    {
                                        Context.Controller.Execute(RequirementPropertyActions.Category(requirement, category));
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (moveTransaction.HasActions)
                        {
                            Context.Controller.FinishHold();
                            doneEffect = DragDropEffects.Copy;
                        }
                        else
                        {
                            Context.Controller.Undo();
                            doneEffect = DragDropEffects.None;
                        }
                    }
                }
                return doneEffect;
            }
            else if (section != null)
            {
                DragDropEffects doneEffect = DragDropEffects.Copy;
                if (doDrop)
                {
                    MergableTransactionAction moveTransaction =
                        new MergableTransactionAction(
                            Properties.Resources.ProjectExplorerTree_DropRequirementsOntoSection);
                    Context.Controller.ExecuteHold(moveTransaction);
                    try
                    {
                        foreach (IdPair pair in idPairs)
                        {
                            if (pair.IdType == "REQ")
                            {
                                Requirement requirement;
                                if (Context.Project.Requirements.TryGetById(pair.Value, out requirement))
                                {
                                    // A requirement already defined in the section is skipped.
                                    // Each of the others gets a DefineRequirementInSectionAction,
                                    // all inside one held transaction.
                                    if (!section.DefinedRequirements.Contains(requirement))
                                    {
                                        DefineRequirementInSectionAction action =
                                            new DefineRequirementInSectionAction();
                                        action.RequirementId = requirement.Id;
                                        action.SectionId = section.Id;
                                        Context.Controller.Execute(action);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (moveTransaction.HasActions)
                        {
                            Context.Controller.FinishHold();
                            doneEffect = DragDropEffects.Copy;
                        }
                        else
                        {
                            Context.Controller.Undo();
                            doneEffect = DragDropEffects.None;
                        }
                    }
                }
                return doneEffect;
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// True when the item's id and id are both null, or both set and equal. For example, a root
        /// category, whose parent is null, matches a null targetId, and a category whose parent has
        /// id 7 matches 7 but not null.
        /// </summary>
        private static bool checkIdMatch(ProjectItem item, long? id)
        {
            long? parentId = null;
            if (item != null)
            {
                parentId = item.Id;
            }
            return (parentId != null) == (id != null) &&
                (parentId == null || parentId.Value == id.Value);
        }

        /// <summary>
        /// Only the single selected item is dragged. It is offered as plain text of its name and as
        /// a DraggedItemsInfo holding its IdPair, with both Copy and Move allowed. Categories
        /// cannot be dragged from the CategoryPopup tree, and any other selected type provides no
        /// drag data.
        /// </summary>
        private void mDragController_QueryBeginDrag(object sender, BeginDragEventArgs e)
        {
            Category category = tree.SelectedItem as Category;
            if (category != null && Mode != ProjectExplorerTreeMode.CategoryPopup)
            {
                e.Data.SetData(DataFormats.Text, category.CategoryName);
                e.Data.SetData(typeof(DraggedItemsInfo),
                    new DraggedItemsInfo(new IdPair[] { category.IdPair }));
                e.AllowedEffects = DragDropEffects.Copy | DragDropEffects.Move;
            }
            else
            {
                Section section = tree.SelectedItem as Section;
                if (section != null)
                {
                    e.Data.SetData(DataFormats.Text, section.Name);
                    e.Data.SetData(typeof(DraggedItemsInfo),
                        new DraggedItemsInfo(new IdPair[] { section.IdPair }));
                    e.AllowedEffects = DragDropEffects.Copy | DragDropEffects.Move;
                }
                else
                {
                    Snapshot snapshot = tree.SelectedItem as Snapshot;
                    if (snapshot != null)
                    {
                        e.Data.SetData(DataFormats.Text, snapshot.Name);
                        e.Data.SetData(typeof(DraggedItemsInfo),
                            new DraggedItemsInfo(new IdPair[] { snapshot.IdPair }));
                        e.AllowedEffects = DragDropEffects.Copy | DragDropEffects.Move;
                    }
                    else
                    {
                        Dna.Ors.OnlineReview onlineReview = tree.SelectedItem as Dna.Ors.OnlineReview;
                        if (onlineReview != null)
                        {
                            e.Data.SetData(DataFormats.Text, onlineReview.Title);
                            e.Data.SetData(typeof(DraggedItemsInfo),
                                new DraggedItemsInfo(new IdPair[] { onlineReview.IdPair }));
                            e.AllowedEffects = DragDropEffects.Copy | DragDropEffects.Move;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers each command with its can-execute and execute handlers. The handlers read
        /// tree.SelectedItem, ActiveCategory and ActiveSection, so they always follow the current
        /// selection.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void InitializeCommands(CommandTable commandTable)
        {
            commandTable.AddCommand(ProjectCommands.OpenSelectedItem, canOpenSelectedItem, executeOpenSelectedItem);
            commandTable.AddCommand(ProjectCommands.AddSection, canAddSection, executeAddSection);
            commandTable.AddCommand(ProjectCommands.SelectedItemProperties, canProperties, executeProperties);
            commandTable.AddCommand(ProjectCommands.SectionProperties, canSectionProperties, executeSectionProperties);
            commandTable.AddCommand(ProjectCommands.AddCategory, canAddCategory, executeAddCategory);
            commandTable.AddCommand(ProjectCommands.DeleteSelectedItem, canDeleteSelectedItem, executeDeleteSelectedItem);
            commandTable.AddCommand(ComponentCommands.MoveDown, canMoveDown, executeMoveDown);
            commandTable.AddCommand(ComponentCommands.MoveUp, canMoveUp, executeMoveUp);
            commandTable.AddCommand(ComponentCommands.MoveLeft, canMoveLeft, executeMoveLeft);
            commandTable.AddCommand(ComponentCommands.MoveRight, canMoveRight, executeMoveRight);
            commandTable.AddCommand(GenerateFromItem, canGenerateFromItem, executeGenerateFromItem);
            commandTable.AddCommand(GenerateComparisonFromItem, canGenerateComparisonFromItem, executeGenerateComparisonFromItem);
        }

        #region Open Selected Item
        /// <summary>
        /// Open is enabled for items that get a cache entry: getInfoForNode creates one for
        /// sections, categories, the requirements collection, snapshots and online reviews. The
        /// project and the other collections get none.
        /// </summary>
        private bool canOpenSelectedItem(ICommand command, object parameter)
        {
            if (tree.SelectedItem != null && Mode != ProjectExplorerTreeMode.CategoryPopup)
            {
                TreeNodeWithPaneInfo info = getInfoForNode(tree.SelectedItem);
                if (info != null)
                {
                    return true;
                }
            }
            return false;
        }

        private bool executeOpenSelectedItem(ICommand command, object parameter)
        {
            // Returns activateItem's result, which is true only when a pane was opened or an
            // action ran in Full mode.
            return tree.SelectedItem != null && Mode != ProjectExplorerTreeMode.CategoryPopup && activateItem(tree.SelectedItem);
        }
        #endregion

        #region Add Section
        private bool canAddSection(ICommand command, object parameter)
        {
            // Enabled when a section is selected or the root sections node is selected, and always
            // in SectionSelection mode.
            return Context != null && Context.Project != null && Mode != ProjectExplorerTreeMode.CategoryPopup && (ActiveSection != null || tree.SelectedItem == Context.Project.RootSubsections || Mode == ProjectExplorerTreeMode.SectionSelection);
        }

        private bool executeAddSection(ICommand command, object parameter)
        {
            if (Context != null && Context.Project != null && Mode != ProjectExplorerTreeMode.CategoryPopup)
            {
                SectionPropertiesDialog dialog = new SectionPropertiesDialog();
                SetContext(dialog, Context);
                long sectionId = 0;
                // The dialog is shown with an initialiser that adds the section first and then
                // binds the dialog to its facade, so the dialog edits a section that already
                // exists.
                bool? result = Context.ShowDialog(dialog, CommandUtility.GetCommandText(command),
                    () =>
                    {
                        AddSectionAction action = new AddSectionAction(Context.Project);
                        // Without an active section, the action's parent and index keep the
                        // action's own defaults. With one, the new section goes right after it
                        // under the same parent; for example, an active section at index 2 gives
                        // Index 3. In SectionSelection mode this happens only after the user has
                        // moved from one section to another.
                        if (ActiveSection != null)
                        {
                            if (Mode != ProjectExplorerTreeMode.SectionSelection || mSelectedDifferentSection)
                            {
                                if (ActiveSection.ParentSection != null)
                                {
                                    action.ParentId = ActiveSection.ParentSection.Id;
                                    action.Index = ActiveSection.ParentSection.Subsections.IndexOf(ActiveSection) + 1;
                                }
                                else
                                {
                                    action.Index = Context.Project.RootSubsections.IndexOf(ActiveSection) + 1;
                                }
                            }
                        }
                        Context.Controller.Execute(action);
                        // The new id is captured for use after the dialog has closed.
                        sectionId = action.Facade.Id;
                        dialog.Section = (SectionFacade)FacadeBuilder.GetBindingFacade(
                            Context.Project.Sections.GetById(action.Facade.Id));
                        dialog.InitializeNewSection();
                        return true;
                    },
                    (result) =>
                    {
                        return result;
                    });
                // On OK the tree is given time to catch up before the new section is looked up.
                // Full mode opens its pane, and the other modes just select it.
                if (result ?? false)
                {
                    tree.WaitForUpdate();
                    if (Mode == ProjectExplorerTreeMode.Full)
                    {
                        activateItem(Context.Project.Sections.GetById(sectionId));
                    }
                    else
                    {
                        tree.SelectItem(Context.Project.Sections.GetById(sectionId));
                    }
                }
                return true;
            }
            return false;
        }
        #endregion

        #region Properties
        private bool canProperties(ICommand command, object parameter)
        {
            // Enabled for a selected section or for the project node.
            return Context != null && Context.Project != null && Mode != ProjectExplorerTreeMode.CategoryPopup && (ActiveSection != null || tree.SelectedItem is Project);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private bool executeProperties(ICommand command, object parameter)
        {
            if (Context != null && Context.Project != null && Mode != ProjectExplorerTreeMode.CategoryPopup)
            {
                Section section = ActiveSection;
                if (section != null)
                {
                    // RequestProjectUpdate is called before the dialog opens, and the dialog then
                    // edits the section's real facade instead of the binding one.
                    Context.RequestProjectUpdate();
                    SectionPropertiesDialog dialog = new SectionPropertiesDialog();
                    dialog.Section = (SectionFacade)(FacadeBuilder.GetBindingFacade(section)).RealFacade();
                    SetContext(dialog, Context);
                    Context.ShowDialog(dialog, Properties.Resources.Section_EditProperties);
                }
                else if (tree.SelectedItem == Context.Project)
                {
                    Context.RequestProjectUpdate();
                    ProjectPropertiesDialog dialog = new ProjectPropertiesDialog(Context);
                    Context.ShowDialog(dialog, Properties.Resources.Project_EditProperties);
                }
            }
            return false;
        }
        #endregion

        #region Section Properties
        private bool canSectionProperties(ICommand command, object parameter)
        {
            // Same as canProperties but without the project case.
            return Context != null && Context.Project != null && Mode != ProjectExplorerTreeMode.CategoryPopup && ActiveSection != null;
        }

        private bool executeSectionProperties(ICommand command, object parameter)
        {
            if (Context != null && Context.Project != null && Mode != ProjectExplorerTreeMode.CategoryPopup)
            {
                Section section = ActiveSection;
                if (section != null)
                {
                    Context.RequestProjectUpdate();
                    SectionPropertiesDialog dialog = new SectionPropertiesDialog();
                    dialog.Section = (SectionFacade)(FacadeBuilder.GetBindingFacade(section)).RealFacade();
                    SetContext(dialog, Context);
                    Context.ShowDialog(dialog, Properties.Resources.Section_EditProperties);
                }
            }
            return false;
        }
        #endregion

        #region Add Category
        private bool canAddCategory(ICommand command, object parameter)
        {
            // Enabled when a category is selected or the root categories node is selected.
            return Context != null && Context.Project != null && Mode != ProjectExplorerTreeMode.CategoryPopup && (ActiveCategory != null || tree.SelectedItem == Context.Project.RootSubcategories);
        }

        private bool executeAddCategory(ICommand command, object parameter)
        {
            if (Context != null && Context.Project != null && Mode != ProjectExplorerTreeMode.CategoryPopup)
            {
                // A NewItemTransaction is executed before the add and then kept in
                // mNewItemTransaction while the name is edited in place. finishTransaction seals
                // it on the next selection change or project update.
                NewItemTransaction<Category> transaction = new NewItemTransaction<Category>(Properties.Resources.ProjectCommands_AddCategory_Name);

                AddCategoryAction action = new AddCategoryAction(Context.Project);
                // The new category goes right after the active one under the same parent. With no
                // active category, the action's default position is used.
                if (ActiveCategory != null)
                {
                    if (ActiveCategory.ParentCategory != null)
                    {
                        action.ParentId = ActiveCategory.ParentCategory.Id;
                        action.Index = ActiveCategory.ParentCategory.Subcategories.IndexOf(ActiveCategory) + 1;
                    }
                    else
                    {
                        action.Index = Context.Project.RootSubcategories.IndexOf(ActiveCategory) + 1;
                    }
                }
                // The placeholder name is the NewCategoryName resource formatted with the new
                // facade's id.
                action.Facade.RealFacade().CategoryName = string.Format(CultureInfo.CurrentCulture, Properties.Resources.CategorizedGridPane_NewCategoryName, action.Facade.Id);
                Context.Controller.Execute(transaction);
                Context.Controller.Execute(action);
                // Waits for the tree to show the new node before selecting it and starting the
                // in-place rename.
                tree.WaitForUpdate();
                Category newCategory = Context.Project.Categories.GetById(action.Facade.Id);
                tree.SelectItem(newCategory);
                mNewItemTransaction = transaction;
                tree.BeginEdit(newCategory);
                return true;
            }
            return false;
        }
        #endregion

        #region Delete Selected Item
        private bool canDeleteSelectedItem(ICommand command, object parameter)
        {
            // Dispatches on the selected item's type. Categories and sections need ActiveCategory
            // or ActiveSection; snapshots and online reviews only need to be selected.
            if (Context != null && Context.Project != null && Mode != ProjectExplorerTreeMode.CategoryPopup)
            {
                if (isSelectionCategory())
                {
                    return canDeleteCategory();
                }
                else if (isSelectionSection())
                {
                    return canDeleteSection();
                }
                else if (isSelectionSnapshot())
                {
                    return canDeleteSnapshot();
                }
                else if (isSelectionOnlineReview())
                {
                    return canDeleteOnlineReview();
                }
            }
            return false;
        }

        private bool executeDeleteSelectedItem(ICommand command, object parameter)
        {
            if (Context != null && Context.Project != null && Mode != ProjectExplorerTreeMode.CategoryPopup)
            {
                if (isSelectionCategory())
                {
                    return deleteCategory();
                }
                else if (isSelectionSection())
                {
                    return deleteSection();
                }
                else if (isSelectionSnapshot())
                {
                    return deleteSnapshot();
                }
                else if (isSelectionOnlineReview())
                {
                    return deleteOnlineReview();
                }
            }
            return false;
        }

        private bool canDeleteCategory()
        {
            return ActiveCategory != null;
        }

        private bool canDeleteSection()
        {
            return ActiveSection != null;
        }

        private bool canDeleteSnapshot()
        {
            return isSelectionSnapshot();
        }
        private bool canDeleteOnlineReview()
        {
            return isSelectionOnlineReview();
        }

        private bool deleteCategory()
        {
            Category category = ActiveCategory;
            if (category != null)
            {
                RemoveCategoryAction deleteAction = new RemoveCategoryAction();
                deleteAction.Id = category.Id;
                // Runs through the controller like every other category change; no confirmation is
                // asked.
                Context.Controller.Execute(deleteAction);
                return true;
            }
            return false;
        }

        private bool deleteSection()
        {
            Section section = ActiveSection;
            if (section != null)
            {
                RemoveSectionAction deleteAction = new RemoveSectionAction();
                deleteAction.Id = section.Id;
                Context.Controller.Execute(deleteAction);
                return true;
            }
            return false;
        }

        private bool deleteSnapshot()
        {
            Snapshot snapshot = tree.SelectedItem as Snapshot;
            if (snapshot != null)
            {
                // The snapshot is removed directly on the project after a Yes/No prompt that
                // defaults to No. The method returns true whether or not the user confirmed.
                if (Context.MessageBox(Properties.Resources.ProjectExplorerTree_DeleteSnapshotWarning, Properties.Resources.DialogTitle,
                    MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    Context.Project.RemoveSnapshot(snapshot);
                }
                return true;
            }
            return false;
        }
        private bool deleteOnlineReview()
        {
            Dna.Ors.OnlineReview review = tree.SelectedItem as Dna.Ors.OnlineReview;
            if (review != null)
            {
                // Same prompt pattern as for snapshots, but with a fixed English message.
                if (Context.MessageBox("Deleting an Online Review is not undoable", Properties.Resources.DialogTitle,
                    MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    Context.Project.RemoveOnlineReview(review);
                }
                return true;
            }
            return false;
        }

        #endregion

        #region IsSelectionSection, IsSelectionCategory, IsSelectionSnapshot
        private bool isSelectionSection()
        {
            return tree.SelectedItem is Section;
        }
        private bool isSelectionCategory()
        {
            return tree.SelectedItem is Category;
        }

        private bool isSelectionSnapshot()
        {
            return tree.SelectedItem is Snapshot;
        }
        private bool isSelectionOnlineReview()
        {
            return tree.SelectedItem is Dna.Ors.OnlineReview;
        }
        #endregion

        #region Generate From Item
        private bool canGenerateFromItem(ICommand command, object parameter)
        {
            // Also rewrites the command's Label on every query. A selected snapshot is named in
            // the label, or shown by its local creation time in the short "g" pattern when it has
            // no name; otherwise the plain label is used. The command is enabled whenever a
            // project is open.
            Snapshot snapshot = (Context != null && Context.Project != null && Mode != ProjectExplorerTreeMode.CategoryPopup) ? tree.SelectedItem as Snapshot : null;
            if (snapshot != null)
            {
                string label = snapshot.Name;
                if (string.IsNullOrEmpty(label))
                {
                    DateTimeOffset offset = snapshot.CreationDate;
                    label = offset.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
                }
                GenerateFromItem.Label = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ProjectExplorerTree_GenerateSpecForSnapshotFormat, label);
            }
            else
            {
                GenerateFromItem.Label = Properties.Resources.ProjectExplorerTree_GenerateSpec;
            }
            return Context != null && Context.Project != null;
        }

        private bool executeGenerateFromItem(ICommand command, object parameter)
        {
            if (Context != null && Context.Project != null && Mode != ProjectExplorerTreeMode.CategoryPopup)
            {
                Snapshot snapshot = tree.SelectedItem as Snapshot;
                // A selected snapshot passes its id to the document creator; otherwise the creator
                // gets a null id.
                if (snapshot != null)
                {
                    Context.ContentPaneManager.ShowPane(new SpecDocumentPaneCreator(snapshot.Id));
                }
                else
                {
                    Context.ContentPaneManager.ShowPane(new SpecDocumentPaneCreator(null));
                }
                return true;
            }
            return false;
        }
        #endregion

        #region Generate Comparison From Item
        private bool canGenerateComparisonFromItem(ICommand command, object parameter)
        {
            // Same labelling logic as canGenerateFromItem, using the comparison formats.
            Snapshot snapshot = (Context != null && Context.Project != null && Mode != ProjectExplorerTreeMode.CategoryPopup) ? tree.SelectedItem as Snapshot : null;
            if (snapshot != null)
            {
                string label = snapshot.Name;
                if (string.IsNullOrEmpty(label))
                {
                    DateTimeOffset offset = snapshot.CreationDate;
                    label = offset.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
                }
                GenerateComparisonFromItem.Label = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ProjectExplorerTree_GenerateComparisonFromItemFormat, label);
            }
            else
            {
                GenerateComparisonFromItem.Label = Properties.Resources.ProjectExplorerTree_GenerateComparisonFromProject;
            }
            return Context != null && Context.Project != null;
        }

        private bool executeGenerateComparisonFromItem(ICommand command, object parameter)
        {
            if (Context != null && Context.Project != null && Mode != ProjectExplorerTreeMode.CategoryPopup)
            {
                Snapshot snapshot = tree.SelectedItem as Snapshot;
                // The selected snapshot, or null, is passed to the dialog. After OK, both sides go
                // to the pane creator as nullable ids, with null where no snapshot was chosen.
                ComparisonDialog dialog = new ComparisonDialog(Context, snapshot, true);
                bool? result = Context.ShowDialog(dialog);
                if (result ?? false)
                {
                    Context.ContentPaneManager.ShowPane(new ComparisonSpecDocumentPaneCreator(snapshot == null ? (long?)null : snapshot.Id,
                        dialog.ComparisonSnapshot == null ? (long?)null : dialog.ComparisonSnapshot.Id));
                }
                return true;
            }
            return false;
        }
        #endregion

        #region Move Left
        private bool canMoveLeft(ICommand command, object parameter)
        {
            // Dispatches on the selected item's type; any other selection cannot move left.
            if (Context != null && Context.Project != null)
            {
                if (isSelectionSection())
                {
                    return canMoveSectionLeft();
                }
                else if (isSelectionCategory())
                {
                    return canMoveCategoryLeft();
                }
            }
            return false;
        }

        private bool canMoveSectionLeft()
        {
            // A section can move left only when it has a parent.
            return ActiveSection != null && ActiveSection.ParentSection != null;
        }

        private bool canMoveCategoryLeft()
        {
            return ActiveCategory != null && ActiveCategory.ParentCategory != null;
        }

        private bool executeMoveLeft(ICommand command, object parameter)
        {
            if (Context != null && Context.Project != null)
            {
                if (isSelectionSection())
                {
                    return executeMoveSectionLeft();
                }
                else if (isSelectionCategory())
                {
                    return executeMoveCategoryLeft();
                }

                CommandManager.InvalidateRequerySuggested();
            }
            return false;
        }

        /// <summary>
        /// Moves the section up one level, placing it right after its former parent. Example: P
        /// holds Q, which holds S; S becomes P's child at IndexOf(Q)+1. When the parent was at the
        /// root, NewParentId stays unset and S goes after it among the root sections.
        /// </summary>
        private bool executeMoveSectionLeft()
        {
            Section section = ActiveSection;
            if (section != null && section.ParentSection != null)
            {
                ReparentSectionAction action = new ReparentSectionAction();
                action.Id = section.Id;
                if (section.ParentSection.ParentSection != null)
                {
                    action.NewParentId = section.ParentSection.ParentSection.Id;
                    action.NewIndex = section.ParentSection.ParentSection.Subsections.IndexOf(section.ParentSection) + 1;
                }
                else
                {
                    action.NewIndex = Context.Project.RootSubsections.IndexOf(section.ParentSection) + 1;
                }
                Context.Controller.Execute(action);
                // The selection is restored only when WaitForUpdate reports that the tree caught
                // up.
                if (tree.WaitForUpdate())
                {
                    tree.SelectItem(section);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same outdent for categories, using RecategorizeCategoryAction.
        /// </summary>
        private bool executeMoveCategoryLeft()
        {
            Category category = ActiveCategory;
            if (category != null && category.ParentCategory != null)
            {
                RecategorizeCategoryAction action = new RecategorizeCategoryAction();
                action.Id = category.Id;
                if (category.ParentCategory.ParentCategory != null)
                {
                    action.NewParentId = category.ParentCategory.ParentCategory.Id;
                    action.NewIndex = category.ParentCategory.ParentCategory.Subcategories.IndexOf(category.ParentCategory) + 1;
                }
                else
                {
                    action.NewIndex = Context.Project.RootSubcategories.IndexOf(category.ParentCategory) + 1;
                }
                Context.Controller.Execute(action);
                if (tree.WaitForUpdate())
                {
                    tree.SelectItem(category);
                }
                return true;
            }
            return false;
        }
        #endregion

        #region Move Right
        private bool canMoveRight(ICommand command, object parameter)
        {
            if (Context != null && Context.Project != null)
            {
                if (isSelectionSection())
                {
                    return canMoveSectionRight();
                }
                else if (isSelectionCategory())
                {
                    return canMoveCategoryRight();
                }
            }
            return false;
        }

        private bool canMoveSectionRight()
        {
            // Moving right needs a previous sibling to become the new parent, so the section must
            // not be first among its siblings.
            if (ActiveSection != null)
            {
                ReferenceTargetCollection<Section, Section> subsections;
                if (ActiveSection.ParentSection != null)
                {
                    subsections = ActiveSection.ParentSection.Subsections;
                }
                else
                {
                    subsections = Context.Project.RootSubsections;
                }
                return subsections.IndexOf(ActiveSection) > 0;
            }
            return false;
        }

        private bool canMoveCategoryRight()
        {
            if (ActiveCategory != null)
            {
                ReferenceTargetCollection<Category, Category> subcategories;
                if (ActiveCategory.ParentCategory != null)
                {
                    subcategories = ActiveCategory.ParentCategory.Subcategories;
                }
                else
                {
                    subcategories = Context.Project.RootSubcategories;
                }
                return subcategories.IndexOf(ActiveCategory) > 0;
            }
            return false;
        }

        private bool executeMoveRight(ICommand command, object parameter)
        {
            if (Context != null && Context.Project != null)
            {
                if (isSelectionSection())
                {
                    return executeMoveSectionRight();
                }
                else if (isSelectionCategory())
                {
                    return executeMoveCategoryRight();
                }

                CommandManager.InvalidateRequerySuggested();
            }
            return false;
        }

        private bool executeMoveSectionRight()
        {
            Section section = ActiveSection;
            if (section != null)
            {
                ReferenceTargetCollection<Section, Section> subsections;
                if (ActiveSection.ParentSection != null)
                {
                    subsections = ActiveSection.ParentSection.Subsections;
                }
                else
                {
                    subsections = Context.Project.RootSubsections;
                }
                int index = subsections.IndexOf(section);
                if (index > 0)
                {
                    // The previous sibling becomes the parent. NewIndex is not set, so the
                    // position inside the new parent is left to the action.
                    Section newParentSection = subsections[index - 1];
                    ReparentSectionAction action = new ReparentSectionAction();
                    action.Id = section.Id;
                    action.NewParentId = newParentSection.Id;
                    Context.Controller.Execute(action);
                    if (tree.WaitForUpdate())
                    {
                        tree.SelectItem(section);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The category indent mirrors executeMoveSectionRight.
        /// </summary>
        private bool executeMoveCategoryRight()
        {
            Category category = ActiveCategory;
            if (category != null)
            {
                ReferenceTargetCollection<Category, Category> subcategories;
                if (ActiveCategory.ParentCategory != null)
                {
                    subcategories = ActiveCategory.ParentCategory.Subcategories;
                }
                else
                {
                    subcategories = Context.Project.RootSubcategories;
                }
                int index = subcategories.IndexOf(category);
                if (index > 0)
                {
                    Category newParentCategory = subcategories[index - 1];
                    RecategorizeCategoryAction action = new RecategorizeCategoryAction();
                    action.Id = category.Id;
                    action.NewParentId = newParentCategory.Id;
                    Context.Controller.Execute(action);
                    if (tree.WaitForUpdate())
                    {
                        tree.SelectItem(category);
                    }
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Move Down
        private bool canMoveDown(ICommand command, object parameter)
        {
            if (Context != null && Context.Project != null)
            {
                if (isSelectionSection())
                {
                    return canMoveSectionDown();
                }
                else if (isSelectionCategory())
                {
                    return canMoveCategoryDown();
                }
            }
            return false;
        }

        private bool canMoveSectionDown()
        {
            // A section can move down unless it is the last of its siblings.
            if (ActiveSection != null)
            {
                ReferenceTargetCollection<Section, Section> subsections;
                if (ActiveSection.ParentSection != null)
                {
                    subsections = ActiveSection.ParentSection.Subsections;
                }
                else
                {
                    subsections = Context.Project.RootSubsections;
                }
                return subsections.IndexOf(ActiveSection) < subsections.Count - 1;
            }
            return false;
        }

        private bool canMoveCategoryDown()
        {
            if (ActiveCategory != null)
            {
                ReferenceTargetCollection<Category, Category> subcategories;
                if (ActiveCategory.ParentCategory != null)
                {
                    subcategories = ActiveCategory.ParentCategory.Subcategories;
                }
                else
                {
                    subcategories = Context.Project.RootSubcategories;
                }
                return subcategories.IndexOf(ActiveCategory) < subcategories.Count - 1;
            }
            return false;
        }

        private bool executeMoveDown(ICommand command, object parameter)
        {
            if (Context != null && Context.Project != null)
            {
                if (isSelectionSection())
                {
                    return executeMoveSectionDown();
                }
                else if (isSelectionCategory())
                {
                    return executeMoveCategoryDown();
                }

                CommandManager.InvalidateRequerySuggested();
            }
            return false;
        }

        private bool executeMoveSectionDown()
        {
            Section section = ActiveSection;
            if (section != null)
            {
                ReferenceTargetCollection<Section, Section> subsections;
                if (ActiveSection.ParentSection != null)
                {
                    subsections = ActiveSection.ParentSection.Subsections;
                }
                else
                {
                    subsections = Context.Project.RootSubsections;
                }
                // Moves one position down within the same parent; for example, index 1 of 4
                // becomes 2.
                int index = subsections.IndexOf(section);
                if (index < subsections.Count - 1)
                {
                    MoveSectionAction action = new MoveSectionAction();
                    action.Id = section.Id;
                    action.NewIndex = index + 1;
                    Context.Controller.Execute(action);
                    if (tree.WaitForUpdate())
                    {
                        tree.SelectItem(section);
                    }
                    return true;
                }
            }
            return false;
        }

        private bool executeMoveCategoryDown()
        {
            Category category = ActiveCategory;
            if (category != null)
            {
                ReferenceTargetCollection<Category, Category> subcategories;
                if (ActiveCategory.ParentCategory != null)
                {
                    subcategories = ActiveCategory.ParentCategory.Subcategories;
                }
                else
                {
                    subcategories = Context.Project.RootSubcategories;
                }
                int index = subcategories.IndexOf(category);
                if (index < subcategories.Count - 1)
                {
                    MoveCategoryAction action = new MoveCategoryAction();
                    action.Id = category.Id;
                    action.NewIndex = index + 1;
                    Context.Controller.Execute(action);
                    if (tree.WaitForUpdate())
                    {
                        tree.SelectItem(category);
                    }
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Move Up
        private bool canMoveUp(ICommand command, object parameter)
        {
            if (Context != null && Context.Project != null)
            {
                if (isSelectionSection())
                {
                    return canMoveSectionUp();
                }
                else if (isSelectionCategory())
                {
                    return canMoveCategoryUp();
                }
            }
            return false;
        }

        private bool canMoveSectionUp()
        {
            if (ActiveSection != null)
            {
                ReferenceTargetCollection<Section, Section> subsections;
                if (ActiveSection.ParentSection != null)
                {
                    subsections = ActiveSection.ParentSection.Subsections;
                }
                else
                {
                    subsections = Context.Project.RootSubsections;
                }
                // A section can move up unless it is first among its siblings.
                return subsections.IndexOf(ActiveSection) > 0;
            }
            return false;
        }

        private bool canMoveCategoryUp()
        {
            if (ActiveCategory != null)
            {
                ReferenceTargetCollection<Category, Category> subcategories;
                if (ActiveCategory.ParentCategory != null)
                {
                    subcategories = ActiveCategory.ParentCategory.Subcategories;
                }
                else
                {
                    subcategories = Context.Project.RootSubcategories;
                }
                return subcategories.IndexOf(ActiveCategory) > 0;
            }
            return false;
        }

        private bool executeMoveUp(ICommand command, object parameter)
        {
            if (Context != null && Context.Project != null)
            {
                if (isSelectionSection())
                {
                    return executeMoveSectionUp();
                }
                else if (isSelectionCategory())
                {
                    return executeMoveCategoryUp();
                }

                CommandManager.InvalidateRequerySuggested();
            }
            return false;
        }

        private bool executeMoveSectionUp()
        {
            Section section = ActiveSection;
            if (section != null)
            {
                ReferenceTargetCollection<Section, Section> subsections;
                if (ActiveSection.ParentSection != null)
                {
                    subsections = ActiveSection.ParentSection.Subsections;
                }
                else
                {
                    subsections = Context.Project.RootSubsections;
                }
                // Moves one position up within the same parent; for example, index 2 becomes 1.
                int index = subsections.IndexOf(section);
                if (index > 0)
                {
                    MoveSectionAction action = new MoveSectionAction();
                    action.Id = section.Id;
                    action.NewIndex = index - 1;
                    Context.Controller.Execute(action);
                    if (tree.WaitForUpdate())
                    {
                        tree.SelectItem(section);
                    }
                    return true;
                }
            }
            return false;
        }

        private bool executeMoveCategoryUp()
        {
            Category category = ActiveCategory;
            if (category != null)
            {
                ReferenceTargetCollection<Category, Category> subcategories;
                if (ActiveCategory.ParentCategory != null)
                {
                    subcategories = ActiveCategory.ParentCategory.Subcategories;
                }
                else
                {
                    subcategories = Context.Project.RootSubcategories;
                }
                int index = subcategories.IndexOf(category);
                if (index > 0)
                {
                    MoveCategoryAction action = new MoveCategoryAction();
                    action.Id = category.Id;
                    action.NewIndex = index - 1;
                    Context.Controller.Execute(action);
                    if (tree.WaitForUpdate())
                    {
                        tree.SelectItem(category);
                    }
                    return true;
                }
            }
            return false;
        }
        #endregion

        private void tree_PathRequested(object sender, TreeViewPathRequestedEventArgs e)
        {
            // The path is built from the child upward by pushing each parent, so the root ends on
            // top of the stack and popping walks down from the root to e.Item's parent.
            e.Path = new Stack<object>();
            for (object parent = getItemParent(e.Item); parent != null; parent = getItemParent(parent))
            {
                e.Path.Push(parent);
            }
        }

        private void tree_BeforeEdit(object sender, TreeViewApplyEditEventArgs e)
        {
            // Editing is cancelled unless the item is a section, category, snapshot, project or
            // online review. Each of those seeds the editor with its current name or title.
            e.Cancel = true;
            Section section = e.Item as Section;
            if (section != null)
            {
                e.Text = section.Name;
                e.Cancel = false;
            }
            else
            {
                Category category = e.Item as Category;
                if (category != null)
                {
                    e.Text = category.CategoryName;
                    e.Cancel = false;
                }
                else
                {
                    Snapshot snapshot = e.Item as Snapshot;
                    if (snapshot != null)
                    {
                        e.Text = snapshot.Name;
                        e.Cancel = false;
                    }
                    else
                    {
                        Project project = e.Item as Project;
                        if (project != null)
                        {
                            e.Text = project.Name;
                            e.Cancel = false;
                        }
                        else
                        {
                            Dna.Ors.OnlineReview review = e.Item as Dna.Ors.OnlineReview;
                            if (review != null)
                            {
                                e.Text = review.Title;
                                e.Cancel = false;
                            }
                        }
                    }
                }
            }
        }

        private void tree_AfterEdit(object sender, TreeViewApplyEditEventArgs e)
        {
            // Validates the typed text. An edit that is already cancelled stays cancelled, and
            // without a project every edit is refused.
            if (e.Cancel)
            {
                return;
            }
            e.Cancel = true;
            if (Context == null || Context.Project == null)
            {
                return;
            }
            Section section = e.Item as Section;
            if (section != null)
            {
                e.Cancel = false;
                // A section name is rejected when any other section in the project, not only a
                // sibling, has the same name ignoring case. For example, renaming to "scope" fails
                // if a section called "Scope" exists anywhere.
                foreach (Section oldSection in Context.Project.Sections)
                {
                    if (oldSection != section)
                    {
                        if (string.Compare(oldSection.Name, e.Text, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            e.Cancel = true;
                        }
                    }
                }
            }
            else
            {
                Category category = e.Item as Category;

                if (category != null)
                {
                    // Categories and snapshots accept any text, including an empty one.
                    e.Cancel = false; return;
                }

                Snapshot snapshot = e.Item as Snapshot;

                if (snapshot != null)
                {
                    e.Cancel = false; return;
                }

                Project project = e.Item as Project;
                if (project != null)
                {
                  // The project may not be given an empty name.
                  e.Cancel = string.IsNullOrEmpty(e.Text); return;
                }

                Dna.Ors.OnlineReview review = e.Item as Dna.Ors.OnlineReview;
                if (review != null)
                {
                    // Online reviews pass validation here; tree_ApplyEdit later ignores blank
                    // titles.
                    e.Cancel = false;
                }
            }
        }

        private void tree_EditStarted(object sender, TreeViewEditStartedEventArgs e)
        {
            TextBox textBox = e.EditControl as TextBox;
            if (textBox != null)
            {
                // Starts the rename with the whole name selected, so typing replaces it.
                textBox.SelectAll();
            }
        }

        private void tree_ApplyEdit(object sender, ApplyTreeViewEditEventArgs e)
        {
            // Applies an accepted edit as a controller action, and only when the text actually
            // changed.
            if (Context == null || Context.Project == null)
            {
                return;
            }
            Section section = e.Item as Section;
            if (section != null)
            {
                if (e.Text != section.Name)
                {
                    try
                    {
                        Context.Controller.Execute(SectionPropertyActions.Name(section, e.Text));
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
            else
            {
                Category category = e.Item as Category;

                if (category != null)
                {
                    if (e.Text != category.CategoryName)
                    {
                        Context.Controller.Execute(CategoryPropertyActions.CategoryName(category, e.Text));
                    }
                }
                else
                {
                    Snapshot snapshot = e.Item as Snapshot;

                    if (snapshot != null)
                    {
                        if (e.Text != snapshot.Name)
                        {
                            Context.Controller.Execute(SnapshotActions.Name(snapshot, e.Text));
                        }
                    }
                    else
                    {
                        Project project = e.Item as Project;
                        if (project != null)
                        {
                            if (e.Text != project.Name)
                            {
                                Context.Controller.Execute(ProjectActions.Name(e.Text));
                            }
                        }
                        else
                        {
                            Dna.Ors.OnlineReview review = e.Item as Dna.Ors.OnlineReview;
                            if (review != null)
                            {
                                if (e.Text != review.Title)
                                {
                                    // Titles that are null, empty or only whitespace are ignored.
                                    if ((e.Text != null) && (!string.IsNullOrEmpty(e.Text.Trim())))
                                    {
                                        Context.Controller.Execute(OnlineReviewActions.Title(review, e.Text));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private object getItemParent(object item)
        {
            // Structural parent used to build tree paths. Sections and categories return their
            // parent, or at the top level the project's root collection; snapshots and reviews
            // return the project's sorted list. In Full mode the collections sit under the
            // project; in the other modes they are roots and return null, which ends the path.
            Section section = item as Section;
            if (section != null)
            {
                if (section.ParentSection != null)
                {
                    return section.ParentSection;
                }
                else
                {
                    return section.Project.RootSubsections;
                }
            }
            Category category = item as Category;
            if (category != null)
            {
                if (category.ParentCategory != null)
                {
                    return category.ParentCategory;
                }
                else
                {
                    return category.Project.RootSubcategories;
                }
            }
            Snapshot snapshot = item as Snapshot;
            if (snapshot != null)
            {
                return SortedSnapshotCollection.GetProjectList(snapshot.Project);
            }
            Dna.Ors.OnlineReview onlineReview = item as Dna.Ors.OnlineReview;
            if (onlineReview != null)
            {
                return SortedOnlineReviewCollection.GetProjectList(onlineReview.Project);
            }
            if (Mode == ProjectExplorerTreeMode.Full)
            {
                if (item is ReferenceTargetCollection<Category, Category> || item is ReferenceTargetCollection<Section, Section> ||
                    item is SortedSnapshotCollection || item is SortedOnlineReviewCollection || item is RootItemCollection< Requirement>)
                {
                    return Context.Project;
                }
            }
            return null;
        }

        private object createNodeInfoFromPaneCreator(ContentPaneCreator creator)
        {
            // Maps a pane creator back to its tree item by looking up the creator's id in the
            // project. getInfoForNode then makes sure the item has a cache entry, whose target is
            // that same item. Unknown ids and other creator types give null.
            if (Context != null && Context.Project != null)
            {
                SectionPaneCreator sectionCreator = creator as SectionPaneCreator;
                if (sectionCreator != null)
                {
                    Section section;
                    if (Context.Project.Sections.TryGetById(sectionCreator.SectionId, out section))
                    {
                        return getInfoForNode(section).TreeItem.Target;
                    }
                }
                else
                {
                    CategoryGridPaneCreator gridCreator = creator as CategoryGridPaneCreator;
                    if (gridCreator != null)
                    {
                        // A grid creator without a category id stands for the project's
                        // Requirements node, matching the creator that getInfoForNode builds for
                        // that collection.
                        if (gridCreator.CategoryId == null)
                        {
                            return getInfoForNode(Context.Project.Requirements).TreeItem.Target;
                        }

                        Category category;
                        if (Context.Project.Categories.TryGetById(gridCreator.CategoryId.Value, out category))
                        {
                            return getInfoForNode(category).TreeItem.Target;
                        }
                    }
                    else
                    {
                        SnapshotPaneCreator snapshotCreator = creator as SnapshotPaneCreator;
                        if (snapshotCreator != null)
                        {
                            Snapshot snapshot;
                            if (Context.Project.Snapshots.TryGetById(snapshotCreator.SnapshotId, out snapshot))
                            {
                                return getInfoForNode(snapshot).TreeItem.Target;
                            }
                        }
                        else
                        {
                            OnlineReviewPaneCreator orsCreator = creator as OnlineReviewPaneCreator;
                            if (orsCreator != null)
                            {
                                Dna.Ors.OnlineReview review;
                                if (Context.Project.OnlineReviews.TryGetById(orsCreator.OnlineReviewId, out review))
                                {
                                    return getInfoForNode(review).TreeItem.Target;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        private TreeNodeWithPaneInfo getInfoForNode(object target)
        {
            // Returns the cached entry for target, compared by reference, and prunes dead entries
            // on the way. On a miss it creates and caches an entry for sections, categories, the
            // requirements collection, snapshots and online reviews, each with the pane creator
            // that opens it. Any other item gets null and is not cached.
            for (int i = mNodeInfoList.Count - 1; i >= 0; i--)
            {
                object item = mNodeInfoList[i].TreeItem.Target;
                if (item == null)
                {
                    mNodeInfoList.RemoveAt(i);
                }
                else if (item == target)
                {
                    return mNodeInfoList[i];
                }
            }

            Section section = target as Section;
            if (section != null)
            {
                TreeNodeWithPaneInfo retVal = new TreeNodeWithPaneInfo(target, new SectionPaneCreator(section.Id, null));
                mNodeInfoList.Add(retVal);
                return retVal;
            }
            Category category = target as Category;
            if (category != null)
            {
                TreeNodeWithPaneInfo retVal = new TreeNodeWithPaneInfo(target, new CategoryGridPaneCreator(null, category.Id));
                mNodeInfoList.Add(retVal);
                return retVal;
            }
            RootItemCollection< Requirement> allReqs = target as RootItemCollection< Requirement>;
            if (allReqs != null)
            {
                TreeNodeWithPaneInfo retVal = new TreeNodeWithPaneInfo(target, new CategoryGridPaneCreator(null, null));
                mNodeInfoList.Add(retVal);
                return retVal;
            }
            Snapshot snapshot = target as Snapshot;
            if (snapshot != null)
            {
                TreeNodeWithPaneInfo retVal = new TreeNodeWithPaneInfo(target, new SnapshotPaneCreator(snapshot.Id));
                mNodeInfoList.Add(retVal);
                return retVal;
            }
            Dna.Ors.OnlineReview onlineReview = target as Dna.Ors.OnlineReview;
            if (onlineReview != null)
            {
                TreeNodeWithPaneInfo retVal = new TreeNodeWithPaneInfo(target, new OnlineReviewPaneCreator(onlineReview.Id));
                mNodeInfoList.Add(retVal);
                return retVal;
            }
            return null;
        }

        private void CategoryExplorerNode_ScreenTipOpening(object sender, RoutedEventArgs e)
        {
            // Fills a category node's screen tip just before it opens. A node whose DataContext is
            // not a Category, such as the root categories node, shows project-wide totals. A
            // category shows its branch totals, with one subtracted from BranchCategoryCount.
            if (sender != null && sender is StackPanel)
            {
                Project project = projectExplorer.Context.Project;
                Category category = (sender as StackPanel).DataContext as Category;

                // The summary is disposed once the tip strings have been built.
                using (CategorySummaryInfo summary = new CategorySummaryInfo(project, category))
                {
                    int categoryCount = 0;
                    int requirementCount = 0;

                    if (category == null)
                    {
                        categoryCount = summary.Project.Categories.Count;
                        requirementCount = summary.ProjectRequirementCount;
                    }
                    else
                    {
                        categoryCount = summary.BranchCategoryCount - 1;
                        requirementCount = summary.BranchRequirementCount;
                    }

                    StringBuilder description = new StringBuilder();
                    description.AppendLine(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ProjectExplorerTree_CategoryToolTip_RequirementCountFormat, requirementCount, categoryCount));
                    description.AppendLine(string.Format(CultureInfo.CurrentCulture, Properties.Resources.ProjectExplorerTree_CategoryToolTip_CompletedCountFormat, summary.BranchCompletedRequirementCount, summary.BranchCompletedRequirementPercent));

                    string header = Properties.Resources.ProjectExplorerTree_CategoryToolTip_Header;
                    // The header falls back to the resource text when the category is missing or
                    // has no name.
                    if (summary.Category != null && !string.IsNullOrEmpty(summary.Category.CategoryName))
                    {
                        header = summary.Category.CategoryName;
                    }

                    ScreenTipService.SetScreenTipHeader(sender as DependencyObject, header);
                    ScreenTipService.SetScreenTipDescription(sender as DependencyObject, description.ToString());
                }
            }
        }

        private void OnlineReviewNode_ScreenTipOpening(object sender, RoutedEventArgs e)
        {
            StackPanel panel = sender as StackPanel;
            if (panel != null)
            {
                Project project = projectExplorer.Context.Project;
                Dna.Ors.OnlineReview onlineReview = panel.DataContext as Dna.Ors.OnlineReview;

                if (onlineReview != null)
                {
                    string description;
                    if (onlineReview.IsClosed)
                    {
                        description = "This review is closed.";
                    }
                    else
                    {
                        // The closing time is PublishDate plus Duration days; for example, a
                        // review published on day 1 with Duration 14 closes on day 15. The shared
                        // converter turns that time into text, using the "lower" parameter.
                        DateTimeOffset closedDate = onlineReview.PublishDate.AddDays(onlineReview.Duration);
                        description = string.Format(CultureInfo.CurrentCulture, "This review will close {0}.", mFutureDateTimeOffsetConverter.Convert(closedDate, typeof(string), "lower", CultureInfo.CurrentCulture));
                    }

                    if (!string.IsNullOrEmpty(onlineReview.Title))
                    {
                        ScreenTipService.SetScreenTipHeader(panel, onlineReview.Title);
                    }
                    else
                    {
                        // An untitled review uses its publish time in the "g" pattern as the
                        // header.
                        ScreenTipService.SetScreenTipHeader(panel, onlineReview.PublishDate.ToString("g"));
                    }
                    ScreenTipService.SetScreenTipDescription(panel, description);
                }
            }
        }

        /// <summary>
        /// Cache entry pairing a tree item, held through a WeakReference so the cache does not keep
        /// removed items alive, with either a pane creator or a double-click action. activateItem
        /// tries them in that order.
        /// </summary>
        private class TreeNodeWithPaneInfo
        {
            public WeakReference TreeItem;
            public ContentPaneCreator PaneCreator;
            public Action<ApplicationContext, object> DoubleClickAction;

            public TreeNodeWithPaneInfo(object treeItem, ContentPaneCreator creator)
            {
                TreeItem = new WeakReference(treeItem);
                PaneCreator = creator;
            }

            public TreeNodeWithPaneInfo(object treeItem, Action<ApplicationContext, object> doubleClickAction)
            {
                TreeItem = new WeakReference(treeItem);
                DoubleClickAction = doubleClickAction;
            }
        }

        protected virtual void OnItemActivated(EventArgs e)
        {
            if (ItemActivated != null)
                ItemActivated(this, e);
        }

        protected virtual void OnSelectedItemChanged(EventArgs e)
        {
            if (SelectedItemChanged != null)
                SelectedItemChanged(this, e);
        }
    }
}
