/*
 * Supplies the requirements of a project whose visible column text or custom-property text matches
 * a search term, as an observable list for the grid. CreateListCore scans every requirement once
 * with isMatch and keeps the matches in mList. When a source collection change arrives through
 * ReceiveWeakEvent, handleCollectionChanged updates that list item by item instead of rescanning.
 * isMatch gets each requirement's GridRequirementFacade from the provider and tests its display
 * texts with a TextSearcher built from the search term.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// A <see cref="RequirementProvider"/> that returns all <see cref="Requirement"/>s that
	/// match a text search against the column values of each <see cref="Requirement"/>.
	/// </summary>
	internal class GlobalSearchRequirementProvider : RequirementProvider, IWeakEventListener
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GlobalSearchRequirementProvider"/> class.
		/// </summary>
		/// <param name="project">The containing <see cref="Project"/>.</param>
		/// <param name="searchText">The text to search for in each <see cref="Requirement"/>.</param>
		public GlobalSearchRequirementProvider( Project project, string searchText ) 
			: base( project )
		{
			// The searcher keeps the term, and Title and Description read it back from here.
			mSearcher = new TextSearcher( searchText, false );
		}

		/// <summary>
		/// Gets a value indicating whether the provider needs to use folders to remove results from the grid.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the provider needs folders to remove results from the grid;
		/// <see langword="false"/> if the provider can remove results from the grid without
		/// relying on a folder structure.
		/// </value>
		public override bool UseAlternateAddAndRemove
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the provider supports the display of results in a grid.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the provider can supply results for display in a grid;
		/// <see langword="false"/> if the provider can only supply results for the tree view.
		/// </value>
		public override bool SupportsGridViews
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets the title text to display for the provider in the folder tree.
		/// </summary>
		/// <value>The title text to display for the provider in the folder tree.</value>
		public override string Title
		{
			get
			{
                // A null or empty term shows the no-search-term message; otherwise the term is
                // formatted into the title using the current culture.
                if ( String.IsNullOrEmpty( mSearcher.SearchText ) == false )
                    return String.Format( CultureInfo.CurrentCulture, Properties.Resources.GlobalSearchRequirementProvider_TitleFormat, mSearcher.SearchText );
                return Properties.Resources.GlobalSearchRequirementProvider_NoSearchTerm;
			}
		}

		/// <summary>
		/// Gets the text that describes the provider in-depth.
		/// </summary>
		/// <value>Extra text describing the <see cref="RequirementProvider"/> in-depth.</value>
		public override string Description
		{
			get
			{
                if ( String.IsNullOrEmpty( mSearcher.SearchText ) == false )
                    return String.Format( CultureInfo.CurrentCulture, Properties.Resources.GlobalSearchRequirementProvider_DescriptionFormat, mSearcher.SearchText );
                return Properties.Resources.GlobalSearchRequirementProvider_NoSearchTerm;
			}
		}

		/// <summary>
		/// Gets the icon to use to represent the folder in the folder tree.
		/// </summary>
		/// <value>The icon object to use to represent the folder in the folder tree.</value>
		public override ImageSource ImageSource
		{
			get
			{
				return Images.RequirementSearch;
			}
		}

		/// <summary>
		/// Creates a collection of <see cref="Requirement"/> objects that matches 
		/// the criteria the provider uses to filter the data.
		/// </summary>
		/// <param name="project">The containing <see cref="Project"/>.</param>
		/// <returns>A collection of <see cref="Requirement"/> objects.</returns>
		protected override System.Collections.Generic.IList<Requirement> CreateListCore( Project project )
		{
			// The list is kept in a field so that later change events update the same instance the
			// caller received.
			mList = new ObservableCollection< Requirement >();
			foreach ( Requirement item in project.Requirements )
				if ( this.isMatch( item ) == true )
					mList.Add( item );
			CollectionChangedEventManager.AddListener( project.Requirements, this );
			return mList;
		}

        private void handleCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // New matches are appended at the end rather than at the source index, so result order
            // can drift from project order after edits. For Replace, the new items are handled
            // here and the old ones below.
            if ( e.Action == NotifyCollectionChangedAction.Add
                || e.Action == NotifyCollectionChangedAction.Replace )
            {
                foreach ( Requirement addItem in e.NewItems )
                    if ( this.isMatch( addItem ) == true )
                        mList.Add( addItem );
            }
            if ( e.Action == NotifyCollectionChangedAction.Remove
                || e.Action == NotifyCollectionChangedAction.Replace )
            {
                // Removing an item that never matched finds nothing and leaves the list unchanged.
                foreach ( Requirement removeItem in e.OldItems )
                    mList.Remove( removeItem );
            }
            if ( e.Action == NotifyCollectionChangedAction.Reset )
            {
                mList.Clear();
                // Reset rescans the sender, which must enumerate Requirement objects or the cast
                // fails.
                foreach ( Requirement item in ( IEnumerable< Requirement > )sender )
                    if ( this.isMatch( item ) == true )
                        mList.Add( item );
            }
        }

		private bool isMatch( Requirement requirement )
		{
			// A fresh matcher is created for each requirement, so text from one requirement never
			// counts toward another.
			IMultiTextMatcher multiMatcher = mSearcher.CreateMultiMatcher();
			GridRequirementFacade gridFacade = this.GetFacade( requirement );
			// Every built-in column's display text is fed first. Once CanMatch turns false, more
			// text cannot change the outcome, so the current Matches value is returned at once.
			foreach ( ColumnPrototype column in ColumnHelper.ColumnTable.Values )
			{
				multiMatcher.AddMatchText( ColumnHelper.GetColumnDisplayText( gridFacade, column ) );
				if ( multiMatcher.CanMatch == false )
					return multiMatcher.Matches;
			}
			foreach ( CustomPropertyDefinition propertyDefinition in requirement.Project.CustomPropertyDefinitions )
			{
				// Only custom properties the requirement actually has are searched, so a property
				// it does not have never contributes text.
				if ( requirement.HasCustomProperty( propertyDefinition ) )
				{
					multiMatcher.AddMatchText( ColumnHelper.GetColumnDisplayText( gridFacade, propertyDefinition ) );
					if ( multiMatcher.CanMatch == false )
						return multiMatcher.Matches;
				}
			}

			return multiMatcher.Matches;
		}

		#region IWeakEventListener Members

		/// <summary>
		/// Only CollectionChangedEventManager events are handled; returning false for any other
		/// manager tells WPF this listener did not handle that event.
		/// </summary>
		public bool ReceiveWeakEvent( Type managerType, object sender, System.EventArgs e )
		{
			System.Collections.Specialized.NotifyCollectionChangedEventArgs changed;
			if ( managerType == typeof( CollectionChangedEventManager ) )
			{
				changed = e as System.Collections.Specialized.NotifyCollectionChangedEventArgs;
				if ( changed != null )
					this.handleCollectionChanged( sender, changed );
				return true;
			}
			return false;
		}

		#endregion

		private TextSearcher mSearcher;
	}
}
