/*
 * Wraps a whole-number custom property definition so bindings can read its type, default, range
 * flags, limits and name straight from the target. Every setter follows the same steps: a
 * read-only check, building a property action for the target, checking that action, then executing
 * it through the action controller of the project that owns the target. Comparison, serialization
 * and deserialization are passed to the definition unchanged. All setters are virtual, so a
 * derived facade can replace the action path with another way of writing.
 */
using System;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna
{

    /// <summary>
    /// Provides a restricted editable interface for the DNA data model.
    /// </summary>
    /// <remarks>
    /// This is a <see cref="BindingFacade{TItem}"/> whose target is a <see cref="WholeNumberPropertyDefinition"/>. 
    /// </remarks>
    public class WholeNumberPropertyDefinitionFacade : BindingFacade<WholeNumberPropertyDefinition>
    {
        /// <summary>
        /// The target is handed to the base facade, which exposes it as TargetItem to every getter
        /// and setter below.
        /// </summary>
        public WholeNumberPropertyDefinitionFacade(WholeNumberPropertyDefinition target) : base(target) { }


        /// <summary>
        /// Gets whether the Facade is a direct Facade.
        /// </summary>

        public override bool IsDirectFacade => false;

        /// <summary>
        /// Gets the value of the PropertyType.
        /// </summary>

        public virtual CustomPropertyType PropertyType => TargetItem.PropertyType;
        /// <summary>
        /// Gets the value of the PropertyValueType.
        /// </summary>

        public virtual Type PropertyValueType => TargetItem.PropertyValueType;
        /// <summary>
        /// Gets the value of the DefaultValue.
        /// </summary>

        public virtual object DefaultValue => TargetItem.DefaultValue;

        /// <summary>
        /// Gets or sets the value of the HasMinValue.
        /// </summary>

        public virtual bool HasMinValue
        { get { return TargetItem.HasMinValue; }
              set
              {
                    // The read-only check runs first, before any action is built or executed for
                    // the new flag.
                    CheckReadOnly();
                    ISystemAction action = CustomPropertyDefinitionPropertyActions.WholeNumberHasMinValue(TargetItem, value);
                    // The created action is checked before it is executed, and every setter in
                    // this class repeats this check-then-execute order.
                    CheckCreatedAction(action);
                    // The target is cast to ProjectItem to find its project, so a target that is
                    // not a ProjectItem fails here with an InvalidCastException, after the action
                    // has already been built.
                    ActionController.GetProjectController(((ProjectItem)TargetItem).Project).Execute(action);
              }
        }

        /// <summary>
        /// Gets or sets the value of the HasMaxValue.
        /// </summary>

        public virtual bool HasMaxValue
        { get { return TargetItem.HasMaxValue; }
              set
              {
                    CheckReadOnly();
                    // The flag and MaxValue are set through separate actions, so changing both
                    // takes two executions.
                    ISystemAction action = CustomPropertyDefinitionPropertyActions.WholeNumberHasMaxValue(TargetItem, value);
                    CheckCreatedAction(action);
                    ActionController.GetProjectController(((ProjectItem)TargetItem).Project).Execute(action);
              }
        }

        /// <summary>
        /// Gets or sets the value of the MinValue.
        /// </summary>

        public virtual long MinValue
        { get { return TargetItem.MinValue; }
              set
              {
                    CheckReadOnly();
                    // Only the new lower limit is passed to the action, and this setter does not
                    // compare it with MaxValue or HasMinValue.
                    ISystemAction action = CustomPropertyDefinitionPropertyActions.WholeNumberMinValue(TargetItem, value);
                    CheckCreatedAction(action);
                    ActionController.GetProjectController(((ProjectItem)TargetItem).Project).Execute(action);
              }
        }

        /// <summary>
        /// Gets or sets the value of the MaxValue.
        /// </summary>

        public virtual long MaxValue
        { get { return TargetItem.MaxValue; }
              set
              {
                    CheckReadOnly();
                    // The upper limit is passed as a long, so any value in the full 64-bit range
                    // can be requested.
                    ISystemAction action = CustomPropertyDefinitionPropertyActions.WholeNumberMaxValue(TargetItem, value);
                    CheckCreatedAction(action);
                    ActionController.GetProjectController(((ProjectItem)TargetItem).Project).Execute(action);
              }
        }

        /// <summary>
        /// Gets or sets the value of the Name.
        /// </summary>

        public virtual string Name
        { get { return ((CustomPropertyDefinition)TargetItem).Name; }
              set
              {
                    CheckReadOnly();
                    // Name is defined on CustomPropertyDefinition, so both the getter and the
                    // action use the target cast to that base type.
                    ISystemAction action = CustomPropertyDefinitionPropertyActions.Name((CustomPropertyDefinition)TargetItem, value);
                    CheckCreatedAction(action);
                    ActionController.GetProjectController(((ProjectItem)TargetItem).Project).Execute(action);
              }
        }



        /// <summary>
        /// Returns the target's own text, so the facade displays the same text as the definition it
        /// wraps.
        /// </summary>
        public override string ToString()
        { return TargetItem.ToString(); }

        /// <summary>
        /// Compares the two values using the target definition.
        /// </summary>
        /// <param name="value2">The first value to compare.</param>
        /// <param name="a">The second value to compare.</param>

    public int CompareValues(object value2, object a) => TargetItem.CompareValues(value2, a);

        /// <summary>
        /// Serializes the given value to an invariant culture string.
        /// </summary>
        /// <param name="a">The value to serialize.</param>

    public string SerializeValue(object a) => TargetItem.SerializeValue(a);

        /// <summary>
        /// Deserializes the given invariant culture string value to the correct type.
        /// </summary>
        /// <param name="a">The value to deserialzie.</param>

        public object DeserializeValue(string a) => TargetItem.DeserializeValue(a);

    }

}
