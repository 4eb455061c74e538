/*
 * Enumerations describing a requirement: its rank for priority, effort and risk, its type and
 * its status. Ranks and types are saved by name, so the member names are part of the file format.
 * A rank counts 3 (High), 2 (Medium) or 1 (anything else) when a requirement's score is computed.
 */
namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// The rank of a requirement's priority, effort or risk.
	/// </summary>
	public enum RequirementRank
	{
		/// <summary>No rank was given.</summary>
		Undefined = 0,

		/// <summary>Low.</summary>
		Low = 1,

		/// <summary>Medium.</summary>
		Medium = 2,

		/// <summary>High.</summary>
		High = 3,
	}

	/// <summary>
	/// The kind of a requirement.
	/// </summary>
	public enum RequirementType
	{
		/// <summary>A capability the product must have.</summary>
		Capability = 0,
	}

	/// <summary>
	/// How far a requirement has been worked out.
	/// </summary>
	public enum RequirementStatus
	{
		/// <summary>Neither defined nor listed in a section.</summary>
		Backlog = 0,

		/// <summary>Listed in at least one section.</summary>
		Defined = 1,

		/// <summary>Marked as defined.</summary>
		Completed = 2,
	}

	/// <summary>
	/// The value type of a custom property definition. The names are saved (with a "Property"
	/// suffix) as the item names of the definitions.
	/// </summary>
	public enum CustomPropertyType
	{
		/// <summary>Free text.</summary>
		Text = 0,

		/// <summary>A decimal number.</summary>
		Number = 1,

		/// <summary>A whole number.</summary>
		WholeNumber = 2,

		/// <summary>Yes or no.</summary>
		Boolean = 3,
	}
}
