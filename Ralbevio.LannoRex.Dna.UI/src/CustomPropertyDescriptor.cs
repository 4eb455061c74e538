/*
 * Exposes each user-defined project property to property grids as a descriptor. Reads go through
 * the requirement facade, and writes execute a set-value action through the project's action
 * controller. Names are built from the definition id, so each custom property gets a distinct
 * name. An event-args type carries a requirement and lets the receiver attach a facade for it.
 */
using System;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.UI {
    internal class CustomPropertyDescriptor : PropertyDescriptor {
        public const string NamePrefix = "_Custom";

        public static string GetPropertyName(CustomPropertyDefinition propertyDefinition) {
            // Invariant culture keeps the name independent of the user's locale; an id of 42 gives
            // "_Custom42".
            return NamePrefix + propertyDefinition.Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// No attributes are passed to the base, so the grid sees only the generated name and the
        /// definition's value type.
        /// </summary>
        public CustomPropertyDescriptor(CustomPropertyDefinition propertyDefinition) : base(GetPropertyName(propertyDefinition), null) {
            mPropertyDefinition = propertyDefinition;
        }

        private CustomPropertyDefinition mPropertyDefinition;

        public override bool CanResetValue(object component) {
            return true;
        }

        public override Type ComponentType {
            get { return typeof(GridRequirementFacade); }
        }

        public override object GetValue(object component) {
            // Any component that is not a requirement facade reads as null.
            GridRequirementFacade Self = component as GridRequirementFacade;
            if(Self != null) {
                return Self.GetCustomProperty(mPropertyDefinition);
            }
            return null;
        }

        public override bool IsReadOnly {
            get { return false; }
        }

        public override Type PropertyType {
            get { return mPropertyDefinition.PropertyValueType; }
        }

        public override void ResetValue(object component) {
            SetValue(component, mPropertyDefinition.DefaultValue);
        }

        public override void SetValue(object component, object value) {
            GridRequirementFacade Self = component as GridRequirementFacade;
            if(Self != null) {
                // Rejects null for value types and any value whose runtime type can't be assigned
                // to the definition's type; for an int property, a string "5" throws rather than
                // being converted.
                if((value == null && mPropertyDefinition.PropertyValueType.IsValueType) || ((value != null) && !mPropertyDefinition.PropertyValueType.IsAssignableFrom(value.GetType()))) {
                    throw new InvalidCastException();
                }
                // The change goes through the project's action controller rather than onto the
                // facade directly. Non-facade components are ignored without error.
                Actions.SetCustomPropertyValueAction Action = new Actions.SetCustomPropertyValueAction();
                Action.RequirementId = Self.Id;
                Action.PropertyDefinitionId = mPropertyDefinition.Id;
                Action.NewValue = value;
                ActionController.GetProjectController(Self.Project).Execute(Action);
            }
        }

        public override bool ShouldSerializeValue(object component) {
            if(component is GridRequirementFacade) {
                object Value = this.GetValue(component);
                // The value is serialized when it differs from the default: either the default is
                // null and a value is set, or the definition's comparison reports a difference.
                if((mPropertyDefinition.DefaultValue == null && Value != null) || mPropertyDefinition.CompareValues(Value, mPropertyDefinition.DefaultValue) != 0) {
                    return true;
                }
            }
            return false;
        }
    }


    internal class GridRequirementFacadeEventArgs : EventArgs {
        private Requirement mRequirement;
        private GridRequirementFacade mFacade;

        public GridRequirementFacadeEventArgs(Requirement requirement) {
            if(requirement == null) {
                throw new ArgumentNullException("requirement");
            }
            mRequirement = requirement;
        }

        public Requirement Requirement {
            get { return mRequirement; }
        }

        /// <summary>
        /// Starts null and stays settable, so a handler can supply the facade for the given
        /// requirement.
        /// </summary>
        public GridRequirementFacade Facade {
            get { return mFacade; }
            set { mFacade = value; }
        }
    }
}
