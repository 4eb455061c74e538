/*
 * The specification model that document generation works from. A specification source (the live
 * project or one of its snapshots) creates an ISpecification: a named, dated list of documents,
 * one per section, each with its related requirements. IDocumentSource gives access to the stored
 * body content of a section, loading it from the project storage on demand.
 */
using System;
using System.Collections.Generic;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Something a specification can be created from.
	/// </summary>
	public interface ISpecificationSource : IIdentifiedObject
	{
		/// <summary>Gets the project.</summary>
		Project Project { get; }

		/// <summary>Creates a specification of the source's current content.</summary>
		ISpecification CreateSpecification();
	}

	/// <summary>
	/// A specification: the documents of a project or snapshot.
	/// </summary>
	public interface ISpecification
	{
		/// <summary>Gets the name of the specification.</summary>
		string Name { get; }

		/// <summary>Gets the project the specification comes from.</summary>
		Project Project { get; }

		/// <summary>Gets the documents, in document order.</summary>
		IList<ISpecificationDocument> Documents { get; }

		/// <summary>Gets a value indicating whether the specification shows the live project.</summary>
		bool IsLiveSpecification { get; }

		/// <summary>Gets the time the specification's content was created.</summary>
		DateTimeOffset CreationDate { get; }
	}

	/// <summary>
	/// A requirement as it appears in a specification.
	/// </summary>
	public interface ISpecificationRequirement : IIdentifiedObject
	{
		/// <summary>Gets the name of the requirement.</summary>
		string Name { get; }
	}

	/// <summary>
	/// The source of a document's body content.
	/// </summary>
	public interface IDocumentSource
	{
		/// <summary>Gets the id of the section the content belongs to.</summary>
		IdPair IdPair { get; }

		/// <summary>Gets the document title.</summary>
		string Title { get; }

		/// <summary>Gets a value indicating whether the content is loaded.</summary>
		bool IsContentLoaded { get; }

		/// <summary>Returns the content.</summary>
		byte[] GetContent();

		/// <summary>Loads the content from the specified storage.</summary>
		void LoadContent(ProjectStorage storage);
	}
}
