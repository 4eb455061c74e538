/*
 * Modal window for editing an ImportColumn's value mappings that keeps OK disabled and shows a
 * warning panel while two mappings share the same OriginalData. It subscribes through the WPF weak
 * event managers to the mapping collection and to each mapping's OriginalData changes, and
 * ReceiveWeakEvent reruns the duplicate check after every such event. mWatchedMappings mirrors the
 * current per-mapping subscriptions so they can be dropped again when the collection is reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
    /// <summary>
    /// <para>
    /// Provides a dialog for editing
    /// <see cref="ImportColumn.ValueMappings"/> objects.
    /// </para>
    /// </summary>
    internal partial class ColumnMappingsDialog
        : Window, IWeakEventListener
    {
        /// <summary>
        /// Mappings currently subscribed for OriginalData changes; they are kept separately because
        /// a Reset notification does not list the removed items.
        /// </summary>
        private List<ValueMapping> mWatchedMappings;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnMappingsDialog"/> class.
        /// </summary>
        /// <param name="column">The <see cref="ImportColumn"/> to edit mappings for.</param>
        public ColumnMappingsDialog(ImportColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            WindowUtility.HideIcon(this);

            this.InitializeComponent();

            this.editor.Column = column;

            // Each existing mapping is subscribed before the collection listener is added;
            // mappings added later arrive through ReceiveWeakEvent.
            mWatchedMappings = new List<ValueMapping>(column.ValueMappings.Count);
            foreach (ValueMapping mapping in column.ValueMappings)
            {
                mWatchedMappings.Add(mapping);
                PropertyChangedEventManager.AddListener(mapping, this, "OriginalData");
            }

            CollectionChangedEventManager.AddListener(column.ValueMappings, this);

            this.updateDuplicateWarning();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void updateDuplicateWarning()
        {
            // OrdinalIgnoreCase makes "Open" and "open" the same source value: Add returns false
            // on the second one and the scan stops there. Two null OriginalData values also count
            // as a duplicate.
            HashSet<string> values = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            bool duplicateFound = false;
            foreach (ValueMapping mapping in this.editor.Column.ValueMappings)
            {
                if (values.Add(mapping.OriginalData) == false)
                {
                    duplicateFound = true;
                    break;
                }
            }

            // OK stays disabled while any duplicate exists, e.g. mappings "A", "b", "a" disable it
            // once "a" matches "A".
            btnOK.IsEnabled = !duplicateFound;

            if (duplicateFound)
            {
                this.pnlWarning.Visibility = Visibility.Visible;
            }
            else
            {
                this.pnlWarning.Visibility = Visibility.Collapsed;
            }
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CollectionChangedEventManager))
            {
                // if collection has changed, update our property change
                // monitoring based on what items was added or removed
                NotifyCollectionChangedEventArgs args = e as NotifyCollectionChangedEventArgs;
                // Add, Remove and Replace adjust subscriptions item by item; Move passes through
                // without changing them but still reruns the duplicate check.
                if (args != null && args.Action != NotifyCollectionChangedAction.Reset)
                {
                    if (args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Replace)
                    {
                        foreach (ValueMapping mapping in args.OldItems)
                        {
                            PropertyChangedEventManager.RemoveListener(mapping, this, "OriginalData");
                            mWatchedMappings.Remove(mapping);
                        }
                    }

                    if (args.Action == NotifyCollectionChangedAction.Add || args.Action == NotifyCollectionChangedAction.Replace)
                    {
                        foreach (ValueMapping mapping in args.NewItems)
                        {
                            mWatchedMappings.Add(mapping);
                            PropertyChangedEventManager.AddListener(mapping, this, "OriginalData");
                        }
                    }
                }
                // for all other actions, just reset everything
                else
                {
                    // Reached on Reset or when the arguments are not
                    // NotifyCollectionChangedEventArgs: every tracked subscription is dropped and
                    // the current contents of the collection are subscribed again.
                    foreach (ValueMapping mapping in mWatchedMappings)
                    {
                        PropertyChangedEventManager.RemoveListener(mapping, this, "OriginalData");
                    }
                    mWatchedMappings.Clear();
                    foreach (ValueMapping mapping in this.editor.Column.ValueMappings)
                    {
                        mWatchedMappings.Add(mapping);
                        PropertyChangedEventManager.AddListener(mapping, this, "OriginalData");
                    }
                }
                this.updateDuplicateWarning();
                return true;
            }

            // Only OriginalData is subscribed, so any property notification here means a source
            // value changed.
            if (managerType == typeof(PropertyChangedEventManager))
            {
                // something's changed, update
                this.updateDuplicateWarning();
                return true;
            }

            // Returning false tells the weak event manager that this event was not handled.
            return false;
        }
    }
}
