/*
 * Wraps a requirement as a grid row whose bindable properties come from a custom type descriptor
 * instead of plain reflection. The property set is built once and shared by all rows. It holds the
 * column prototypes first, then the base facade's reflected properties not already named by a
 * column, then two read-only annotation markers. The project's custom property definitions are
 * appended on each request. While the set is built, a table is filled that maps each watched
 * property name to the columns depending on it, so a change to a source property is repeated as
 * changes to those columns. A weakly held listener follows the requirement's category and the
 * row's custom property changes and turns them into notifications on this row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class GridRequirementFacade : RequirementFacade, ICustomTypeDescriptor, IRequirementInfo, IIdentifiedObject
    {
        /// <summary>
        /// Descriptor for the base facade type, built once per process. It supplies the reflected
        /// properties that are wrapped into the shared list, and it answers every
        /// ICustomTypeDescriptor member except the property queries and GetPropertyOwner.
        /// </summary>
        private static ICustomTypeDescriptor mTypeDescriptor = TypeDescriptor.GetProvider(typeof(RequirementFacade)).GetTypeDescriptor(typeof(RequirementFacade));
        /// <summary>
        /// Wraps a reflected base-facade property so that a call on any object that is not a
        /// TExpected yields null or false, or does nothing, instead of reaching the inner
        /// descriptor. ComponentType reports TExpected rather than the inner component type.
        /// </summary>
        private class TypeSafePropertyDescriptor<TExpected> : PropertyDescriptor
        {
            private PropertyDescriptor mInnerProperty;
            public TypeSafePropertyDescriptor(PropertyDescriptor property)
                : base(property)
            {
                mInnerProperty = property;
            }

            public override bool CanResetValue(object component)
            {
                return (component is TExpected && mInnerProperty.CanResetValue(component));
            }

            public override Type ComponentType
            {
                get { return typeof(TExpected); }
            }

            public override object GetValue(object component)
            {
                if (component is TExpected)
                    return mInnerProperty.GetValue(component);
                else
                    return null;
            }

            public override bool IsReadOnly
            {
                get { return mInnerProperty.IsReadOnly; }
            }

            public override Type PropertyType
            {
                get { return mInnerProperty.PropertyType; }
            }

            public override void ResetValue(object component)
            {
                if (component is TExpected)
                    mInnerProperty.ResetValue(component);
            }

            public override void SetValue(object component, object value)
            {
                if (component is TExpected)
                    mInnerProperty.SetValue(component, value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return (component is TExpected && mInnerProperty.ShouldSerializeValue(component));
            }
        }

        /// <summary>
        /// Shared default descriptors, filled once by ensureDefaultProperties and only read
        /// afterwards. Their order is columns, then reflected properties, then the two annotation
        /// markers.
        /// </summary>
        private static List<PropertyDescriptor> mDefaultProperties;
        /// <summary>
        /// Maps a watched property name to the names of the column properties that depend on it,
        /// compared ordinally. Changes on the parent category are looked up with a "Category."
        /// prefix. The table stays null until descriptors are first requested, and no changes are
        /// repeated before then.
        /// </summary>
        private static Dictionary<string, List<string>> mPropertyChangeRepeatTable;

        /// <summary>
        /// Builds the row descriptors for a project without needing a row instance: the filtered
        /// defaults plus one new descriptor per custom property definition of the project. When
        /// nothing was filtered out, the defaults are copied before anything is appended, so the
        /// shared list is never changed. The returned collection is created read-only.
        /// </summary>
        internal static PropertyDescriptorCollection GetProperties(Project project, Attribute[] attributes)
        {
            if (project == null)
                throw new ArgumentNullException("project");

            List<PropertyDescriptor> list = getFilteredDefaultProperties(attributes);

            if (project.CustomPropertyDefinitions != null)
            {
                if (list == null)
                    list = new List<PropertyDescriptor>(mDefaultProperties);

                foreach (CustomPropertyDefinition definition in project.CustomPropertyDefinitions)
                    list.Add(new CustomPropertyDescriptor(definition));
            }

            if (list == null)
                return new PropertyDescriptorCollection(mDefaultProperties.ToArray(), true);
            else
                return new PropertyDescriptorCollection(list.ToArray(), true);
        }

        /// <summary>
        /// Returns the defaults, filtered only when some of them fail the attributes, as a new
        /// array so callers cannot alter the shared list. Custom properties are not included.
        /// </summary>
        internal static IList<PropertyDescriptor> GetDefaultProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> list = getFilteredDefaultProperties(attributes);

            if (list == null)
                list = mDefaultProperties;

            return list.ToArray();
        }

        /// <summary>
        /// Returns null when no attributes are given or every default matches them, which tells
        /// callers to use mDefaultProperties as it is. Otherwise it returns a new list of the
        /// matching defaults in their original order. The list is only created at the first
        /// mismatch, by copying the entries before it. For example, with five defaults where only
        /// the third fails, the list starts as the first two, and the fourth and fifth are then
        /// appended.
        /// </summary>
        private static List<PropertyDescriptor> getFilteredDefaultProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> list = null;

            // The shared list must exist before its Count is read below.
            ensureDefaultProperties();
            bool filtering = false;
            int count = mDefaultProperties.Count;
            for (int i = 0; i < count; i++)
            {
                if (attributes != null && attributes.Length > 0 && !hasAllAttributes(mDefaultProperties[i].Attributes, attributes))
                {
                    if (!filtering)
                    {
                        list = new List<PropertyDescriptor>();
                        for (int j = 0; j < i; j++)
                            list.Add(mDefaultProperties[j]);

                        filtering = true;
                    }
                }
                else
                {
                    if (filtering)
                        list.Add(mDefaultProperties[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// Checks each needed attribute against the attribute of the same type on the property. If
        /// the collection yields none, the property passes only when the needed attribute is the
        /// default for its type. Otherwise the attribute's own Match decides, and a single failure
        /// rejects the property.
        /// </summary>
        private static bool hasAllAttributes(AttributeCollection currentAttributes, Attribute[] neededAttributes)
        {
            for (int i = 0; i < neededAttributes.Length; i++)
            {
                Attribute current = currentAttributes[neededAttributes[i].GetType()];
                if (current == null)
                {
                    if (!neededAttributes[i].IsDefaultAttribute())
                        return false;
                }
                else
                {
                    if (!neededAttributes[i].Match(current))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the shared descriptor list and the change repeat table on the first call; later
        /// calls return at once.
        /// </summary>
        private static void ensureDefaultProperties()
        {
            if (mDefaultProperties == null)
            {
                mDefaultProperties = new List<PropertyDescriptor>();
                mPropertyChangeRepeatTable = new Dictionary<string, List<string>>(StringComparer.Ordinal);

                // Tracks names already taken, so a reflected property with the same name as a
                // column is skipped and the column descriptor wins.
                HashSet<string> propertyNameTable = new HashSet<string>(StringComparer.Ordinal);

                foreach (ColumnPrototype column in ColumnHelper.ColumnTable.Values)
                {
                    propertyNameTable.Add(column.PropertyName);

                    if (column.WatchedProperties != null)
                    {
                        // Records each dependency in reverse: if column A lists B among its
                        // watched properties, the entry for B gains A, so a later change of B is
                        // repeated as a change of A.
                        foreach (string watched in column.WatchedProperties)
                        {
                            List<string> watchers;

                            if (!mPropertyChangeRepeatTable.TryGetValue(watched, out watchers))
                            {
                                watchers = new List<string>();
                                mPropertyChangeRepeatTable.Add(watched, watchers);
                            }

                            watchers.Add(column.PropertyName);
                        }
                    }

                    mDefaultProperties.Add(new ColumnPropertyDescriptor(column));
                }
                // Reflected properties of the base facade, requested with no instance. Each one is
                // wrapped so that it only acts on RequirementFacade objects.
                foreach (PropertyDescriptor property in mTypeDescriptor.GetProperties(null))
                {
                    if (!propertyNameTable.Contains(property.Name))
                    {
                        propertyNameTable.Add(property.Name);
                        mDefaultProperties.Add(new TypeSafePropertyDescriptor<RequirementFacade>(property));
                    }
                }

                mDefaultProperties.Add(new HasAnnotationsPropertyDescriptor());
                mDefaultProperties.Add(new AnnotationsPropertyDescriptor());
            }
        }

        /// <summary>
        /// Exposes the row's mHasAnnotationsValue as a read-only property. It yields null for rows
        /// built without a provider and for objects that are not grid rows, and both reset and set
        /// throw NotSupportedException.
        /// </summary>
        private class HasAnnotationsPropertyDescriptor : PropertyDescriptor
        {
            public HasAnnotationsPropertyDescriptor()
                : base("_HasAnnotations", null)
            {
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override Type ComponentType
            {
                get { return typeof(GridRequirementFacade); }
            }

            public override object GetValue(object component)
            {
                GridRequirementFacade item = component as GridRequirementFacade;

                if (item != null)
                    return item.mHasAnnotationsValue;

                return null;
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            public override Type PropertyType
            {
                get { return typeof(RequirementHasAnnotationsValue); }
            }

            public override void ResetValue(object component)
            {
                throw new NotSupportedException();
            }

            public override void SetValue(object component, object value)
            {
                throw new NotSupportedException();
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the same pattern as the has-annotations marker but exposes mAnnotationsValue,
        /// which is only created when the row was built with a provider.
        /// </summary>
        private class AnnotationsPropertyDescriptor : PropertyDescriptor
        {
            public AnnotationsPropertyDescriptor()
                : base("_Annotations", null)
            {
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override Type ComponentType
            {
                get { return typeof(GridRequirementFacade); }
            }

            public override object GetValue(object component)
            {
                GridRequirementFacade item = component as GridRequirementFacade;

                if (item != null)
                    return item.mAnnotationsValue;

                return null;
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            public override Type PropertyType
            {
                get { return typeof(RequirementAnnotationsValue); }
            }

            public override void ResetValue(object component)
            {
                throw new NotSupportedException();
            }

            public override void SetValue(object component, object value)
            {
                throw new NotSupportedException();
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }

        /// <summary>
        /// Exposes one column prototype as a row property. Reads go through
        /// ColumnHelper.GetColumnValue; writes go through the column's set hook or, if no handler
        /// takes the write, through a public property of the same name.
        /// </summary>
        private class ColumnPropertyDescriptor : PropertyDescriptor
        {

            private ColumnPrototype mColumn;
            /// <summary>
            /// Public instance property on GridRequirementFacade that has the column's name. It is
            /// looked up by reflection on the first unhandled write and cached for later writes.
            /// </summary>
            private System.Reflection.PropertyInfo mProperty;

            public ColumnPropertyDescriptor(ColumnPrototype column)
                : base(column.PropertyName, getAttributes(column))
            {
                mColumn = column;
            }

            /// <summary>
            /// Read-only columns carry ReadOnlyAttribute(true) so that attribute filtering in
            /// getFilteredDefaultProperties can tell them apart; writable columns get no
            /// attributes.
            /// </summary>
            private static Attribute[] getAttributes(ColumnPrototype column)
            {
                if (!column.IsReadOnly)
                    return null;

                return new Attribute[] { new ReadOnlyAttribute(true) };
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override Type ComponentType
            {
                get { return typeof(GridRequirementFacade); }
            }

            public override object GetValue(object component)
            {
                GridRequirementFacade item = component as GridRequirementFacade;

                if (item != null)
                    return ColumnHelper.GetColumnValue(item, mColumn);

                return null;
            }

            public override bool IsReadOnly
            {
                get { return mColumn.IsReadOnly; }
            }

            public override Type PropertyType
            {
                get { return mColumn.PropertyType; }
            }

            public override void ResetValue(object component)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Read-only columns always throw. For a grid row, the column's hook runs first with
            /// the row and the value, and the value is written through reflection only if no
            /// handler marks the arguments as handled. Objects that are not grid rows are ignored.
            /// </summary>
            public override void SetValue(object component, object value)
            {
                if (mColumn.IsReadOnly)
                    throw new NotSupportedException();

                GridRequirementFacade item = component as GridRequirementFacade;

                if (item != null)
                {
                    RequirementSetPropertyEventArgs e = new RequirementSetPropertyEventArgs(item, value);
                    mColumn.RaiseSetValue(e);

                    if (!e.IsHandled)
                    {
                        if (mProperty == null)
                            mProperty = typeof(GridRequirementFacade).GetProperty(mColumn.PropertyName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

                        mProperty.SetValue(component, value, null);
                    }
                }
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }

        public GridRequirementFacade(Requirement target)
            : this(target, null)
        {
        }

        /// <summary>
        /// The provider is optional; without it both annotation fields stay null and the two marker
        /// properties read null. The listener is stored in mListener because weak event managers
        /// hold listeners only weakly, so this field is what keeps the subscriptions alive for the
        /// row's lifetime.
        /// </summary>
        public GridRequirementFacade(Requirement target, RequirementProvider provider)
            : base(target)
        {
            if (provider != null)
            {
                mHasAnnotationsValue = new RequirementHasAnnotationsValue(provider);
                mAnnotationsValue = new RequirementAnnotationsValue(provider, target);
            }

            mListener = new Listener(this);
        }

        /// <summary>
        /// Bridges weak events to the owning row. It watches the requirement's Category property,
        /// every property of the current category and custom property changes on the row itself,
        /// without the event sources keeping the row alive.
        /// </summary>
        private class Listener : IWeakEventListener
        {
            private GridRequirementFacade mOwner;
            private Category mCurrentCategory;

            public Listener(GridRequirementFacade owner)
            {
                mOwner = owner;

                PropertyChangedEventManager.AddListener(mOwner.TargetItem, this, "Category");
                CustomPropertyChangedEventManager.AddListener(mOwner, this);
                reset();
            }

            /// <summary>
            /// Moves the all-properties subscription (an empty name means every property) from the
            /// category watched before to the row's current category. Either category may be null,
            /// so a requirement with no category simply has no category subscription.
            /// </summary>
            private void reset()
            {
                if (mCurrentCategory != null)
                    PropertyChangedEventManager.RemoveListener(mCurrentCategory, this, string.Empty);

                mCurrentCategory = mOwner.Category;

                if (mCurrentCategory != null)
                    PropertyChangedEventManager.AddListener(mCurrentCategory, this, string.Empty);
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="1")]
            public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
            {
                // Returns true only for the two managers subscribed in the constructor.
                if (managerType == typeof(PropertyChangedEventManager))
                {
                    // The requirement's category was replaced, so the category subscription must
                    // move to the new one.
                    if (sender == mOwner.TargetItem)
                    {
                        reset();
                    }
                    else if (sender == mOwner.Category)
                    {
                        // A change on the current category is forwarded by its property name;
                        // arguments of any other type forward an empty name.
                        mOwner.handleParentCategoryPropertyChanged((e as PropertyChangedEventArgs) != null ? ((PropertyChangedEventArgs)e).PropertyName : string.Empty);
                    }
                    return true;
                }
                else if (managerType == typeof(CustomPropertyChangedEventManager))
                {
                    // Only custom property changes raised for this row are passed on.
                    CustomPropertyChangedEventArgs customPropertyChangedEventArgs = e as CustomPropertyChangedEventArgs;
                    if (sender == mOwner && customPropertyChangedEventArgs != null)
                        mOwner.handleCustomPropertyChanged(customPropertyChangedEventArgs);

                    return true;
                }

                return false;
            }
        }

        internal void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Gives the same result as the static overload, using this row's own project. Custom
        /// property descriptors are created anew on every call and appended after the defaults.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> list = getFilteredDefaultProperties(attributes);

            if (this.Project.CustomPropertyDefinitions != null)
            {
                if (list == null)
                    list = new List<PropertyDescriptor>(mDefaultProperties);

                foreach (CustomPropertyDefinition definition in this.Project.CustomPropertyDefinitions)
                    list.Add(new CustomPropertyDescriptor(definition));
            }

            if (list == null)
                return new PropertyDescriptorCollection(mDefaultProperties.ToArray(), true);
            else
                return new PropertyDescriptorCollection(list.ToArray(), true);
        }

        /// <summary>
        /// Raises the notification for the property itself and then one for each column that
        /// watches it, so the bound cells of dependent columns refresh. For example, if the table
        /// maps B to A and C, a change of B notifies B, then A, then C. Null arguments throw.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            base.OnPropertyChanged(e);

            List<string> repeaters;
            // Until descriptors have been requested the table is null, and no changes are
            // repeated.
            if (mPropertyChangeRepeatTable != null && e.PropertyName != null && mPropertyChangeRepeatTable.TryGetValue(e.PropertyName, out repeaters))
            {
                foreach (string propertyName in repeaters)
                    base.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Handles a change on the parent category by looking up the dependents registered under
        /// the property name with a "Category." prefix, so only columns that watch a category
        /// property refresh. The category's own change is not raised on the row.
        /// </summary>
        private void handleParentCategoryPropertyChanged(string propertyName)
        {
            if (mPropertyChangeRepeatTable != null)
            {
                List<string> repeaters;
                if (mPropertyChangeRepeatTable.TryGetValue("Category." + propertyName, out repeaters))
                {
                    foreach (string property in repeaters)
                        base.OnPropertyChanged(property);
                }
            }
        }

        /// <summary>
        /// A change that names one definition notifies just that custom property. A change with no
        /// definition is treated as affecting all of them and notifies every custom property of the
        /// project.
        /// </summary>
        private void handleCustomPropertyChanged(CustomPropertyChangedEventArgs e)
        {
            if (e.Property != null)
            {
                base.OnPropertyChanged(CustomPropertyDescriptor.GetPropertyName(e.Property));
            }
            else
            {
                foreach (CustomPropertyDefinition definition in this.Project.CustomPropertyDefinitions)
                    base.OnPropertyChanged(CustomPropertyDescriptor.GetPropertyName(definition));
            }
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        #region Interface Members

        ICategoryInfo IRequirementInfo.Category
        {
            get { return this.Category; }
        }

        /// <summary>
        /// Accepts only a custom property of this row's project that resolves by id to one of its
        /// definitions; any other property throws InvalidOperationException, and null throws
        /// ArgumentNullException.
        /// </summary>
        bool IRequirementInfo.HasCustomProperty(ICustomPropertyInfo property)
        {
            if (property == null)
                throw new ArgumentNullException("property");

            CustomPropertyDefinition definition;
            if (property.Project != this.Project || !this.Project.CustomPropertyDefinitions.TryGetById(property.Id, out definition))
                throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ProjectMismatch);

            return HasCustomProperty(definition);
        }

        /// <summary>
        /// Runs the same project and id check as HasCustomProperty before reading the value.
        /// </summary>
        object IRequirementInfo.GetCustomProperty(ICustomPropertyInfo property)
        {
            if (property == null)
                throw new ArgumentNullException("property");

            CustomPropertyDefinition definition;
            if (property.Project != this.Project || !this.Project.CustomPropertyDefinitions.TryGetById(property.Id, out definition))
                throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ProjectMismatch);

            return GetCustomProperty(definition);
        }
        #endregion

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// All descriptor members other than the property queries answer for the base facade type.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return mTypeDescriptor.GetAttributes();
        }

        public string GetClassName()
        {
            return mTypeDescriptor.GetClassName();
        }

        public string GetComponentName()
        {
            return mTypeDescriptor.GetComponentName();
        }

        public TypeConverter GetConverter()
        {
            return mTypeDescriptor.GetConverter();
        }

        public EventDescriptor GetDefaultEvent()
        {
            return mTypeDescriptor.GetDefaultEvent();
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return mTypeDescriptor.GetDefaultProperty();
        }

        public object GetEditor(Type editorBaseType)
        {
            return mTypeDescriptor.GetEditor(editorBaseType);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return mTypeDescriptor.GetEvents(attributes);
        }

        public EventDescriptorCollection GetEvents()
        {
            return mTypeDescriptor.GetEvents();
        }

        /// <summary>
        /// Returns the row itself, so every descriptor above is called with the grid row as its
        /// component.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion

        Project IRequirementInfo.Project 
        {
            get { return this.Project; }
        }

        /// <summary>
        /// These explicit interface members forward to the base facade's identity.
        /// </summary>
        long IIdentifiedObject.Id
        {
            get { return base.Id; }
        }

        string IIdentifiedObject.IdType
        {
            get { return base.IdType; }
        }

        IdPair IIdentifiedObject.IdPair
        {
            get { return base.IdPair; }
        }

        private RequirementHasAnnotationsValue mHasAnnotationsValue;
        private RequirementAnnotationsValue mAnnotationsValue;
        private Listener mListener;
    }
}
