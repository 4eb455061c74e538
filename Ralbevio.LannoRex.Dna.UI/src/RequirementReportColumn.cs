/*
 * Describes one report column taken either from a column prototype or from a custom property. Each
 * constructor stores only its own argument, so the other property stays null.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
    class RequirementReportColumn
    {
        public RequirementReportColumn(ColumnPrototype prototype)
        {
            this.mPrototype = prototype;
        }

        public RequirementReportColumn(ICustomPropertyInfo customProperty)
        {
            this.mCustomProperty = customProperty;
        }

        public ColumnPrototype Prototype
        {
            get
            {
                return this.mPrototype;
            }
        }

        public ICustomPropertyInfo CustomProperty
        {
            get
            {
                return this.mCustomProperty;
            }
        }

        /// <summary>
        /// Assigned only in the constructors.
        /// </summary>
        private ColumnPrototype mPrototype;
        private ICustomPropertyInfo mCustomProperty;
    }


}
