/*
 * Records every property change, and every change to a registered collection, as
 * ModelChangedEventArgs raised through PropertyChanged. It also replays such args in either
 * direction through ChangeDataValue. To replay a change, it looks up the target's PropertyInfo by
 * name in a per-type reflection cache. Writable properties are set directly. Read-only collection
 * properties that are marked for undo are edited in place from the old or new parameter, which is
 * a CollectionChangeInfo, CollectionMoveInfo or CollectionItemChangeInfo. Cloning writes the
 * object to XML in memory and reads it into a new instance of the same runtime type, so a clone
 * copies exactly what SaveCore writes and LoadCore reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Collections.Specialized;
using System.Reflection;
using System.Text;
using System.Xml;

using Ralbevio.LannoRex.Dna.Serialization;
using Northwoods.GoXam.Model;


namespace Ralbevio.LannoRex.Dna.Diagram
{
    /// <summary>
    /// Represents an object in a diagram.
    /// </summary>
    public abstract class ModelObject 
        : INotifyPropertyChanged, IChangeDataValue, IDnaSerializable, ICloneable
    {
        /// <summary>
        /// Shared by all instances. It maps a runtime type to its replayable properties by name, is
        /// filled by initializePropertyTable on the first replay for each type, and is kept from
        /// then on.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, PropertyInfo>> 
            mTypeLookupTable = new Dictionary<Type, Dictionary<string, PropertyInfo>>();
        /// <summary>
        /// Maps each hooked collection to the property name under which its changes are reported.
        /// It stays null until the first collection is hooked, which is why every handler checks it
        /// for null.
        /// </summary>
        private Dictionary<INotifyCollectionChanged, string> mHookedCollectionTable;
        /// <summary>
        /// Replay parameter for a structural change. For Remove only the length of Items matters,
        /// because items are removed by index and not by value.
        /// </summary>
        private class CollectionChangeInfo
        {
            public NotifyCollectionChangedAction Action;
            public object[] Items;
            public int Index;
        }
        /// <summary>
        /// Replay parameter for a block move: Count items that start at OldIndex end up starting at
        /// NewIndex.
        /// </summary>
        private class CollectionMoveInfo
        {
            public int OldIndex;
            public int NewIndex;
            public int Count;
        }
        /// <summary>
        /// Wraps the change args of an item held in a hooked collection, so that replaying the
        /// change can be handed back to that item.
        /// </summary>
        private class CollectionItemChangeInfo { public ModelChangedEventArgs Args; }

        /// <summary>
        /// Reached through IDnaSerializable.Save and Load and through CloneCore. Load must read
        /// back exactly what save writes, or clones will not round-trip.
        /// </summary>
        internal abstract void SaveCore(IDnaSerializationContext context);
        internal abstract void LoadCore(IDnaDeserializationContext context);

        protected ModelObject()
        { mHookedCollectionTable = null; }

        #region IChangeDataValue Members

        /// <summary>
        /// Entry point for replaying a change. It rejects null args, then defers to the virtual
        /// core so that subclasses can handle names that reflection cannot set.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1033")]
        void IChangeDataValue.ChangeDataValue(ModelChangedEventArgs e, bool undo)
        {
            if (e == null) 
                throw new ArgumentNullException("e");
            ChangeDataValueCore(e, undo);
        }

        /// <summary>
        /// Only ModelChange.Property changes are replayed; other kinds are ignored. GetValue and
        /// GetParam pick the old or the new side according to undo, so the same args serve both
        /// undo and redo.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", 
            MessageId = "0")]
        protected virtual void ChangeDataValueCore(ModelChangedEventArgs e, bool undo)
        { if (e.Change == ModelChange.Property) ChangePropertyValue(this, e.PropertyName, e.GetValue(undo), e.GetParam(undo), undo); }

        #endregion

        #region Internal use - undo of collection modifications

        /// <summary>
        /// Subscribes to the collection's structural, clearing and item events so they are reported
        /// as changes of propertyName. A null collection or an empty name is ignored. A collection
        /// that is already hooked keeps its first name and is not subscribed twice, so each of its
        /// changes is recorded only once.
        /// </summary>
        internal void HookCollectionForUndo(IDiagramUndoableObservableCollection collection, string propertyName)
        {
            if (collection != null && !string.IsNullOrEmpty(propertyName))
            {
                if (mHookedCollectionTable == null)
                    mHookedCollectionTable = new Dictionary<INotifyCollectionChanged, string>();
                if (!mHookedCollectionTable.ContainsKey(collection))
                {
                    mHookedCollectionTable.Add(collection, propertyName);
                    collection.CollectionChanged += hookedCollection_CollectionChanged;
                    collection.Clearing += hookedCollection_Clearing;
                    collection.ItemPropertyChanged += hookedCollection_ItemPropertyChanged;
                }
            }
        }
        /// <summary>
        /// Removes only the subscriptions that HookCollectionForUndo made. propertyName must be
        /// non-empty but is not compared with the stored name.
        /// </summary>
        internal void UnhookCollectionForUndo(IDiagramUndoableObservableCollection collection, string propertyName)
        {
            if (collection != null && !string.IsNullOrEmpty(propertyName) 
                && mHookedCollectionTable != null && mHookedCollectionTable.ContainsKey(collection))
            {
                collection.CollectionChanged -= hookedCollection_CollectionChanged;
                collection.Clearing -= hookedCollection_Clearing;
                collection.ItemPropertyChanged -= hookedCollection_ItemPropertyChanged;
                mHookedCollectionTable.Remove(collection);
            }
        }
        /// <summary>
        /// Turns each collection event into args whose old and new values are null, with the replay
        /// instructions in OldParam for undo and NewParam for redo. Items are copied into new
        /// arrays, so the record does not depend on the event's own lists. Reset is not handled
        /// here; clearing is captured by hookedCollection_Clearing.
        /// </summary>
        private void hookedCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IDiagramUndoableObservableCollection collection = sender as IDiagramUndoableObservableCollection;
            if (mHookedCollectionTable != null && mHookedCollectionTable.TryGetValue((INotifyCollectionChanged)collection, out string propertyName))
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    object[] items = new object[e.NewItems.Count];
                    for (int i = 0; i < items.Length; ++i)
                        items[i] = e.NewItems[i];
                    ModelChangedEventArgs args = new ModelChangedEventArgs(propertyName, this, null, null);
                    // Undo of an Add is a Remove at the same start index, and the null-filled
                    // array only carries the count. Example: adding 2 items at index 3 is undone
                    // by calling RemoveAt(3) twice.
                    args.OldParam = new CollectionChangeInfo() { Action = NotifyCollectionChangedAction.Remove, Index = e.NewStartingIndex, Items = new object[items.Length] };
                    args.NewParam = new CollectionChangeInfo() { Action = NotifyCollectionChangedAction.Add, Items = items, Index = e.NewStartingIndex };
                    OnPropertyChanged(args);
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    object[] items = new object[e.OldItems.Count];
                    for (int i = 0; i < items.Length; ++i)
                        items[i] = e.OldItems[i];
                    ModelChangedEventArgs args = new ModelChangedEventArgs(propertyName, this, null, null);
                    // Undo of a Remove reinserts the copied items, in their order, starting at the
                    // old start index.
                    args.OldParam = new CollectionChangeInfo() { Action = NotifyCollectionChangedAction.Add, Items = items, Index = e.OldStartingIndex };
                    args.NewParam = new CollectionChangeInfo() { Action = NotifyCollectionChangedAction.Remove, Index = e.OldStartingIndex, Items = new object[items.Length] };
                    OnPropertyChanged(args);
                }
                else if (e.Action == NotifyCollectionChangedAction.Replace)
                {
                    object[] oldItems = new object[e.OldItems.Count];
                    for (int i = 0; i < oldItems.Length; ++i)
                        oldItems[i] = e.OldItems[i];
                    object[] newItems = new object[e.NewItems.Count];
                    for (int i = 0; i < newItems.Length; ++i)
                        newItems[i] = e.NewItems[i];
                    ModelChangedEventArgs args = new ModelChangedEventArgs(propertyName, this, null, null);
                    // Both sides use the old start index because a replacement keeps positions.
                    // Undo writes back the old items and redo writes the new ones.
                    args.OldParam = new CollectionChangeInfo() { Action = NotifyCollectionChangedAction.Replace, Items = oldItems, Index = e.OldStartingIndex };
                    args.NewParam = new CollectionChangeInfo() { Action = NotifyCollectionChangedAction.Replace, Items = newItems, Index = e.OldStartingIndex };
                    OnPropertyChanged(args);
                }
                else if (e.Action == NotifyCollectionChangedAction.Move)
                {
                    ModelChangedEventArgs args = new ModelChangedEventArgs(propertyName, this, null, null);
                    // The undo side swaps the indices so that replaying it moves the block back.
                    // Example: moving 2 items from index 1 to index 3 is undone by moving 2 items
                    // from 3 to 1.
                    args.OldParam = new CollectionMoveInfo() { OldIndex = e.NewStartingIndex, NewIndex = e.OldStartingIndex, Count = e.OldItems.Count };
                    args.NewParam = new CollectionMoveInfo() { OldIndex = e.OldStartingIndex, NewIndex = e.NewStartingIndex, Count = e.OldItems.Count };
                    OnPropertyChanged(args);
                }
            }
        }
        /// <summary>
        /// A Reset notification carries no removed items, so the contents are copied here from the
        /// collection itself. Undo re-adds them in order through a Reset that has Items; redo
        /// clears again through a Reset that has none.
        /// </summary>
        private void hookedCollection_Clearing(object sender, EventArgs e)
        {
            IDiagramUndoableObservableCollection collection = sender as IDiagramUndoableObservableCollection;
            if (mHookedCollectionTable != null && mHookedCollectionTable.TryGetValue((INotifyCollectionChanged)collection, out string propertyName))
            {
                object[] items = new object[collection.Count];
                for (int i = 0; i < items.Length; ++i)
                    items[i] = collection[i];
                ModelChangedEventArgs args = new ModelChangedEventArgs(propertyName, this, null, null);
                args.OldParam = new CollectionChangeInfo() { Action = NotifyCollectionChangedAction.Reset, Items = items };
                args.NewParam = new CollectionChangeInfo() { Action = NotifyCollectionChangedAction.Reset };
                OnPropertyChanged(args);
            }
        }
        /// <summary>
        /// Reports an item's own change as a change of the owning property, with the item's args on
        /// both sides. Replay hands those args back to the item together with the undo flag, so the
        /// item picks the side itself.
        /// </summary>
        private void hookedCollection_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IDiagramUndoableObservableCollection collection = sender as IDiagramUndoableObservableCollection;
            ModelChangedEventArgs args = e as ModelChangedEventArgs;
            if (mHookedCollectionTable != null && mHookedCollectionTable.TryGetValue((INotifyCollectionChanged)collection, out string propertyName))
            {
                ModelChangedEventArgs collectionArgs = new ModelChangedEventArgs(propertyName, this, null, null);
                collectionArgs.OldParam = new CollectionItemChangeInfo() { Args = args };
                collectionArgs.NewParam = new CollectionItemChangeInfo() { Args = args };
                OnPropertyChanged(collectionArgs);
            }
        }

        #endregion

        #region Internal use - setting properties from undo

        /// <summary>
        /// Replays one value on any target by reflection and returns whether it was applied. It
        /// returns false for a null target, an empty name, a name missing from the type's table, or
        /// a value that does not fit the property type. For collection changes the value is null
        /// and valueParameter describes the work.
        /// </summary>
        protected internal static bool ChangePropertyValue(object target, string propertyName, object value, object valueParameter, bool undo)
        {
            if (target == null)
                return false;
            if (string.IsNullOrEmpty(propertyName))
                return false;
            Type type = target.GetType();
            // The table is built once per runtime type and reused for every later replay on that
            // type.
            if (!mTypeLookupTable.TryGetValue(type, out Dictionary<string, PropertyInfo> list))
            {
                list = initializePropertyTable(type);
                mTypeLookupTable[type] = list;
            }
            if (list.TryGetValue(propertyName, out PropertyInfo info))
            {
                // Null is accepted only for reference-type and nullable properties, and a non-null value only
                // when it is assignable to the property type. Replaying null onto a double
                // property therefore returns false and leaves the property unchanged.
                if (value == null && (!info.PropertyType.IsValueType || Nullable.GetUnderlyingType(info.PropertyType) != null)
                    || value != null && info.PropertyType.IsAssignableFrom(value.GetType()))
                {
                    if (info.CanWrite) // Regular property
                    {
                        info.SetValue(target, value, null);
                        return true;
                    }
                    else if (info.GetValue(target, null) is IDiagramUndoableObservableCollection collection) // Modification of a collection
                    {
                        changeCollectionValue(collection, valueParameter, undo);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Picks the replay by the parameter's runtime type. Any other parameter, including null,
        /// changes nothing.
        /// </summary>
        private static void changeCollectionValue(IDiagramUndoableObservableCollection collection, object valueParam, bool undo)
        {
            if (valueParam is CollectionChangeInfo info) // Underlying collection modification
                changeCollectionState(collection, info);
            else if (valueParam is CollectionItemChangeInfo items) // Collection item change
                changeCollectionItem(items, undo);
            else if (valueParam is CollectionMoveInfo move) // Underlying collection item movement
                changeCollectionState(collection, move);
        }

        private static void changeCollectionState(IDiagramUndoableObservableCollection collection, CollectionChangeInfo info)
        {
            // A Reset with Items restores a cleared collection by appending each item; a Reset
            // without Items clears it.
            if (info.Action == NotifyCollectionChangedAction.Reset)
            {
                if (info.Items != null)
                {
                    foreach (object item in info.Items)
                        collection.Add(item);
                }
                else
                    collection.Clear();
            }
            else if (info.Action == NotifyCollectionChangedAction.Add)
            {
                // Inserts at consecutive indices so that the items keep their original order.
                for (int i = 0; i < info.Items.Length; ++i)
                    collection.Insert(info.Index + i, info.Items[i]);
            }
            else if (info.Action == NotifyCollectionChangedAction.Remove)
            {
                // Removes at the same index every time, because each removal shifts the following
                // items down by one.
                for (int i = 0; i < info.Items.Length; ++i)
                    collection.RemoveAt(info.Index);
            }
            else if (info.Action == NotifyCollectionChangedAction.Replace)
            {
                // Writes through the IList indexer, so each slot is replaced in place.
                for (int i = 0; i < info.Items.Length; ++i)
                    ((IList)collection)[info.Index + i] = info.Items[i];
            }
        }
        /// <summary>
        /// Moves the items one at a time by removing and reinserting each. Forward: it always takes
        /// the item now at OldIndex and inserts it at NewIndex + Count - 1. For [a,b,c,d,e,f] with
        /// OldIndex 1, NewIndex 3 and Count 2, this gives a,c,d,e,b,f and then a,d,e,b,c,f.
        /// Backward: it takes from OldIndex + n and inserts at NewIndex + n. With OldIndex 3,
        /// NewIndex 1 and Count 2, this gives a,d,b,c,e,f and then a,d,e,b,c,f.
        /// </summary>
        private static void changeCollectionState(IDiagramUndoableObservableCollection collection,
            CollectionMoveInfo info)
        {
            int count = info.Count;
            int di, start;
            if (info.NewIndex > info.OldIndex)
            {
                di = 0;
                start = (count - 1);
            }
            else
            {
                di = 1;
                start = 0;
            }
            int n = 0;
            for (int i = 0; i < count; ++i)
            {
                object value = collection[info.OldIndex + n];
                collection.RemoveAt(info.OldIndex + n);
                collection.Insert(info.NewIndex + start + n, value);
                n += di;
            }
        }

        /// <summary>
        /// The item applies its own recorded change. Items that do not implement IChangeDataValue
        /// are left alone.
        /// </summary>
        private static void changeCollectionItem(CollectionItemChangeInfo info, bool undo)
        { if (info.Args.Data is IChangeDataValue value) value.ChangeDataValue(info.Args, undo); }

        #endregion
        #region Property list initialization

        /// <summary>
        /// Lists the public instance properties that take no index. Writable ones can be set
        /// directly. Read-only ones are included only when marked with
        /// SupportsDiagramCollectionUndoAttribute and SupportsUndo is true, because only those are
        /// edited in place by collection replay.
        /// </summary>
        private static Dictionary<string, PropertyInfo> initializePropertyTable(Type targetType)
        {
            Dictionary<string, PropertyInfo> propTable = new Dictionary<string, PropertyInfo>();
            foreach (PropertyInfo info in targetType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (info.GetIndexParameters().Length == 0)
                {
                    if (info.CanWrite) // Regular properties
                        propTable.Add(info.Name, info);
                    else // Special read-only properties representing collections
                    {
                        object[] attrs = info.GetCustomAttributes(typeof(SupportsDiagramCollectionUndoAttribute), false);
                        if (attrs != null && attrs.Length > 0 && attrs[0] is SupportsDiagramCollectionUndoAttribute attr && attr.SupportsUndo)
                            propTable.Add(info.Name, info);
                    }
                }
            }
            return propTable;
        }

        #endregion

        /// <summary>
        /// Updates a property value and notifies property changed if the property value was updated.
        /// </summary>
        /// <typeparam name="T">The data type used for the property.</typeparam>
        /// <param name="propertyName">The name of the property that was updated.</param>
        /// <param name="property">A reference to the local variable that stores the data of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#")]
        protected void ChangeProperty<T>(string propertyName, ref T property, T newValue)
        {
            // Compares values with the type's default equality, so setting an equal value raises
            // nothing and records nothing. The field is updated before the notification, so
            // handlers already see the new value.
            if (!EqualityComparer<T>.Default.Equals(property, newValue))
            {
                T oldValue = property;
                property = newValue;
                OnPropertyChanged(propertyName, oldValue, newValue);
            }
        }

        #region IDnaSerializable Members

        void IDnaSerializable.Save(IDnaSerializationContext context)
        { SaveCore(context); }

        void IDnaSerializable.Load(IDnaDeserializationContext context)
        { LoadCore(context); }

        #endregion
        #region ICloneable Members

        [SuppressMessage("Microsoft.Design", "CA1033")]
        object ICloneable.Clone()
        { return CloneCore(); }

        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        protected virtual object CloneCore()
        {
            // Needs a parameterless constructor, public or not, on the runtime type. The new
            // instance keeps what that constructor sets until the XML is read into it.
            ModelObject result = GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(null) as ModelObject;
            if (result == null || result.GetType() != GetType())
                throw new InvalidOperationException("Cloning must return an instance of the same type that implements it.");
            // Runs before the data is read, so LoadCore can overwrite anything PrepareClone sets.
            PrepareClone(result);
            using (MemoryStream dataContainer = new MemoryStream())
            {
                XmlWriterSettings wSettings = new XmlWriterSettings();
                wSettings.Encoding = Encoding.UTF8;
                // The stream must stay open after the writer is disposed, because it is read back
                // next. Disposing the writer also flushes it before the seek.
                wSettings.CloseOutput = false;
                wSettings.Indent = true;
                wSettings.IndentChars = "\t";
                using (XmlWriter writer = XmlWriter.Create(dataContainer, wSettings))
                {
                    DnaXmlSerializer ser = new DnaXmlSerializer(writer, Guid.Empty);
                    ser.WriteItem(GetType().Name, this);
                }
                // Rewinds the stream so that the reader starts at the written element.
                dataContainer.Seek(0, SeekOrigin.Begin);
                XmlReaderSettings rSettings = new XmlReaderSettings();
                rSettings.CloseInput = false;
                using (XmlReader reader = XmlReader.Create(dataContainer, rSettings))
                {
                    DnaXmlDeserializer deser = new DnaXmlDeserializer(reader);
                    // Reads the element back into result, which fills its state through its own
                    // LoadCore.
                    deser.ReadItem(result);
                }
            }
            return result;
        }

        /// <summary>
        /// Hook for subclasses to set up the new instance before its data is read. It does nothing
        /// here.
        /// </summary>
        protected virtual void PrepareClone(ModelObject other)
        { }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Wrapping the old and new values in ModelChangedEventArgs is what makes a plain property
        /// change replayable.
        /// </summary>
        protected void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        { OnPropertyChanged(new ModelChangedEventArgs(propertyName, this, oldValue, newValue)); }
        /// <summary>
        /// Every change notification, whether for a property or a collection, passes through here,
        /// so an override sees all of them.
        /// </summary>
        protected virtual void OnPropertyChanged(ModelChangedEventArgs e)
        { PropertyChanged?.Invoke(this, e); }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
