/*
 * Extends the requirement add step by applying queued custom property values to the new
 * requirement once it has been added and categorized. Setters are queued with
 * AddCustomPropertySetter before the first Execute. Each Execute, including redos, applies the
 * whole queue in the order it was built. Undo is inherited and only removes the requirement.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Represents an action that inserts a new requirement into a
    /// project and sets one or more custom properties on the new
    /// requirement.
    /// </summary>
    public class AddRequirementWithCustomPropertiesAction : AddRequirementAction
    {
        /// <summary>
        /// Parallel arrays in which the ID at position n pairs with the value at position n. Both
        /// stay null until the first setter is queued.
        /// </summary>
        private long[] mCustomPropertyIds;
        private object[] mCustomPropertyValues;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="project">The project that will be changed by this action.</param>
        public AddRequirementWithCustomPropertiesAction(Project project)
            : base(project)
        {
        }

        /// <summary>
        /// Adds a custom property to be set on the requirement when
        /// the action is executed.
        /// </summary>
        /// <param name="customPropertyId">The ID of the custom property to set.</param>
        /// <param name="value">The value to set.</param>
        public void AddCustomPropertySetter(long customPropertyId, object value)
        {
            // Queuing after execution is refused, since a redo would otherwise apply values the
            // first run never set.
            if (this.HasExecuted)
                throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);

            if (this.mCustomPropertyIds == null)
            {
                this.mCustomPropertyIds = new long[1];
                this.mCustomPropertyValues = new object[1];
            }
            else
            {
                // Each queued setter grows both arrays by one and copies the existing entries. For
                // example, a third call resizes both arrays from length 2 to 3 and writes index 2.
                Array.Resize(ref mCustomPropertyIds, mCustomPropertyIds.Length+1);
                Array.Resize(ref mCustomPropertyValues, mCustomPropertyValues.Length+1);
            }

            mCustomPropertyIds[mCustomPropertyIds.Length-1] = customPropertyId;
            mCustomPropertyValues[mCustomPropertyValues.Length-1] = value;

        }

        /// <summary>
        /// Adds the requirement to the project.
        /// </summary>
        /// <param name="context">The action context.</param>
        /// <param name="item">The requirement.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        protected override void AddItemToProject(ActionContext context, Requirement item)
        {
            // The base step runs first, so the requirement is already in the project and in its
            // category when the values are set.
            base.AddItemToProject(context, item);

            // With no setters queued, only the base add is performed.
            if (this.mCustomPropertyIds != null)
            {
                for (int n = 0; n < this.mCustomPropertyIds.Length; ++n)
                {
                    // Entries are applied in queue order, so if the same ID is queued twice, the
                    // later value is the one set last.
                    CustomPropertyDefinition definition = context.Project.CustomPropertyDefinitions.GetById(this.mCustomPropertyIds[n]);
                    item.SetCustomProperty(definition, this.mCustomPropertyValues[n]);
                }
            }
        }

    }
}
