/*
 * Shows a list of actions where hovering one item highlights it and every item before it, and
 * picking an item raises an event instead of keeping a selection. ActionList wraps the inner list
 * and turns each selection into an ItemSelected event, then clears the selection. ActionListBox
 * creates ActionListBoxItem containers, keeps each container's Index equal to its position, and
 * holds MouseOverIndex. Each item reports hover changes to its owner through a bound private
 * property. Whenever MouseOverIndex or an item's Index changes, the item recomputes its read-only
 * IsNotAboveMouseOverIndex flag.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.UI.Converters;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
    /// <summary>
    /// Summary description for ActionList.
    /// </summary>
    internal partial class ActionList : UserControl
    {
        /// <summary>
        /// Registered with no change callback, so the control itself never reacts to a new value.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource",
            typeof(IEnumerable),
            typeof(ActionList),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public ActionList()
        {
            InitializeComponent();
        }

        /// The child items.
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [System.ComponentModel.Bindable(true)]
        public ItemCollection Items
        {
            // Exposes the inner list's own collection, so items added here go straight into list.
            get { return list.Items; }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        public string CountConverterFormat
        {
            // Reads and writes the UndoCountConverter resource directly, so that key must exist in
            // this control's Resources. A missing key yields null, and the member access then
            // throws.
            get { return ((UndoCountConverter) Resources["UndoCountConverter"]).CountFormat; }
            set { ((UndoCountConverter) Resources["UndoCountConverter"]).CountFormat = value; }
        }

        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection below raises this handler again with no selected item, and
            // the null check makes that second call do nothing. Clearing also lets the user pick
            // the same action again.
            if (list.SelectedItem != null)
            {
                OnItemSelected(new ItemSelectedEventArgs(list.SelectedItem));
                list.SelectedIndex = -1;
            }
        }

        private void OnItemSelected(ItemSelectedEventArgs e)
        {
            // Copied into a local, so a handler removed between the check and the call cannot
            // leave a null delegate being invoked.
            EventHandler<ItemSelectedEventArgs> evt = ItemSelected;
            if (evt != null)
            {
                evt(this, e);
            }
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
    }

    internal class ActionListBox : System.Windows.Controls.ListBox
    {
        /// <summary>
        /// Index of the item under the pointer, or -1 (the default) when there is none; items at or
        /// before this index get IsNotAboveMouseOverIndex set.
        /// </summary>
        public static readonly DependencyProperty MouseOverIndexProperty =
            DependencyProperty.Register("MouseOverIndex", 
                typeof(int),
                typeof(ActionListBox),
                new FrameworkPropertyMetadata(-1, OnMouseOverIndexChanged));
        
        private static void OnMouseOverIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ActionListBox actionListBox = (ActionListBox) d;

            // Only realized containers are updated, since ContainerFromIndex returns null for
            // items without one. Such items pick up the state when their Index is next assigned.
            for (int i = actionListBox.Items.Count - 1; i >= 0; i--)
            {
                ActionListBoxItem item = actionListBox.ItemContainerGenerator.ContainerFromIndex(i) as ActionListBoxItem;

                if (item != null)
                {
                    item.updateIsNotAboveMouseOverIndex(actionListBox);
                }
            }
        }

        public ActionListBox()
        {
            // Containers are generated after the items exist, so indices are refreshed each time
            // the generator's status changes.
            ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                updateItemIndex(i);
            }
        }

        public int MouseOverIndex
        {
            get { return (int) GetValue(MouseOverIndexProperty); }
            set { SetValue(MouseOverIndexProperty, value); }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            for (int i = Items.Count - 1; i >= 0; i--)
            {
                updateItemIndex(i);
            }
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            

            // A null argument is handled as a Reset, which renumbers every item.
            if (e == null)
            {
                e = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                        System.Collections.Specialized.NotifyCollectionChangedAction.Reset);
            }

            // An insert shifts every later item up, so all positions from NewStartingIndex to the
            // end are renumbered. For example, adding at 3 in a ten-item list updates indices 9
            // down to 3.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                for (int i = Items.Count - 1; i >= e.NewStartingIndex; i--)
                {
                    updateItemIndex(i);
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                // A removal shifts later items down, so renumbering runs from the old position to
                // the end.
                for (int i = Items.Count - 1; i >= e.OldStartingIndex; i--)
                {
                    updateItemIndex(i);
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Move)
            {
                // Renumbers every slot from the lowest to the highest position touched, since the
                // items in between shift too. For one item moved from 1 to 4, indices 1 to 4 are
                // updated.
                int endindex = Math.Max(e.OldStartingIndex + e.OldItems.Count - 1, e.NewStartingIndex + e.NewItems.Count - 1);

                for (int i = Math.Min(e.OldStartingIndex, e.NewStartingIndex); i <= endindex; i++)
                {
                    updateItemIndex(i);
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
            {
                // Replaced items keep their positions, so only the replaced range gets new
                // indices.
                int endindex = e.NewStartingIndex + e.NewItems.Count - 1;

                for (int i = e.NewStartingIndex; i <= endindex; i++)
                {
                    updateItemIndex(i);
                }
            }
            else
            {
                for (int i = Items.Count - 1; i >= 0; i--)
                {
                    updateItemIndex(i);
                }
            }
        }

        /// <summary>
        /// Setting Index runs the item's OnIndexChanged, which recomputes its highlight flag
        /// against this list.
        /// </summary>
        private void updateItemIndex(int index)
        {
            ActionListBoxItem item = this.ItemContainerGenerator.ContainerFromIndex(index) as ActionListBoxItem;

            if (item != null)
            {
                item.Index = index;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every container is an ActionListBoxItem, which the casts elsewhere in this file rely
            // on.
            return new ActionListBoxItem();
        }
    }

    internal class ActionListBoxItem : System.Windows.Controls.ListBoxItem
    {
        /// <summary>
        /// Position of this container in its list, kept up to date by ActionListBox; it is -1 until
        /// first assigned.
        /// </summary>
        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.Register("Index", 
                typeof(int),
                typeof(ActionListBoxItem),
                new FrameworkPropertyMetadata(-1, OnIndexChanged));

        /// <summary>
        /// Read-only to outside code; only this class, through the key, can set the flag.
        /// </summary>
        public static readonly DependencyPropertyKey IsNotAboveMouseOverIndexPropertyKey =
            DependencyProperty.RegisterReadOnly("IsNotAboveMouseOverIndex", 
                typeof(bool),
                typeof(ActionListBoxItem),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsNotAboveMouseOverIndexProperty = IsNotAboveMouseOverIndexPropertyKey.DependencyProperty;

        private static void OnIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ActionListBoxItem item = (ActionListBoxItem) d;

            item.updateIsNotAboveMouseOverIndex(ItemsControl.ItemsControlFromItemContainer(d) as ActionListBox);
        }

        public ActionListBoxItem()
        {
            // Binding the item's own IsMouseOver into a private property gives a change callback
            // for every hover enter and leave.
            SetBinding(IsMouseOverInternalProperty, new System.Windows.Data.Binding("IsMouseOver") { Source = this });
        }

        private static DependencyProperty IsMouseOverInternalProperty =
            DependencyProperty.Register("IsMouseOverInternal",
                typeof(bool),
                typeof(ActionListBoxItem),
                new FrameworkPropertyMetadata(false, OnIsMouseOverInternalChanged));
        
        private static void OnIsMouseOverInternalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ActionListBoxItem item = (ActionListBoxItem)d;
            
            bool newValue = (bool) e.NewValue;

            ActionListBox owner = ItemsControl.ItemsControlFromItemContainer(item) as ActionListBox;

            if (owner != null)
            {
                if (newValue)
                {
                    // Entering an item makes it the hovered index outright.
                    owner.MouseOverIndex = item.Index;
                }
                else
                {
                    // On leave, this acts only if the list still points at this item. If a
                    // neighbouring item has already taken over, its index must stay.
                    if (owner.MouseOverIndex == item.Index)
                    {
                        DependencyObject directlyover = Mouse.DirectlyOver as DependencyObject;

                        if (directlyover != null)
                        {
                            DependencyObject parent = directlyover;
                            ActionListBoxItem parentItem = parent as ActionListBoxItem;

                            // Walks up the visual tree from the element directly under the
                            // pointer. If any ancestor is an ActionListBoxItem, the pointer has
                            // moved onto another item that sets its own index, so the reset is
                            // skipped.
                            while (parent != null && parentItem == null)
                            {
                                parent = VisualTreeHelper.GetParent(parent);

                                parentItem = parent as ActionListBoxItem;
                            }

                            if (parentItem != null)
                            {
                                return;
                            }
                        }
                        
                        // The pointer has left all items, so nothing stays highlighted.
                        owner.MouseOverIndex = -1;
                    }
                }
            }
        }

        public int Index
        {
            get { return (int) GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        public bool IsNotAboveMouseOverIndex
        {
            get { return (bool) GetValue(IsNotAboveMouseOverIndexProperty); }
            private set { SetValue(IsNotAboveMouseOverIndexPropertyKey, value); }
        }

        internal void updateIsNotAboveMouseOverIndex(ActionListBox owner)
        {
            // A null owner, meaning the item is not inside an ActionListBox, leaves the flag
            // unchanged.
            if (owner != null)
            {
                // True for items at or before the hovered one. With MouseOverIndex 2, items 0 to 2
                // are true and 3 onward false. With MouseOverIndex -1 everything is false, even an
                // unassigned item whose Index is also -1.
                IsNotAboveMouseOverIndex = Index <= owner.MouseOverIndex && owner.MouseOverIndex >= 0;
            }
        }
    }
}
