/*
 * Extends the WPF TreeView so code can find, expand, select and focus the container for a data
 * item, and so a focus change does not scroll the view sideways. Item lookup raises PathRequested
 * to get a stack of ancestor items and walks the container generators down it. With no path, it
 * searches the containers already shown, then expands collapsed ones. Each expansion is followed
 * by WaitForUpdate, which runs a nested dispatcher loop until queued UI work drains or 30 seconds
 * pass. The code-built template holds a ScrollViewerPlus whose wrapped scroll info drops
 * horizontal moves while a flag is off; root containers turn that flag off on keyboard focus, and
 * a queued call turns it back on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
    /// <summary>
    /// An enhanced version of the WPF TreeView control, this provides:
    /// - Prevention of unwanted horizontal scrolling when the selected node is changed.
    /// - Provides access to TreeViewItems.
    /// </summary>
    internal class TreeViewPlus : TreeView
    {
        // Constructors
        #region Construction

        public TreeViewPlus()
        {
            // Set a custom template for the TreeView
            ControlTemplate controlTemplate = new ControlTemplate(typeof(TreeView));

            // Builds the template in code: a Border named "Bd" holding a ScrollViewerPlus that
            // holds the ItemsPresenter. The disabled trigger below targets the border by the name
            // "Bd", so renaming one means renaming the other.
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border), "Bd");
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));
            border.SetValue(UIElement.SnapsToDevicePixelsProperty, true);

            // preventHorizontalScrolling finds the scroll viewer by this exact type, so putting a
            // plain ScrollViewer here would quietly turn off the sideways-scroll guard.
            FrameworkElementFactory scrollViewer = new FrameworkElementFactory(typeof(ScrollViewerPlus));
            scrollViewer.SetValue(Control.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
            // Keeps keyboard focus off the scroll viewer so that keyboard navigation lands on the
            // tree items themselves.
            scrollViewer.SetValue(FocusableProperty, false);
            // With CanContentScroll false, scrolling is by pixels rather than by item, and the
            // ScrollViewer's scroll info is its content presenter, the object ScrollViewerPlus
            // wraps.
            scrollViewer.SetValue(ScrollViewer.CanContentScrollProperty, false);
            // Template bindings pass the control's own scroll bar visibility, padding and
            // background through, so setting them on the TreeViewPlus still works with this
            // code-built template.
            scrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, new TemplateBindingExtension(ScrollViewer.HorizontalScrollBarVisibilityProperty));
            scrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, new TemplateBindingExtension(ScrollViewer.VerticalScrollBarVisibilityProperty));
            scrollViewer.SetValue(Control.PaddingProperty, new TemplateBindingExtension(Control.PaddingProperty));
            scrollViewer.SetValue(UIElement.SnapsToDevicePixelsProperty, new TemplateBindingExtension(UIElement.SnapsToDevicePixelsProperty));

            FrameworkElementFactory itemsPresenter = new FrameworkElementFactory(typeof(ItemsPresenter));
            // Generated containers are placed in the ItemsPresenter, so it has to sit inside the
            // scroll viewer for the nodes to scroll.
            scrollViewer.AppendChild(itemsPresenter);

            border.AppendChild(scrollViewer);
            controlTemplate.VisualTree = border;

            // When the control is disabled, the border background switches to the system control
            // brush, which is looked up dynamically and so follows theme changes. Otherwise the
            // border has no background of its own, and the scroll viewer's bound Background shows.
            Trigger isEnabledTrigger = new Trigger();
            isEnabledTrigger.Property = UIElement.IsEnabledProperty;
            isEnabledTrigger.Value = false;
            isEnabledTrigger.Setters.Add(new Setter(Border.BackgroundProperty, new DynamicResourceExtension(SystemColors.ControlBrushKey), "Bd"));
            controlTemplate.Triggers.Add(isEnabledTrigger);

            // Because this is a local value, it takes precedence over a Template setter in any
            // Style applied to the control.
            Template = controlTemplate;

            // A Preview event tunnels from the tree down to the element under the mouse, so this
            // handler runs before the item handles the press and before any context menu work
            // starts.
            PreviewMouseRightButtonDown += new MouseButtonEventHandler(TreeViewPlus_PreviewMouseRightButtonDown);
        }

        private void TreeViewPlus_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Focus the item which was right-clicked before ContextMenu operations happen.
            // Otherwise, the ContextMenu may be applied to a different item than the one
            // visibly selected.
            TreeViewItem item = TreeUtility.FindAncestor<TreeViewItem>(e.OriginalSource as DependencyObject);
            // Null when TreeUtility.FindAncestor finds no TreeViewItem for the pressed element,
            // for example on empty space below the last node; nothing changes then.
            if (item != null)
            {
                // Focusing a TreeViewItem also selects it, so the menu acts on the node the user
                // sees highlighted. The event is left unhandled, so normal right-click processing
                // still runs.
                item.Focus();
            }
        }

        #endregion

        // Public methods
        #region Queries

        public bool SelectItem(object item)
        {
            // Passing true lets the lookup expand collapsed ancestors and wait for their children
            // to be generated. This call can therefore pump the dispatcher and wait up to 30
            // seconds per expansion.
            TreeViewItem treeViewItem = GetTreeViewItem(item, true);
            if (treeViewItem != null)
            {
                treeViewItem.IsSelected = true;
                treeViewItem.BringIntoView();

                // Focus moves only when the tree already holds keyboard focus, so selecting from
                // code while the user works elsewhere does not take their focus.
                if (IsKeyboardFocusWithin)
                {
                    treeViewItem.Focus();
                }
                // False means no container was found, and that includes a wait for UI updates that
                // timed out.
                return true;
            }

            return false;
        }

        #endregion

        #region Internals

        /// <summary>
        /// The TreeView's own generator makes only the root-level containers; nested nodes come
        /// from each TreeViewItem's generator, which makes plain TreeViewItems. Only root nodes
        /// therefore get the focus hook and start expanded. That also lets the no-expand search
        /// look inside them at once.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Use the custom container, expanded by default.
            return new TreeViewItemPlus() { IsExpanded = true };
        }

        #region Nested Classes

        // A TreeViewItem that prevents horizontal scrolling when it receives the keyboard focus.
        private class TreeViewItemPlus : TreeViewItem
        {
            /// <summary>
            /// Turns the guard off before the base handling, so bring-into-view requests raised
            /// while the item takes focus are clipped horizontally. The restore that
            /// preventHorizontalScrolling queues turns the guard back on once this dispatcher work
            /// has returned.
            /// </summary>
            protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
            {
                // Any time a new item gets the focus, clear horizontal scrolling.
                preventHorizontalScrolling(this);

                base.OnGotKeyboardFocus(e);
            }
        }

        // A derivation off of ScrollViewer that allows us to load a new ScrollInfo object
        // to prevent horizontal scrolling from being changed.  This allows us to affect
        // scrolling without resorting to hacking the property post-OnApplyTemplate.
        private class ScrollViewerPlus : ScrollViewer
        {
            /// <summary>
            /// The base call sets up the template parts. If a scroll info exists by then, it is
            /// wrapped at once, so scroll commands pass through ScrollInfoPlus from the start.
            /// </summary>
            public override void OnApplyTemplate()
            {
                base.OnApplyTemplate();

                // Wrap the ScrollInfo object created by the ScrollViewer so that the
                // scrolling constraints are honoured.
                if (base.ScrollInfo != null)
                {
                    base.ScrollInfo = new ScrollInfoPlus(base.ScrollInfo);
                }
            }

            /// <summary>
            /// Hides the base ScrollInfo for callers that hold a ScrollViewerPlus, such as
            /// preventHorizontalScrolling. A read wraps whatever the base holds if it is not
            /// already a wrapper, so a scroll info attached after OnApplyTemplate is still caught,
            /// and repeated reads never wrap twice.
            /// </summary>
            public IScrollInfo ScrollInfo
            {
                get
                {
                    // Create a ScrollInfoPlus if the internal ScrollInfo isn't one.
                    if (!(base.ScrollInfo is ScrollInfoPlus))
                    {
                        base.ScrollInfo = new ScrollInfoPlus(base.ScrollInfo);
                    }
                    return base.ScrollInfo;
                }
            }

            /// <summary>
            /// Sizes, offsets and the two permission flags pass straight through to the inner
            /// scroll info, while every move checks the flag for its direction. With
            /// CanHorizontallyScroll false, horizontal line, page, wheel and offset calls do
            /// nothing, and MakeVisible requests are clipped.
            /// </summary>
            private class ScrollInfoPlus : IScrollInfo
            {
                private IScrollInfo mInnerInfo;

                public ScrollInfoPlus(IScrollInfo innerInfo)
                {
                    mInnerInfo = innerInfo;
                }

                /// <summary>
                /// The flag is stored on the inner object, so turning it off here changes what the
                /// inner presenter sees as well, not just this wrapper.
                /// </summary>
                public bool CanHorizontallyScroll
                {
                    get { return mInnerInfo.CanHorizontallyScroll; }
                    set { mInnerInfo.CanHorizontallyScroll = value; }
                }

                public bool CanVerticallyScroll
                {
                    get { return mInnerInfo.CanVerticallyScroll; }
                    set { mInnerInfo.CanVerticallyScroll = value; }
                }

                public double ExtentHeight
                {
                    get { return mInnerInfo.ExtentHeight; }
                }

                public double ExtentWidth
                {
                    get { return mInnerInfo.ExtentWidth; }
                }

                public double HorizontalOffset
                {
                    get { return mInnerInfo.HorizontalOffset; }
                }

                /// <summary>
                /// Each move checks only its own direction's flag, so turning off horizontal
                /// scrolling leaves vertical keyboard, wheel and page scrolling working.
                /// </summary>
                public void LineDown()
                {
                    if (CanVerticallyScroll)
                    {
                        mInnerInfo.LineDown();
                    }
                }

                /// <summary>
                /// While horizontal scrolling is off, left and right moves are dropped, not held
                /// back, so they do not replay when the flag is restored.
                /// </summary>
                public void LineLeft()
                {
                    if (CanHorizontallyScroll)
                    {
                        mInnerInfo.LineLeft();
                    }
                }

                public void LineRight()
                {
                    if (CanHorizontallyScroll)
                    {
                        mInnerInfo.LineRight();
                    }
                }

                public void LineUp()
                {
                    if (CanVerticallyScroll)
                    {
                        mInnerInfo.LineUp();
                    }
                }

                public Rect MakeVisible(Visual visual, Rect rectangle)
                {
                    // Constrain the visible rectangle based on scrolling constraints.
                    fixRectWithConstraints(ref rectangle);

                    // Now, we can ask for the TreeViewItem to be made visible.
                    return mInnerInfo.MakeVisible(visual, rectangle);
                }

                /// <summary>
                /// Replaces any direction that may not scroll with a zero-size span at the current
                /// offset. Example: with HorizontalOffset 120 and a node rectangle at X 400, width
                /// 80, the inner call gets X 120, width 0. The node's horizontal position is
                /// therefore no longer in the request. ref is needed because Rect is a value type,
                /// and without it the changes would be lost.
                /// </summary>
                private void fixRectWithConstraints(ref Rect rectangle)
                {
                    if (!CanHorizontallyScroll)
                    {
                        rectangle.X = HorizontalOffset;
                        rectangle.Width = 0;
                    }
                    if (!CanVerticallyScroll)
                    {
                        rectangle.Y = VerticalOffset;
                        rectangle.Height = 0;
                    }
                }

                public void MouseWheelDown()
                {
                    if (CanVerticallyScroll)
                    {
                        mInnerInfo.MouseWheelDown();
                    }
                }

                public void MouseWheelLeft()
                {
                    if (CanHorizontallyScroll)
                    {
                        mInnerInfo.MouseWheelLeft();
                    }
                }

                public void MouseWheelRight()
                {
                    if (CanHorizontallyScroll)
                    {
                        mInnerInfo.MouseWheelRight();
                    }
                }

                public void MouseWheelUp()
                {
                    if (CanVerticallyScroll)
                    {
                        mInnerInfo.MouseWheelUp();
                    }
                }

                public void PageDown()
                {
                    if (CanVerticallyScroll)
                    {
                        mInnerInfo.PageDown();
                    }
                }

                public void PageLeft()
                {
                    if (CanHorizontallyScroll)
                    {
                        mInnerInfo.PageLeft();
                    }
                }

                public void PageRight()
                {
                    if (CanHorizontallyScroll)
                    {
                        mInnerInfo.PageRight();
                    }
                }

                public void PageUp()
                {
                    if (CanVerticallyScroll)
                    {
                        mInnerInfo.PageUp();
                    }
                }

                /// <summary>
                /// The owner reference lives only on the inner object, which uses it to report
                /// extent and offset changes to the ScrollViewer; the wrapper keeps no copy.
                /// </summary>
                public ScrollViewer ScrollOwner
                {
                    get { return mInnerInfo.ScrollOwner; }
                    set { mInnerInfo.ScrollOwner = value; }
                }

                /// <summary>
                /// Offset setters follow the same rule, so a bring-into-view path that ends in a
                /// direct offset change is blocked while the flag is off.
                /// </summary>
                public void SetHorizontalOffset(double offset)
                {
                    if (CanHorizontallyScroll)
                    {
                        mInnerInfo.SetHorizontalOffset(offset);
                    }
                }

                public void SetVerticalOffset(double offset)
                {
                    if (CanVerticallyScroll)
                    {
                        mInnerInfo.SetVerticalOffset(offset);
                    }
                }

                public double VerticalOffset
                {
                    get { return mInnerInfo.VerticalOffset; }
                }

                public double ViewportHeight
                {
                    get { return mInnerInfo.ViewportHeight; }
                }

                public double ViewportWidth
                {
                    get { return mInnerInfo.ViewportWidth; }
                }
            }
        }

        #endregion

        /// <summary>
        /// Acts only when the flag is on, so repeated focus changes inside one dispatcher pass
        /// queue a single restore. A null child, or one with no ScrollViewerPlus above it, changes
        /// nothing.
        /// </summary>
        private static void preventHorizontalScrolling(DependencyObject child)
        {
            if (child != null)
            {
                ScrollViewerPlus scrollViewer = TreeUtility.FindAncestor<ScrollViewerPlus>(child);
                if (scrollViewer != null)
                {
                    // Reading ScrollInfo through the ScrollViewerPlus type, not the base type,
                    // makes sure the wrapper is installed before the flag is changed.
                    if (scrollViewer.ScrollInfo.CanHorizontallyScroll)
                    {
                        // Prevent normal behaviors from automatically scrolling to show this element.
                        scrollViewer.ScrollInfo.CanHorizontallyScroll = false;

                        // Reset the ScrollViewer after completing the current task.
                        child.Dispatcher.BeginInvoke(new Action<ScrollViewerPlus>(restoreHorizontalScrolling), scrollViewer);
                    }
                }
            }
        }

        /// <summary>
        /// Runs as a queued dispatcher operation at Normal priority, the BeginInvoke default, so it
        /// runs only after the focus handling that turned the flag off has returned.
        /// </summary>
        private static void restoreHorizontalScrolling(ScrollViewerPlus viewer)
        {
            // Allow the ScrollViewer to have a horizontal offset again.
            viewer.ScrollInfo.CanHorizontallyScroll = true;
        }

        #endregion

        // Public methods
        #region Queries

        public TreeViewItem GetTreeViewItem(object itemInTree, bool expandIfNeeded)
        {
            // Ask for the item before traversal.
            TreeViewPathRequestedEventArgs args = new TreeViewPathRequestedEventArgs(itemInTree);
            // Handlers run synchronously and may fill args.Path, so any path they supply is ready
            // when this call returns.
            OnPathRequested(args);

            // If that item can be identified, use the specific path to find the TreeViewItem.
            Stack<object> path = args.Path;
            // getTreeViewItemWithPath pops the stack empty, so a handler should hand out a fresh
            // stack for each request rather than a shared one.
            if (path != null)
            {
                return getTreeViewItemWithPath(itemInTree, path, expandIfNeeded);
            }

            // Otherwise, default to a search of everything with brute force.
            return getTreeViewItemBySearch(itemInTree, expandIfNeeded);
        }

        /// <summary>
        /// Asks for the child's path and keeps only the bottom entry, which is the item one level
        /// up. Throws NotSupportedException when no path is supplied. Returns null for an empty
        /// path, which marks a root-level node.
        /// </summary>
        public TreeViewItem GetTreeViewItemParent(TreeViewItem child)
        {
            // Get the data context, which is the 'item object itself'.
            TreeViewPathRequestedEventArgs args = new TreeViewPathRequestedEventArgs(child.DataContext);
            OnPathRequested(args);

            // If it has a path (it should), then use the path to come up with its 'parent'.
            Stack<object> path = args.Path;
            if (path != null)
            {
                if (path.Count > 0)
                {
                    // The walk reads the stack top first, so the top is the root-level ancestor
                    // and the bottom is the direct parent. Example: for path [A, B] with A on top,
                    // popping leaves B.
                    while (path.Count > 1)
                    {
                        path.Pop();
                    }
                    // The parent is looked up without expansion, so a parent whose container is
                    // not realized gives null. This raises PathRequested a second time, for the
                    // parent item.
                    return GetTreeViewItem(path.Peek(), false);
                }
            }
            else
            {
                throw new NotSupportedException();
            }

            return null;
        }

        /// <summary>
        /// Uses one container generator per path entry: the TreeView's generator for the top entry,
        /// then each found container's generator for the next. At the end, item is looked up in the
        /// last generator. Example: path [A, B] with A on top and item C finds A at the root, B
        /// inside A, then C inside B, expanding A and B first when allowed.
        /// </summary>
        private TreeViewItem getTreeViewItemWithPath(object item, Stack<object> path, bool expandIfNeeded)
        {
            // Allows one wait per run of misses: a found container resets it, and a second miss in
            // a row ends the search with null.
            bool hasWaitedOnce = false;

            // Follow the tree down the path using ItemContainerGenerator objects.
            ItemContainerGenerator generator = ItemContainerGenerator;
            while (path.Count > 0)
            {
                // Anyway we can find the requested type of container, do so.
                TreeViewItem containerItem = generator.ContainerFromItem(path.Peek()) as TreeViewItem;
                if (containerItem != null)
                {
                    hasWaitedOnce = false;
                    path.Pop();

                    // Expand the TreeViewItem if needed and reset state to pre-call settings.
                    if (!containerItem.IsExpanded)
                    {
                        // Without expandIfNeeded, a collapsed ancestor ends the search, because
                        // its children have no containers to find.
                        if (expandIfNeeded)
                        {
                            // Setting IsExpanded only starts child generation; WaitForUpdate lets
                            // layout run so that the children's containers exist before the next
                            // lookup.
                            containerItem.IsExpanded = true;

                            // Wait for the UI to update itself.
                            if (!WaitForUpdate())
                            {
                                // Stop early if the wait timed out.
                                return null;
                            }
                        }
                        else
                        {
                            // Without expansion, this container can't be found, so stop early.
                            return null;
                        }
                    }

                    // We want to keep going.
                    generator = containerItem.ItemContainerGenerator;
                }
                else
                {
                    // If we haven't waited yet, then give the TreeView one more opportunity
                    // to finish setting up.  Usually, the time taken to wait for an update
                    // is faster than TreeView hitting this case.
                    if (!hasWaitedOnce)
                    {
                        // Wait for the UI to update itself.
                        if (WaitForUpdate())
                        {
                            // Only stop if we haven't already waited.  If we loop back to waiting
                            // again, it indicates the TreeView probably missed a node we wanted.
                            hasWaitedOnce = true;
                        }
                        else
                        {
                            // Stop early if the wait timed out.
                            return null;
                        }
                    }
                    else
                    {
                        // As discussed above, if we've waited once and the container is still
                        // not found, then we can bail out.
                        return null;
                    }
                }
            }

            // If the efforts were successful, then the ItemContainerGenerator from the final
            // container can be used to find the requested item, which should result in the
            // classification of a TreeViewItem.
            if (generator != null)
            {
                // generator now belongs to the deepest container on the path, or to the TreeView
                // itself when the path was empty, so a root-level item is found here directly.
                TreeViewItem treeViewItem = generator.ContainerFromItem(item) as TreeViewItem;
                if (treeViewItem != null)
                {
                    return treeViewItem;
                }
                else
                {
                    // One more wait covers an item whose parent was expanded on the last step and
                    // whose container is still pending.
                    if (WaitForUpdate())
                    {
                        treeViewItem = generator.ContainerFromItem(item) as TreeViewItem;
                        if (treeViewItem != null)
                        {
                            return treeViewItem;
                        }
                    }
                    else
                    {
                        // Stop early if the wait timed out.
                        return null;
                    }
                }
            }

            // On failure, return nothing.
            return null;
        }

        /// <summary>
        /// The first pass looks only at containers already shown and changes nothing on screen. The
        /// expanding pass runs only if that pass fails and expansion is allowed.
        /// </summary>
        private TreeViewItem getTreeViewItemBySearch(object item, bool expandIfNeeded)
        {
            TreeViewItem treeViewItem = findItemRecursiveNoExpand(item, ItemContainerGenerator, Items.Count);
            if (treeViewItem != null)
            {
                return treeViewItem;
            }
            else if (expandIfNeeded)
            {
                return findItemRecursiveExpandOnly(item, ItemContainerGenerator, Items.Count);
            }

            return null;
        }

        /// <summary>
        /// Depth-first: checks this generator for item, then descends only into child containers
        /// that are already expanded. Positions with no generated container return null and are
        /// skipped, so this pass cannot find items under collapsed or unrealized nodes.
        /// </summary>
        private TreeViewItem findItemRecursiveNoExpand(object item, ItemContainerGenerator generator, int count)
        {
            // Try to find the item with the given generator.
            TreeViewItem treeViewItem = generator.ContainerFromItem(item) as TreeViewItem;
            if (treeViewItem != null)
            {
                return treeViewItem;
            }

            // Drill into child generators for nested items.
            for (int index = 0; index < count; ++index)
            {
                TreeViewItem childItem = generator.ContainerFromIndex(index) as TreeViewItem;
                if ((childItem != null) && childItem.IsExpanded)
                {
                    treeViewItem = findItemRecursiveNoExpand(item, childItem.ItemContainerGenerator, childItem.Items.Count);
                    if (treeViewItem != null)
                    {
                        return treeViewItem;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first like the pass above, but it expands each collapsed child before searching it
        /// and leaves it expanded, so a miss can open every node in the tree. A timed-out wait
        /// returns null from that level only; the caller's loop goes on with the next sibling.
        /// </summary>
        private TreeViewItem findItemRecursiveExpandOnly(object item, ItemContainerGenerator generator, int count)
        {
            // Try to find the item with the given generator.
            TreeViewItem treeViewItem = generator.ContainerFromItem(item) as TreeViewItem;
            if (treeViewItem != null)
            {
                return treeViewItem;
            }

            // Drill into child generators for nested items.
            for (int index = 0; index < count; ++index)
            {
                TreeViewItem childItem = generator.ContainerFromIndex(index) as TreeViewItem;
                if ((childItem != null) && !childItem.IsExpanded)
                {
                    // Each expansion is followed by a wait so the child's generator has containers
                    // when the recursion queries it, and each wait can last up to 30 seconds.
                    childItem.IsExpanded = true;

                    // Wait for the UI to update itself.
                    if (!WaitForUpdate())
                    {
                        // Stop early if the wait timed out.
                        return null;
                    }
                }

                // Children that were already expanded are searched too, which is why this check is
                // kept apart from the expand step above.
                if (childItem != null)
                {
                    treeViewItem = findItemRecursiveExpandOnly(item, childItem.ItemContainerGenerator, childItem.Items.Count);
                    if (treeViewItem != null)
                    {
                        return treeViewItem;
                    }
                }
            }

            return null;
        }

        #endregion

        #region Waiting

        /// <summary>
        /// Uses only the current thread's dispatcher, not instance state; the attribute keeps the
        /// method an instance member without the static-member warning. It pushes a nested message
        /// loop on the calling thread, so it must run on a thread with a dispatcher. Returns true
        /// when queued work drained and false after the 30000 ms timeout.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public bool WaitForUpdate()
        {
            // Setup frame to handle updates.
            TimeoutFrame frame = new TimeoutFrame();

            // Create a timer to handle cases where the messages becomes desynchronized.
            FrameTimer timer = new FrameTimer(frame, DefaultDispatcherWaitTimeout, TimeoutFrameOperationInstance, DispatcherPriority.Send);
            // The timer runs at Send, the highest priority, so it can end the frame even while
            // lower-priority work keeps the queue busy. The exit operation queued next runs at
            // Background, below input, layout and rendering, so it runs only after that pending
            // work, including container generation, is done.
            timer.Start();

            // Enqueue a normal priority message to be executed after all pending operations
            // are done which take priority.  When this is executed, it exits the frame and
            // returns control to the current thread.
            DispatcherOperation exitOperation = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, ExitFrameOperationInstance, frame);

            // Push the new frame which processes messages, which allows the UI to update.
            Dispatcher.PushFrame(frame);

            // Stop if the frame ends due to the Send priority frame timeout, s.t.
            // the Background priority exiting operation isn't executed after this thread
            // regains control.
            if (exitOperation.Status != DispatcherOperationStatus.Completed)
            {
                // If the frame ended by timeout, the exit operation is still queued; aborting
                // removes it so it does not run later against this finished frame.
                exitOperation.Abort();
            }

            // Clean out the timer.
            if (!timer.IsCompleted)
            {
                // If the exit operation won, the timer is still pending; stopping it keeps it from
                // ticking up to 30 seconds later.
                timer.Stop();
            }

            // TimedOut is set only by TimeoutFrameOperation, so false means the Background exit
            // operation ended the frame.
            return !frame.TimedOut;
        }

        // Maximum time in milliseconds to wait for the UI to update.
        private const int DefaultDispatcherWaitTimeout = 30000;

        // Cached DispatcherOperationCallback instances to reduce memory overhead.
        private static readonly DispatcherOperationCallback ExitFrameOperationInstance = new DispatcherOperationCallback(ExitFrameOperation);
        /// <summary>
        /// Both callbacks are static and take the frame as their argument, so one delegate of each
        /// serves every WaitForUpdate call.
        /// </summary>
        private static readonly DispatcherOperationCallback TimeoutFrameOperationInstance = new DispatcherOperationCallback(TimeoutFrameOperation);

        // Internal timeout frame to signal frame processing to exit.
        private class TimeoutFrame : DispatcherFrame
        {
            // Variables
            #region Members

            // Member variable representing whether this frame's execution timed out.
            private bool mTimedOut = false;

            #endregion

            // Properties
            #region Accessors

            // A boolean indicating whether this frame's execution timed out (true),
            // or the flag was successfully signaled from updates (false).
            public bool TimedOut
            {
                get
                {
                    // Return the current member value.
                    return mTimedOut;
                }
                set
                {
                    // Assign the new value to the target member variable.
                    mTimedOut = value;
                }
            }

            #endregion
        }

        // Internal subclass of DispatcherTimer which invokes a callback when it times out.
        private class FrameTimer : DispatcherTimer
        {
            // Variables
            #region Members

            // Frame member to use in callback.
            private DispatcherFrame mFrame = null;

            // Callback member to invoke when waiting times out.
            private DispatcherOperationCallback mCallback = null;

            // Member representing whether the timer completed or not.
            private bool mIsCompleted = false;

            #endregion

            // Construction
            #region Construction

            // Accepts a frame for input to pass to the callback, the time to wait,
            // and a callback method to invoke when waiting times out.
            public FrameTimer(DispatcherFrame frame, int milliseconds, DispatcherOperationCallback callback, DispatcherPriority priority)
                : base(priority)
            {
                // Hold frame member.
                mFrame = frame;

                // Hold callback member.
                mCallback = callback;

                // Setup time info.
                Interval = TimeSpan.FromMilliseconds(milliseconds);

                // Hook callback itself.
                Tick += this_Tick;
            }

            #endregion

            // Properties
            #region Accessors

            // Read-only boolean representing whether the timer completed or not.
            public bool IsCompleted
            {
                // True once the single tick has run; WaitForUpdate reads it so it calls Stop only
                // on a timer that has not already stopped itself.
                get
                {
                    // Return an action result.
                    return mIsCompleted;
                }
            }


            #endregion

            // Event handlers
            #region Handlers

            // Handles process of running when timer completes waiting.
            private void this_Tick(Object sender, EventArgs args)
            {
                // Note that this action completed.
                mIsCompleted = true;

                // We only need this event handler to trigger once.
                Stop();

                // Use the given callback.
                mCallback(mFrame);
            }

            #endregion
        }

        /// <summary>
        /// Setting Continue to false makes the nested loop started by Dispatcher.PushFrame exit
        /// once the current operation finishes.
        /// </summary>
        private static Object ExitFrameOperation(Object obj)
        {
            ((DispatcherFrame)obj).Continue = false;

            // No object needs to be returned.
            return null;
        }

        /// <summary>
        /// Does the same as ExitFrameOperation but also records the timeout, which WaitForUpdate
        /// then returns as false.
        /// </summary>
        private static Object TimeoutFrameOperation(Object obj)
        {
            // Cast the given object back so we can operate on it.
            TimeoutFrame frame = (TimeoutFrame)obj;

            // Exit the frame since this method is only called on timeout.
            frame.Continue = false;

            // Note that the operation timed out.
            frame.TimedOut = true;

            // No object needs to be returned.
            return null;
        }

        #endregion

        #region Events

        /// <summary>
        /// Copying the field to a local means a handler removed on another thread between the null
        /// check and the call cannot leave a null delegate to invoke. Being virtual, a subclass can
        /// supply or change the path before or after the handlers run.
        /// </summary>
        protected virtual void OnPathRequested(TreeViewPathRequestedEventArgs e)
        {
            EventHandler<TreeViewPathRequestedEventArgs> handler = pathRequestedHandler;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Each accessor builds a new delegate from the value it last read and stores it only if
        /// the field still holds that value; otherwise it retries with the newer one. Concurrent
        /// add and remove calls therefore do not lose each other's changes.
        /// </summary>
        public event EventHandler<TreeViewPathRequestedEventArgs> PathRequested
        {
            // Allow dynamic hooking of handling code.
            add
            {
                EventHandler<TreeViewPathRequestedEventArgs> eventHandler = pathRequestedHandler;
                EventHandler<TreeViewPathRequestedEventArgs> comparandHandler;
                do
                {
                    comparandHandler = eventHandler;
                    EventHandler<TreeViewPathRequestedEventArgs> newHandler = (EventHandler<TreeViewPathRequestedEventArgs>)Delegate.Combine(comparandHandler, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref pathRequestedHandler, newHandler, comparandHandler);
                }
                while (eventHandler != comparandHandler);
            }

            // Allow dynamic removal of handling code.
            remove
            {
                EventHandler<TreeViewPathRequestedEventArgs> eventHandler = pathRequestedHandler;
                EventHandler<TreeViewPathRequestedEventArgs> comparandHandler;
                do
                {
                    comparandHandler = eventHandler;
                    EventHandler<TreeViewPathRequestedEventArgs> removingHandler = (EventHandler<TreeViewPathRequestedEventArgs>)Delegate.Remove(comparandHandler, value);
                    // Delegate.Remove drops the last matching entry and gives null once no
                    // handlers remain, which OnPathRequested treats as no subscribers.
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref pathRequestedHandler, removingHandler, comparandHandler);
                }
                while (eventHandler != comparandHandler);
            }
        }
        /// <summary>
        /// Backing delegate for PathRequested, changed only through the compare-and-swap accessors
        /// above.
        /// </summary>
        private EventHandler<TreeViewPathRequestedEventArgs> pathRequestedHandler;

        #endregion
    }
}
