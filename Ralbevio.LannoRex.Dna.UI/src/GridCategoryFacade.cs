/*
 * Gives category rows in a property grid the requirement columns as well as their own.
 * GetProperties merges three sources: the category facade's own type properties, requirement
 * default properties missing from them as placeholders that read null and ignore writes, and one
 * descriptor per project custom property. The remaining type-descriptor members delegate to one
 * shared descriptor of the CategoryFacade type.
 */
using System;
using Ralbevio.LannoRex.Dna.Actions;
using System.ComponentModel;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Dna.UI {
    internal class GridCategoryFacade : CategoryFacade, ICustomTypeDescriptor {
        public GridCategoryFacade(Category target) : base(target) {
        }

        #region ICustomTypeDescriptor Members

        public PropertyDescriptorCollection GetProperties() {
            return this.GetProperties(null);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes) {
            // The name set lets a property that exists in both sources keep the category's real
            // descriptor rather than a placeholder.
            List<PropertyDescriptor> Properties = new List<PropertyDescriptor>();
            HashSet<string> Names = new HashSet<string>();
            foreach(PropertyDescriptor Prop in mTypeDescriptor.GetProperties(attributes)) {
                Properties.Add(Prop);
                Names.Add(Prop.Name);
            }
            foreach(PropertyDescriptor Prop in GridRequirementFacade.GetDefaultProperties(attributes)) {
                if(!Names.Contains(Prop.Name)) {
                    Names.Add(Prop.Name);
                    Properties.Add(new DummyPropertyDescriptor(Prop));
                }
            }
            // Each definition in the project adds one descriptor, named from its id.
            foreach(CustomPropertyDefinition Definition in this.Project.CustomPropertyDefinitions) {
                Properties.Add(new CustomPropertyDescriptor(Definition));
            }
            // The collection is created read-only, so callers can't add or remove entries.
            return new PropertyDescriptorCollection(Properties.ToArray(), true);
        }

        public AttributeCollection GetAttributes() {
            return mTypeDescriptor.GetAttributes();
        }

        public string GetClassName() {
            return mTypeDescriptor.GetClassName();
        }

        public string GetComponentName() {
            return mTypeDescriptor.GetComponentName();
        }

        public TypeConverter GetConverter() {
            return mTypeDescriptor.GetConverter();
        }

        public EventDescriptor GetDefaultEvent() {
            return mTypeDescriptor.GetDefaultEvent();
        }

        public PropertyDescriptor GetDefaultProperty() {
            return mTypeDescriptor.GetDefaultProperty();
        }

        public object GetEditor(Type editorBaseType) {
            return mTypeDescriptor.GetEditor(editorBaseType);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes) {
            return mTypeDescriptor.GetEvents(attributes);
        }

        public EventDescriptorCollection GetEvents() {
            return mTypeDescriptor.GetEvents();
        }

        /// <summary>
        /// Descriptors receive this facade itself as their component.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd) {
            return this;
        }

        #endregion

        /// <summary>
        /// Describes the CategoryFacade type rather than this instance, so its lookups don't route
        /// back into these ICustomTypeDescriptor members. It is created once and shared by all
        /// instances.
        /// </summary>
        private static ICustomTypeDescriptor mTypeDescriptor = TypeDescriptor.GetProvider(typeof(CategoryFacade)).GetTypeDescriptor(typeof(CategoryFacade));

        private class DummyPropertyDescriptor : PropertyDescriptor {
            private PropertyDescriptor mRealProperty;
            /// <summary>
            /// Copies the requirement property's name and attributes, so the placeholder is
            /// presented like the real property.
            /// </summary>
            public DummyPropertyDescriptor(PropertyDescriptor realProperty) : base(realProperty.Name, getAttributeArray(realProperty.Attributes)) {
                mRealProperty = realProperty;
            }

            /// <summary>
            /// Copies the collection into an array because the base constructor takes Attribute[];
            /// an empty collection gives an empty array.
            /// </summary>
            private static Attribute[] getAttributeArray(AttributeCollection attributeCollection) {
                Attribute[] value = new Attribute[attributeCollection.Count];
                for(int i = 0; i < value.Length; i++) {
                    value[i] = attributeCollection[i];
                }
                return value;
            }

            /// <summary>
            /// Reporting false keeps callers that check first from reaching ResetValue, which
            /// throws.
            /// </summary>
            public override bool CanResetValue(object component) {
                return false;
            }

            public override Type ComponentType {
                get { return typeof(CategoryFacade); }
            }

            public override object GetValue(object component) {
                return null;
            }

            public override bool IsReadOnly {
                get { return false; }
            }

            public override Type PropertyType {
                get { return mRealProperty.PropertyType; }
            }

            public override void ResetValue(object component) {
                throw new NotSupportedException();
            }

            public override void SetValue(object component, object value) {
                // No-op
            }

            public override bool ShouldSerializeValue(object component) {
                return false;
            }
        }
    }
}
