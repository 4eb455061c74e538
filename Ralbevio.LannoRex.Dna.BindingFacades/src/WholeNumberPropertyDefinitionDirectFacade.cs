/*
 * Replaces each setter of the action-based facade with a direct write. After the read-only check,
 * the value goes to SetPropertyDirect under the property's name and is not wrapped in a project
 * action. Getters still go through the base class and read the target.
 */
namespace Ralbevio.LannoRex.Dna
{
    /// <summary>
    /// Provides a direct editable interface for the DNA data model.
    /// </summary>
    /// <remarks>
    /// Everytime an action is performed on a <see cref="WholeNumberPropertyDefinitionDirectFacade"/>, it forces changes in
    /// bindings whose sources are the value that was set.
    /// <para>
    /// This is a <see cref="WholeNumberPropertyDefinitionFacade"/> whose target is a <see cref="WholeNumberPropertyDefinition"/>. 
    /// </para>
    /// </remarks>
    public sealed class WholeNumberPropertyDefinitionDirectFacade : WholeNumberPropertyDefinitionFacade
    {
        /// <summary>
        /// This facade uses the same TargetItem as the base facade, and only the write path
        /// differs.
        /// </summary>
        public WholeNumberPropertyDefinitionDirectFacade(WholeNumberPropertyDefinition target) : base(target) { }

        /// <summary>
        /// Gets whether the Facade is a direct Facade.
        /// </summary>

        public override bool IsDirectFacade => true;


        /// <summary>
        /// Gets or sets the value of the HasMinValue.
        /// </summary>

        public override bool HasMinValue
        { get { return base.HasMinValue; }
              // The string passed to SetPropertyDirect is the only thing naming which property is
              // written, so it must match the property name exactly.
              set { CheckReadOnly(); SetPropertyDirect("HasMinValue", value); }
        }

        /// <summary>
        /// Gets or sets the value of the HasMaxValue.
        /// </summary>

        public override bool HasMaxValue
        { get { return base.HasMaxValue; }
              set { CheckReadOnly(); SetPropertyDirect("HasMaxValue", value); }
        }

        /// <summary>
        /// Gets or sets the value of the MinValue.
        /// </summary>

        public override long MinValue
        { get { return base.MinValue; }
              // As in the base facade, the new limit is written on its own, and this setter does
              // not check it against MaxValue.
              set { CheckReadOnly(); SetPropertyDirect("MinValue", value); }
        }

        /// <summary>
        /// Gets or sets the value of the MaxValue.
        /// </summary>

        public override long MaxValue
        { get { return base.MaxValue; }
              set { CheckReadOnly(); SetPropertyDirect("MaxValue", value); }
        }

        /// <summary>
        /// Gets or sets the value of the Name.
        /// </summary>

        public override string Name
        { get { return base.Name; }
              // Name is written under its plain name, even though the base facade reaches it
              // through a CustomPropertyDefinition cast.
              set { CheckReadOnly(); SetPropertyDirect("Name", value); }
        }
    }

}
