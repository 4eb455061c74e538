/*
 * Provides base types for identified model objects. IdentifiedObject stores a 64-bit id that a
 * derived class assigns through an identifier provider or sets directly, and combines it with the
 * IdType each subclass supplies into an IdPair. ProjectItem adds a fixed owning project and a
 * PropertyChanged event that subclasses raise through OnPropertyChanged.
 */
namespace Ralbevio.LannoRex.Dna
{
	#region Using Directives

	using System;
	using System.ComponentModel;
	using System.Diagnostics;

	#endregion // Using Directives


	/// <summary>
	/// Implements an IIdentifiedObject. One of the base classes for Dna's model,
	/// this provides an implementation of the IIdentifiedObject interface without
	/// introducing a notion of a project.
	/// </summary>
	[DebuggerDisplay( "{IdPair}" )]
	public abstract class IdentifiedObject : IIdentifiedObject
	{
		#region Construction and Destruction

		/// <summary>
		/// Protected constructor for an IdentifiedObject
		/// </summary>
		protected IdentifiedObject()
		{
		}

		#endregion // Construction and Destruction


		#region Public Properties

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public Int64 Id
		{
			get
			{
				// The id stays 0 until a derived class calls SetNewId or SetSpecificId.
				return mId;
			}
		}

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public abstract String IdType
		{
			get;
		}

		/// <summary>
		/// Returns an IdPair based on IdType and Id
		/// </summary>
		public IdPair IdPair
		{
			get
			{
				// A new IdPair is built on each read, so it reflects the current IdType and Id;
				// the debugger display uses it too.
				return new IdPair( IdType, Id );
			}
		}

		#endregion // Public Properties


		#region Private and Protected Properties

		/// <summary>
		/// Sets a new (not opened yet) id for this object.
		/// </summary>
		/// <param name="idProvider">Id provider to use</param>
		protected void SetNewId( IIdentifierProvider idProvider )
		{
			if ( idProvider == null )
			{
				throw new ArgumentNullException( "idProvider" );
			}

			// The provider is asked for an id for this object's IdType, so IdType must already
			// return its value when this runs; any earlier id is overwritten.
			mId = idProvider.NewId( IdType );
		}

		/// <summary>
		/// Reserves a specific id for this object.
		/// </summary>
		/// <param name="id">Id to use</param>
		protected void SetSpecificId( Int64 id )
		{
			// No provider is involved; the given value is stored as it is, replacing any earlier
			// id.
			mId = id;
		}

		#region Private state variables

		private Int64 mId;

		#endregion // Private Properties

		#endregion // Private and Protected Properties
	}

	/// <summary>
	/// A ProjectItem is an IdentifiedObject that is created inside a project and
	/// belongs to it. It also has an implementation of the INotifyPropertyChanged
	/// interface that enables data binding.
	/// </summary>
	public abstract class ProjectItem : IdentifiedObject, IProjectItem, INotifyPropertyChanged
	{
		#region Construction and Destruction

		/// <summary>
		/// Construct item
		/// </summary>
		/// <param name="project">Project in which to create the project item</param>
		protected ProjectItem( Project project )
		{
			// The project is set only here, and Project has no setter, so an item stays with the
			// project it was created in.
			mProject = project;
		}

		#endregion // Construction and Destruction


		#region Public Properties

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public Project Project
		{
			get
			{
				return mProject;
			}
		}

		#endregion // Public Properties


		#region Implementation details

		private Project mProject;

		#endregion // Implementation details


		#region INotifyPropertyChanged interface

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Fire property changed
		/// </summary>
		/// <param name="propertyName">Name of property</param>
		protected void OnPropertyChanged( String propertyName )
		{
			OnPropertyChanged( new PropertyChangedEventArgs( propertyName ) );
		}

		/// <summary>
		/// Fire property changed
		/// </summary>
		/// <param name="e">Property change event args</param>
		protected virtual void OnPropertyChanged( PropertyChangedEventArgs e ) 
		{
			// Every notification passes through this virtual overload, so a subclass can override
			// it to react to its own changes; nothing is raised while no handler is attached.
			if ( PropertyChanged != null )
			{
				PropertyChanged( this, e );
			}
		}

		#endregion // INotifyPropertyChanged interface
	}
}
