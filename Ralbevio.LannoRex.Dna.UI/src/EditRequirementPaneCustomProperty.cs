/*
 * Connects one custom property definition and one requirement facade to WPF bindings through
 * dependency properties. refreshValue copies the facade's value into the typed property that
 * matches the definition's type, with mSuspendUpdates set. When a binding changes that typed
 * property, its callback runs a SetCustomPropertyValueAction through the project's action
 * controller. Weak event listeners refresh the value when the facade raises a custom property
 * change and refresh Name when the definition changes. Callers construct the object with a
 * definition, then call SetFacade, and call RemoveCustomPropertyDefinitionListener when they are
 * done with it.
 */
using System;
using System.Windows;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// This class is a shim on top of the ObjectModel for a custom property value. It serves two purposes:
	/// 1) It is more convenient to bind to this object ; it exposes the custom property using a dependency properties
	///     and doesn't require any nuance of ObjectModel or XPF experience to properly implement bindings using dependency
	///     properties
	/// 2) This object provides a convenient way to implement a two-way binding: changes to the value properties are
	///     fed back to the model by executing an action.
	/// NOTE: Only primitive custom properties are supported (string, whole number, number and boolean).
	/// </summary>
	internal class EditRequirementPaneCustomProperty : DependencyObject, IWeakEventListener
	{
		private CustomPropertyDefinition mDefinition;
		private RequirementFacade mFacade;
		/// <summary>
		/// Set while refreshValue writes model values into the dependency properties, so the change
		/// callbacks do not send those writes back to the model as new actions.
		/// </summary>
		private bool mSuspendUpdates;

		public EditRequirementPaneCustomProperty(CustomPropertyDefinition definition)
		{
			// With a null definition, Name and PropertyType keep their defaults, no listener is
			// added, and SetFacade later does nothing.
			if(definition != null)
			{
				this.Name = definition.Name;
                this.PropertyType = definition.PropertyType;

				mDefinition = definition;
				CustomPropertyDefinitionChangedEventManager.AddListener(mDefinition, this);
			}
		}

		/// <summary>
		/// Detaches only the definition listener; the facade listener is swapped or removed by
		/// SetFacade.
		/// </summary>
		internal void RemoveCustomPropertyDefinitionListener()
		{
			if(mDefinition != null)
			{
				CustomPropertyDefinitionChangedEventManager.RemoveListener(mDefinition, this);
			}
		}

		public void SetFacade(RequirementFacade facade)
		{
			if(mDefinition == null)
			{
				return;
			}

			// The old facade is detached first, so changes on a previously shown requirement no
			// longer refresh this object.
			if(mFacade != null)
			{
				CustomPropertyChangedEventManager.RemoveListener(mFacade, this);
			}

			mFacade = facade;
			if(mFacade != null)
			{
				// The current value is loaded before subscribing; facade changes after that point
				// arrive through ReceiveWeakEvent.
				refreshValue();
				CustomPropertyChangedEventManager.AddListener(mFacade, this);
			}
		}

		private void refreshValue()
		{
			mSuspendUpdates = true;
			try
			{
				// Number, WholeNumber and Boolean values are unboxed, so the facade must return
				// exactly a double, long or bool; anything else throws. String uses "as", so a
				// non-string value becomes null. Any other property type sets nothing.
				switch (mDefinition.PropertyType)
				{
					case CustomPropertyType.Text:
						this.StringValue = mFacade.GetCustomProperty(mDefinition) as string;
						break;
					case CustomPropertyType.Number:
						this.NumberValue = (double) mFacade.GetCustomProperty(mDefinition);
						break;
					case CustomPropertyType.WholeNumber:
						this.WholeNumberValue = (long) mFacade.GetCustomProperty(mDefinition);
						break;
					case CustomPropertyType.Boolean:
						this.BooleanValue = (bool) mFacade.GetCustomProperty(mDefinition);
						break;
				}
			}
			finally
			{
				// The flag is cleared in finally, so a failed cast does not leave the change
				// callbacks permanently suppressed.
				mSuspendUpdates = false;
			}
		}

		/// <summary>
		/// Identifies the <see cref="PropertyType"/> dependency property
		/// </summary>
		public static readonly DependencyProperty PropertyTypeProperty =
			DependencyProperty.Register("PropertyType", typeof(CustomPropertyType), typeof(EditRequirementPaneCustomProperty));

		/// <summary>
		/// Identifies the <see cref="Name"/> dependency property
		/// </summary>
		public static readonly DependencyProperty NameProperty =
			DependencyProperty.Register("Name", typeof(string), typeof(EditRequirementPaneCustomProperty));

		/// <summary>
		/// Identifies the <see cref="StringValue"/> dependency property
		/// </summary>
		public static readonly DependencyProperty StringValueProperty =
			DependencyProperty.Register("StringValue", typeof (object), typeof (EditRequirementPaneCustomProperty),
				new UIPropertyMetadata(string.Empty, StringValueChangedCallback));

		/// <summary>
		/// Identifies the <see cref="WholeNumberValue"/> dependency property
		/// </summary>
		public static readonly DependencyProperty WholeNumberValueProperty =
			DependencyProperty.Register("WholeNumberValue", typeof (long), typeof (EditRequirementPaneCustomProperty),
				new UIPropertyMetadata(0L, WholeNumberValueChangedCallback));

		/// <summary>
		/// Identifies the <see cref="NumberValue"/> dependency property
		/// </summary>
		public static readonly DependencyProperty NumberValueProperty =
			DependencyProperty.Register("NumberValue", typeof (double), typeof (EditRequirementPaneCustomProperty),
				new UIPropertyMetadata(0.0, NumberValueChangedCallback));

		/// <summary>
		/// Identifies the <see cref="BooleanValue"/> dependency property
		/// </summary>
		public static readonly DependencyProperty BooleanValueProperty =
			DependencyProperty.Register("BooleanValue", typeof (bool), typeof (EditRequirementPaneCustomProperty),
                new UIPropertyMetadata(false, BooleanValueChangedCallback));

        public CustomPropertyType PropertyType
        {
            get { return (CustomPropertyType) GetValue(PropertyTypeProperty); }
            set { SetValue(PropertyTypeProperty, value); }
        }

        public string Name
        {
	        get { return (string) GetValue(NameProperty); }
	        set { SetValue(NameProperty, value); }
        }

		public string StringValue
		{
			get { return (string) GetValue(StringValueProperty); }
			set { SetValue(StringValueProperty, value); }
		}

		public long WholeNumberValue
		{
			get { return (long) GetValue(WholeNumberValueProperty); }
			set { SetValue(WholeNumberValueProperty, value); }
		}

		public double NumberValue
		{
			get { return (double) GetValue(NumberValueProperty); }
			set { SetValue(NumberValueProperty, value); }
		}

		public bool BooleanValue
		{
			get { return (bool) GetValue(BooleanValueProperty); }
			set { SetValue(BooleanValueProperty, value); }
		}

		private static void StringValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EditRequirementPaneCustomProperty prop = d as EditRequirementPaneCustomProperty;
			// Only the typed property that matches the definition's type produces an action; for
			// example, setting BooleanValue on a String property changes nothing in the model.
			if(prop != null
				&& prop.PropertyType == CustomPropertyType.Text
				&& !prop.mSuspendUpdates)
			{
                executeSetCustomPropertyValueAction(e, prop);
			}
		}

        private static void WholeNumberValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EditRequirementPaneCustomProperty prop = d as EditRequirementPaneCustomProperty;
			if(prop != null
				&& prop.PropertyType == CustomPropertyType.WholeNumber
				&& !prop.mSuspendUpdates)
			{
				executeSetCustomPropertyValueAction(e, prop);
			}
		}

        private static void NumberValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EditRequirementPaneCustomProperty prop = d as EditRequirementPaneCustomProperty;
			if(prop != null
				&& prop.PropertyType == CustomPropertyType.Number
				&& !prop.mSuspendUpdates)
			{
				executeSetCustomPropertyValueAction(e, prop);
			}
		}

        private static void BooleanValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EditRequirementPaneCustomProperty prop = d as EditRequirementPaneCustomProperty;
			if(prop != null
				&& prop.PropertyType == CustomPropertyType.Boolean
				&& !prop.mSuspendUpdates)
			{
				executeSetCustomPropertyValueAction(e, prop);
			}
		}

		/// <summary>
		/// Requires a facade to be set. The action carries the requirement id, the definition id
		/// and the new value from the event args, and it runs on the controller for the facade's
		/// project.
		/// </summary>
		private static void executeSetCustomPropertyValueAction(DependencyPropertyChangedEventArgs e, EditRequirementPaneCustomProperty prop)
		{
			SetCustomPropertyValueAction action = new SetCustomPropertyValueAction();
			action.RequirementId = prop.mFacade.Id;
			action.PropertyDefinitionId = prop.mDefinition.Id;
			action.NewValue = e.NewValue;

            ActionController.GetProjectController(prop.mFacade.Project).Execute(action);
		}

        /// <summary>
        /// Returning false tells the WPF weak event system that this listener did not handle the
        /// event.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CustomPropertyChangedEventManager))
            {
                // Any custom property change on the facade causes a full refresh; the sender and
                // args are not checked against this definition.
                refreshValue();
                return true;
            }
		else if (managerType == typeof(CustomPropertyDefinitionChangedEventManager))
		{
			// Only Name is refreshed; PropertyType keeps the value copied in the constructor.
			this.Name = mDefinition.Name;
                return true;
            }
            return false;
        }
    }
}
