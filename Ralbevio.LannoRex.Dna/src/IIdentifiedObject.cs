/*
 * Identity contracts shared by the project model. An IIdentifiedObject is known by an id type
 * (a short code such as "REQ") and a number unique within that type; IProjectItem marks the
 * identified objects that belong to a project and can be the target of a project reference.
 * An IIdentifierProvider hands out new numbers per id type.
 */
using System;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// An object identified by an id type and an id.
	/// </summary>
	public interface IIdentifiedObject
	{
		/// <summary>
		/// Gets the id, unique among the objects of the same <see cref="IdType"/>.
		/// </summary>
		long Id { get; }

		/// <summary>
		/// Gets the id type.
		/// </summary>
		string IdType { get; }

		/// <summary>
		/// Gets the id type and id together.
		/// </summary>
		IdPair IdPair { get; }
	}

	/// <summary>
	/// An identified object that belongs to a project.
	/// </summary>
	public interface IProjectItem : IIdentifiedObject
	{
	}

	/// <summary>
	/// Issues new ids.
	/// </summary>
	public interface IIdentifierProvider
	{
		/// <summary>
		/// Returns a new id for the specified id type.
		/// </summary>
		/// <param name="idType">The id type.</param>
		/// <returns>The new id.</returns>
		long NewId(string idType);
	}
}
