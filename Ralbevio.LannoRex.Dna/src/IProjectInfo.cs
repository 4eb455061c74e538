/*
 * Read-only views of categories, requirements and custom property definitions. The live project
 * items implement them, and so do the frozen copies a snapshot builds (SnapshotProjectInfo), so
 * that reports and comparisons can treat the current project and a snapshot alike.
 */
using System;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// A read-only view of a category.
	/// </summary>
	public interface ICategoryInfo : IIdentifiedObject
	{
		/// <summary>Gets the project the category belongs to.</summary>
		Project Project { get; }

		/// <summary>Gets the name of the category.</summary>
		string CategoryName { get; }

		/// <summary>Gets the depth of the category in the tree; root categories have depth 0.</summary>
		int Depth { get; }

		/// <summary>Gets the parent category, or <c>null</c> for a root category.</summary>
		ICategoryInfo ParentCategory { get; }

		/// <summary>Returns the subcategories.</summary>
		IList<ICategoryInfo> GetSubcategories();
	}

	/// <summary>
	/// A read-only view of a custom property definition.
	/// </summary>
	public interface ICustomPropertyInfo : IIdentifiedObject
	{
		/// <summary>Gets the project the definition belongs to.</summary>
		Project Project { get; }

		/// <summary>Gets the name of the property.</summary>
		string Name { get; }

		/// <summary>Gets the kind of the property.</summary>
		CustomPropertyType PropertyType { get; }

		/// <summary>Gets the type of the property's values.</summary>
		Type PropertyValueType { get; }

		/// <summary>Gets the value of a requirement that has no value of its own.</summary>
		object DefaultValue { get; }

		/// <summary>Compares two values of the property.</summary>
		int CompareValues(object value1, object value2);
	}

	/// <summary>
	/// A read-only view of a requirement.
	/// </summary>
	public interface IRequirementInfo : IIdentifiedObject
	{
		/// <summary>Gets the project the requirement belongs to.</summary>
		Project Project { get; }

		string Name { get; }
		string Description { get; }
		RequirementType RequirementType { get; }
		RequirementRank Priority { get; }
		RequirementRank Effort { get; }
		RequirementRank Risk { get; }
		double Rank { get; }
		DateTimeOffset DateCreated { get; }
		DateTimeOffset DateLastModified { get; }
		bool IsDefined { get; }
		RequirementStatus Status { get; }

		/// <summary>Gets the category of the requirement.</summary>
		ICategoryInfo Category { get; }

		/// <summary>Determines whether the requirement has its own value for the property.</summary>
		bool HasCustomProperty(ICustomPropertyInfo property);

		/// <summary>Gets the value of the property, or its default.</summary>
		object GetCustomProperty(ICustomPropertyInfo property);
	}

	/// <summary>
	/// A number property definition with optional bounds.
	/// </summary>
	/// <typeparam name="T">The number type.</typeparam>
	public interface INumberPropertyDefinition<T>
	{
		bool HasMinValue { get; }
		bool HasMaxValue { get; }
		T MinValue { get; }
		T MaxValue { get; }
	}
}
