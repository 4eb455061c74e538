/*
 * Wraps another property descriptor so the property only acts on components of the wrapped
 * descriptor's component type or a derived type. Every call that takes a component checks it first
 * and forwards only when it passes. For any other object, including null, reads give null, writes
 * and resets do nothing, and the yes-or-no queries answer false. Type-level answers such as
 * IsReadOnly and PropertyType come straight from the wrapped descriptor.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// TypedOptionalPropertyDescriptor is the property descriptor that surfaces a property
	/// only for certain components.
	/// </summary>
	internal class TypedOptionalPropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// mBaseDescriptor is the property descriptor we are overriding.
		/// </summary>
		private PropertyDescriptor mBaseDescriptor;

		/// <summary>
		/// Initializes a new instance of the TypedOptionalPropertyDescriptor class. 
		/// </summary>
		/// <param name="baseDescriptor">The base description to override.</param>
		public TypedOptionalPropertyDescriptor(PropertyDescriptor baseDescriptor)
			: base(baseDescriptor)
		{
			// The base constructor takes the name and attributes from the wrapped descriptor; this
			// field keeps the descriptor for forwarding every call.
			mBaseDescriptor = baseDescriptor;
		}

		/// <summary>
		/// checkComponent determines if a component is in the valid set of components of our specified type.
		/// </summary>
		/// <param name="component">The component to test.</param>
		/// <returns>True if component is valid.</returns>
		private bool checkComponent(object component)
		{
			// IsAssignableFrom accepts the exact type and its subclasses. A descriptor declared on
			// a base class therefore serves derived components, while an unrelated object fails.
			if (component != null && ComponentType.IsAssignableFrom(component.GetType()))
				return true;
			return false;
		}

		/// <summary>
		/// CanResetValue determines if this specific component can reset the value.
		/// </summary>
		/// <param name="component">The component to reset the value on.</param>
		/// <returns>True if component is valid.</returns>
		public override bool CanResetValue(object component)
		{
			// Short-circuits, so the wrapped descriptor is never asked about a component of the
			// wrong type.
			return checkComponent(component) && mBaseDescriptor.CanResetValue(component);
		}

		/// <summary>
		/// ComponentType determines the type of component this PropertyDescriptor becomes part of.
		/// </summary>
		public override Type ComponentType
		{
			get
			{
				return mBaseDescriptor.ComponentType;
			}
		}

		/// <summary>
		/// Gets the value on a component.
		/// </summary>
		/// <param name="component">The component to get the value from.</param>
		/// <returns>The value on the component, and null if this isn't valid for said component.</returns>
		public override object GetValue(object component)
		{
			if (checkComponent(component))
				return mBaseDescriptor.GetValue(component);
			// This null cannot be told apart from a real null value on a valid component.
			return null;
		}

		/// <summary>
		/// Gets if this value is read-only. Note that this is handled as a type-based thing,
		/// so we return the baseDescriptor's value.
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				return mBaseDescriptor.IsReadOnly;
			}
		}

		/// <summary>
		/// Gets the type of property. We return the base descriptor.
		/// </summary>
		public override Type PropertyType
		{
			get
			{
				return mBaseDescriptor.PropertyType;
			}
		}

		/// <summary>
		/// Resets the value on the component.
		/// </summary>
		/// <param name="component">The component to reset the value on.</param>
		public override void ResetValue(object component)
		{
			if (checkComponent(component))
				mBaseDescriptor.ResetValue(component);
		}

		/// <summary>
		/// Sets the value on a component.
		/// </summary>
		/// <param name="component">The component to change the value on.</param>
		/// <param name="value">The value to set on the component</param>
		public override void SetValue(object component, object value)
		{
			// A component of another type is silently ignored, and no exception reports the
			// skipped write.
			if (checkComponent(component))
				mBaseDescriptor.SetValue(component, value);
		}

		/// <summary>
		/// Determines if the specified component should serialize its value, or if
		/// it uses the default value.
		/// </summary>
		/// <param name="component">The component to serialize.</param>
		/// <returns>True if this component should have a serialized value.</returns>
		public override bool ShouldSerializeValue(object component)
		{
			return checkComponent(component) && mBaseDescriptor.ShouldSerializeValue(component);
		}
	}
}
