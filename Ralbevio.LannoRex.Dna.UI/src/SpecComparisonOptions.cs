/*
 * Holds three flags for a specification comparison; the parameterless constructor leaves all of
 * them false, while the other copies the current values from SpecOptions.
 */
using Microsoft.Win32;

namespace Ralbevio.LannoRex.Dna.UI
{
	class SpecComparisonOptions
	{
		bool mShowDifferencesOnly;
		bool mIncludeDeletedText;
		bool mIncludeChangedRequirements;

		public SpecComparisonOptions()
		{
		}

		/// <summary>
		/// The values are copied once, so later changes to options do not reach this instance. A
		/// null options throws NullReferenceException on the first read.
		/// </summary>
		public SpecComparisonOptions(SpecOptions options)
		{
			mShowDifferencesOnly = options.IncludeOnlyChangesInComparison;
			mIncludeDeletedText = options.IncludeDeletedTextInComparison;
			mIncludeChangedRequirements = options.IncludeChangedRequirementsInComparison;
		}

		public bool ShowDifferencesOnly
		{
			get { return mShowDifferencesOnly; }
			set { mShowDifferencesOnly = value; }
		}

		public bool IncludeDeletedText
		{
			get { return mIncludeDeletedText; }
			set { mIncludeDeletedText = value; }
		}

		public bool IncludeChangedRequirements
		{
			get { return mIncludeChangedRequirements; }
			set { mIncludeChangedRequirements = value; }
		}
	}
}
