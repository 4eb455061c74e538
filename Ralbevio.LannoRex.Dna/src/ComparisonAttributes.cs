/*
 * Markers on value types that describe how they are compared and saved. IncludeInComparison tags
 * a property as part of the comparison of two values and names the section of the comparison it
 * belongs to; SmartSerializable records the version number of a type's saved layout.
 */
using System;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// The sections a comparison of two items is grouped into.
	/// </summary>
	public enum Sections
	{
		/// <summary>Style formatting.</summary>
		Style = 0,
	}

	/// <summary>
	/// Marks a property that takes part in comparisons.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class IncludeInComparisonAttribute : Attribute
	{
		/// <summary>
		/// The comparison section the property belongs to.
		/// </summary>
		public Sections section;
	}

	/// <summary>
	/// Records the version of a type's saved layout.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
	public sealed class SmartSerializableAttribute : Attribute
	{
		/// <summary>
		/// Gets or sets the version number of the saved layout.
		/// </summary>
		public int VersionNumber { get; set; }
	}
}
