/*
 * Holds two flags for requirement comparison: whether deleted text is included and whether deleted
 * requirements appear in the report. The flags can be set directly or copied once from a
 * SpecOptions.
 */
using System.Linq;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Holds the options used when comparing requirements.
	/// </summary>
	class RequirementComparisonOptions
	{
		private bool mIncludeDeletedText;
		private bool mIncludeDeletedRequirements;

		/// <summary>
		/// Instantiates a new instance.
		/// </summary>
		public RequirementComparisonOptions()
		{
		}

		/// <summary>
		/// Initializes all properties from a SpecOptions object.
		/// </summary>
		/// <param name="options">
		/// Copies the properties from this object's respective properties.
		/// </param>
		public RequirementComparisonOptions(SpecOptions options)
		{
			// The values are copied by value at construction, so later changes to the SpecOptions
			// do not show up here. The options argument must not be null.
			mIncludeDeletedText = options.IncludeDeletedTextInComparison;
			mIncludeDeletedRequirements = options.IncludeDeletedRequirementsInReport;
		}

		/// <summary>
		/// Returns or sets the value controlling the inclusion of deleted text.
		/// </summary>
		public bool IncludeDeletedText
		{
			get { return mIncludeDeletedText; }
			set { mIncludeDeletedText = value; }
		}

		/// <summary>
		/// Returns or sets the value controlling the inclusion of deleted requirements.
		/// </summary>
		public bool IncludeDeletedRequirements
		{
			get { return mIncludeDeletedRequirements; }
			set { mIncludeDeletedRequirements = value; }
		}
	}
}
