/*
 * Keeps a read-only list of the project's requirements that updates itself and raises change
 * notifications. It holds the requirements whose category is the selected Category or one of its
 * descendants, or every requirement when no category is chosen. The constructor subscribes through
 * WPF weak event managers to both project collections, to each requirement's Category and to each
 * category's ParentCategory, then calls buildList. Every project requirement sits in exactly one
 * of two private lists: the shown mRequirements or the filtered-out mOtherRequirements.
 * ReceiveWeakEvent routes each change to code that moves items between these lists and raises
 * matching Add, Remove or Reset notifications. Dispose detaches every subscription made here.
 */
namespace Ralbevio.LannoRex.Dna
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;

	#endregion // Using Directives


	/// <summary>
	/// This collection combines the Requirements in a project with its Categories
	/// and represents a filtered view for use in data binding - usually for presentation
	/// in a UI control.
	/// </summary>
	/// <design>
	/// This is the most ad-hoc part of the entire application. It gets filtered requirements
	/// all mixed together to appear under a category, depending on the project in which the
	/// list exists. It is built this way to support a binding against the Requirements tab,
	/// where each tab has its own collection (hard to move requirement to anotehr tab), as
	/// well as a binding into the Gantt sheet where all categorized requirements are mixed
	/// together inside the same list (much easier to move requirements up and down in that
	/// list).
	/// 
	/// All the other parts of the application are done right using single collections,
	/// models objects and view models objects. This one is done right enough for it to work
	/// but isn't done very efficiently or elegantly. (It ain't broke.)
	/// 
	/// For detailed comments, see the constructor and Dispose methods below.
	/// </design>
	/// <devdoc>
	/// It is important that this class be maintained as equatable to a List&lt;Requirement&gt;
	/// in terms of fields and interfaces. Places where a CategorizedRequirementView currently
	/// stands where a List&lt;Requirement&gt; once stood in code will only work if the two
	/// are closely equitable.
	/// 
	/// Not an ObservableCollection, but follows the pattern.
	/// 
	/// This class is a mediator with heavy interaction with both the collections it is combining,
	/// but not in an entirely symmetrical way.
	/// </devdoc>
	public sealed class CategorizedRequirementCollection 
		: IList< Requirement>, INotifyCollectionChanged, INotifyPropertyChanged, IWeakEventListener, IDisposable
	{
		#region Construction and Destruction

		/// <summary>
		/// Construct over a project.
		/// </summary>
		/// <param name="project">The project to construct over</param>
		public CategorizedRequirementCollection( Project project )
		{
			// Every later step reads project.Requirements and project.Categories, so a null
			// project is refused before any subscription is made.
			if ( project == null )
			{
				throw new ArgumentNullException( "project" );
			}

			mProject = project;
			// Each list gets capacity for the current count plus 20 spare slots, so a few
			// additions do not force a reallocation; the lists are filled by buildList and the
			// loop below, not here.
			mRequirements = new List< Requirement>( project.Requirements.Count + 20 );
			mOtherRequirements = new List< Requirement>( project.Requirements.Count + 20 );
			mCategories = new List< Category>( project.Categories.Count + 20 );

			// Listen to collection changes and the project.
			CollectionChangedEventManager.AddListener( mProject.Requirements, this );
			// Going through CollectionChangedEventManager keeps the project collections from
			// holding a strong reference to this view; the matching RemoveListener calls are in
			// Dispose.
			CollectionChangedEventManager.AddListener( mProject.Categories, this );

			// Listen to all requirements for changes in their category.
			foreach ( Requirement requirement in mProject.Requirements )
			{
				// Each requirement is registered for Category changes, so a requirement that moves
				// into or out of the selected category tree can switch lists without a full
				// rebuild.
				PropertyChangedEventManager.AddListener( requirement, this, PROP_Category );
			}

			// Listen to all categies for changes in parent category.
			// and build separate list.
			foreach ( Category category in mProject.Categories )
			{
				// mCategories mirrors project.Categories so that Dispose and a category Reset can
				// unregister exactly the categories that were registered, even after the project
				// collection has changed.
				mCategories.Add( category );
				PropertyChangedEventManager.AddListener( category, this, PROP_ParentCategory );
			}

			// Build initial list.
			buildList();
		}

		/// <summary>
		/// We are wrapping the weak events for requirements changing, categories changing,
		/// the requirements collection, and categories collection, so we have to do all of
		/// our own unhooking.
		/// </summary>
		/// <param name="disposing">True if we are busy disposing</param>
		[SuppressMessage( "Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "disposing" )]
		private void Dispose( bool disposing )
		{
			// Requirements collection
			CollectionChangedEventManager.RemoveListener( mProject.Requirements, this );
			CollectionChangedEventManager.RemoveListener( mProject.Categories, this );

			// Requirements
			foreach ( Requirement requirement in mRequirements )
			{
				// Requirements are unregistered from both private lists rather than from
				// project.Requirements, because together the two lists hold every requirement this
				// instance is listening to.
				PropertyChangedEventManager.RemoveListener( requirement, this, PROP_Category );
			}

			// Other Requirements
			foreach ( Requirement requirement in mOtherRequirements )
			{
				PropertyChangedEventManager.RemoveListener( requirement, this, PROP_Category );
			}

			// Categories
			foreach ( Category category in mCategories )
			{
				// Categories are unregistered from the private copy for the same reason: it
				// records what was registered.
				PropertyChangedEventManager.RemoveListener( category, this, PROP_ParentCategory );
			}
		}

		#endregion // Construction and Destruction


		#region Public Properties

		/// <summary>
		/// Category on which to filter, or null for all requirements
		/// </summary>
		public Category Category
		{
			get
			{
				return mCategory;
			}
			set
			{
				// Assigning the same instance again does nothing, so no Reset is raised and bound
				// views keep their state.
				if ( !ReferenceEquals( value, mCategory ) )
				{
					// A category is accepted only if its Project is this very project instance;
					// null is always accepted and means no filter.
					if ( value != null && !ReferenceEquals( value.Project, mProject ) )
					{
						throw new InvalidOperationException( Properties.Resources.InvalidOperationException_ProjectMismatch );
					}

					mCategory = value;
					// Rebuilding raises Count, Item[] and a Reset, but no PropertyChanged for
					// Category itself.
					buildList();
				}
			}
		}

		/// <summary>
		/// Gets number of sub-categories displayed due to filtering.
		/// </summary>
		public int SubcategoryCount
		{
			get
			{
				// The set is null until the first buildList assigns it, and buildList reads this
				// property before doing so.
				if ( mCurrentCategoryIdList == null )
				{
					return 0;
				}
				// The no-filter set holds only null, so it counts as zero. Otherwise the count
				// includes the selected category itself. For example, a category with two
				// subcategories, one of which has one child, gives 4.
				if ( mCurrentCategoryIdList.Count == 1 && mCurrentCategoryIdList.Contains( null ) )
				{
					return 0;
				}
				return mCurrentCategoryIdList.Count;
			}
		}

		#endregion // Public Properties


		#region Private Properties

		/// <summary>
		/// These names restrict the weak-event subscriptions and are raised as notifications;
		/// Item[] is the name WPF bindings watch for indexer changes.
		/// </summary>
		private const String PROP_Category = "Category";
		private const String PROP_ParentCategory = "ParentCategory";
		private const String PROP_Count = "Count";
		private const String PROP_indexer = "Item[]";
		private const String PROP_SubcategoryCount = "SubcategoryCount";

		private Project mProject;
		private Category mCategory;
		/// <summary>
		/// Holds the ids of the selected category and all its descendants, or a set holding only
		/// null when no category is selected. It is rebuilt by buildList and read by the
		/// incremental handlers to place single requirements.
		/// </summary>
		private HashSet< long?> mCurrentCategoryIdList;

		/// <summary>
		/// The shown requirements, which every IList member exposes; incremental additions are
		/// appended at the end.
		/// </summary>
		private List< Requirement> mRequirements;
		/// <summary>
		/// Requirements hidden by the filter, kept so a later Category change can move them back
		/// without a rebuild and so Dispose can unregister them.
		/// </summary>
		private List< Requirement> mOtherRequirements;

		/// <summary>
		/// Copy of the categories this instance listens to.
		/// </summary>
		private List< Category> mCategories;

		#endregion // Private Properties


		#region Private Filtering and Construction

		/// <summary>
		/// Filter the current project Categories and Requirements into
		/// the local collections.
		/// </summary>
		private void buildList()
		{
			// This code needs to work regardless of whether we are currently filtering.

			// Compare the subcategory count before and after to see if it changes.
			int oldSubcatCount = SubcategoryCount;

			// Build a hashset of categories
			mCurrentCategoryIdList = getCategoryIdList();

			// Clear existing lists of requirements
			mRequirements.Clear();
			// Both lists are cleared and refilled from project.Requirements, so after every
			// rebuild their order follows the project's order.
			mOtherRequirements.Clear();

			// Build the requirements
			foreach ( Requirement requirement in mProject.Requirements )
			{
				// The freshly built set is passed in so isRequirementValid does not build it again
				// for each requirement.
				if ( isRequirementValid( requirement, mCurrentCategoryIdList ) )
				{
					mRequirements.Add( requirement );
				}
				else
				{
					mOtherRequirements.Add( requirement );
				}
			}

			// Always do a reset after this method call finishes.
			OnPropertyChanged( PROP_Count );
			// A single Reset stands in for per-item events. Count and Item[] are raised first so
			// that property bindings refresh along with list bindings.
			OnPropertyChanged( PROP_indexer );
			OnCollectionChanged( new NotifyCollectionChangedEventArgs(
				NotifyCollectionChangedAction.Reset ) );

			// Switching from no filter (0) to a category with one subcategory (2) raises
			// SubcategoryCount; switching between two leaf categories (1 and 1) does not.
			if ( SubcategoryCount != oldSubcatCount )
			{
				OnPropertyChanged( PROP_SubcategoryCount );
			}

			// This method does not fire a bubbled Category PropertyChanged event.
		}

		/// <summary>
		/// Gets whether a requirement is valid in the current filter
		/// </summary>
		/// <param name="requirement">Requirement to test</param>
		/// <param name="categoryIdList">Category ids in this filter or null to re-query</param>
		/// <returns>True if requirement is currently valid</returns>
		private bool isRequirementValid( Requirement requirement, HashSet< long?> categoryIdList )
		{
			// A calling method should *always* pass this method a category hashset, because it
			// might be doing other setup stuff like updating a SubcategoryCount.
			if ( categoryIdList == null )
			{
				// This is only a fallback. Callers in this class pass mCurrentCategoryIdList, so
				// the test matches the set last used by buildList.
				categoryIdList = getCategoryIdList();
			}

			// Null represents the all-requirements / no-filter hashset.
			if ( !( categoryIdList.Count == 1 && categoryIdList.Contains( null ) ) )
			{
				// With filter set {7, 8, 9}, a requirement in category 8 passes and an
				// uncategorized one fails, because its id is null and null is only in the set when
				// there is no filter.
				return categoryIdList.Contains( getRequirementCategoryId( requirement ) );
			}

			// The no-filter set accepts every requirement, including ones without a category.
			return true;
		}

		/// <summary>
		/// Get independent category id from requirement
		/// </summary>
		/// <param name="requirement">Requirement to unwrap</param>
		/// <returns>A category id</returns>
		private static long? getRequirementCategoryId( Requirement requirement )
		{
			// Uncategorized requirements map to null, the same value that marks the no-filter set;
			// isRequirementValid checks for the no-filter set first, so the two are not confused.
			if ( requirement.Category != null )
			{
				return requirement.Category.Id;
			}

			return null;
		}

		/// <summary>
		/// Gets a list of all category ids that are currently on display (filter).
		/// </summary>
		/// <returns>A category id list</returns>
		private HashSet< long?> getCategoryIdList()
		{
			// A new set is built on every call, so callers can compare it with
			// mCurrentCategoryIdList to detect a change in the category tree.
			HashSet< long?> categoryIdList = new HashSet< long?>();

			// A listing filter is on.
			if ( mCategory != null )
			{
				// A single-category filter is on.
				addCategoryIdsRecursive( mCategory, categoryIdList );
			}
			else
			{
				// No filter is on.
				categoryIdList.Add( null );
			}

			return categoryIdList;
		}

		/// <summary>
		/// Recurse a category list.
		/// </summary>
		/// <param name="category">Category to recurse over</param>
		/// <param name="idList">HashSet&lt;long&gt; to accumulate ids</param>
		private void addCategoryIdsRecursive( Category category, HashSet< long?> idList )
		{
			// Adds the category before walking its Subcategories depth-first; the HashSet keeps
			// each id once.
			idList.Add( category.Id );
			foreach ( Category subcategory in category.Subcategories )
			{
				addCategoryIdsRecursive( subcategory, idList );
			}
		}

		/// <summary>
		/// Handle requirements list changes
		/// </summary>
		/// <param name="e">Event arguments</param>
		private void handleRequirementsChanged( NotifyCollectionChangedEventArgs e )
		{
			// Handle removed items.
			if ( e.Action == NotifyCollectionChangedAction.Remove
				|| e.Action == NotifyCollectionChangedAction.Replace )
			{
				// Remove and Replace supply OldItems. Each old requirement is unregistered and
				// dropped from whichever private list holds it. For Replace, this pass runs before
				// the add pass, so the Remove event precedes the Add event.
				foreach ( Requirement requirement in e.OldItems )
				{
					// Unwire PropertyChanged event
					PropertyChangedEventManager.RemoveListener( requirement, this, PROP_Category );

					// One of ours
					int index = mRequirements.IndexOf( requirement );
					// Only a shown requirement produces an event. The Remove event carries the
					// index the requirement had in mRequirements, which bound lists need in order
					// to drop the right row.
					if ( index >= 0 )
					{
						// Modify the list
						mRequirements.RemoveAt( index );

						// Always do a reset after the NotifyCollectionChanged call finishes.
						OnPropertyChanged( PROP_Count );
						OnPropertyChanged( PROP_indexer );
						OnCollectionChanged( new NotifyCollectionChangedEventArgs(
							NotifyCollectionChangedAction.Remove, requirement, index ) );
					}
					else
					{
						// A filtered-out requirement
						mOtherRequirements.Remove( requirement );
					}
				}
			}

			// Handle added items.
			if ( e.Action == NotifyCollectionChangedAction.Add
				|| e.Action == NotifyCollectionChangedAction.Replace )
			{
				// New requirements are registered and tested against the current set. Shown ones
				// are appended, so the Add index is Count - 1 whatever their position in the
				// project.
				foreach ( Requirement requirement in e.NewItems )
				{
					// Wire PropertyChanged event
					PropertyChangedEventManager.AddListener( requirement, this, PROP_Category );

					// Determine whether we filter it out.
					if ( isRequirementValid( requirement, mCurrentCategoryIdList ) )
					{
						mRequirements.Add( requirement );

						// Always do a reset after the NotifyCollectionChanged call finishes.
						OnPropertyChanged( PROP_Count );
						OnPropertyChanged( PROP_indexer );
						OnCollectionChanged( new NotifyCollectionChangedEventArgs(
							NotifyCollectionChangedAction.Add, requirement,
							mRequirements.Count - 1 ) );
					}
					else
					{
						// A filtered-out requirement
						mOtherRequirements.Add( requirement );
					}
				}
			}

			// Handle reset
			//
			// Note: If this changes in the future, also change the constructor.
			if ( e.Action == NotifyCollectionChangedAction.Reset )
			{
				// Listen to all requirements for changes in their category.
				foreach ( Requirement requirement in mRequirements )
				{
					// A Reset carries no old items, so every requirement this instance listens to
					// is unregistered and every current project requirement is registered again.
					// buildList then refills both lists and raises its own Reset.
					PropertyChangedEventManager.RemoveListener( requirement, this, PROP_Category );
				}
				foreach ( Requirement requirement in mOtherRequirements )
				{
					PropertyChangedEventManager.RemoveListener( requirement, this, PROP_Category );
				}
				foreach ( Requirement requirement in mProject.Requirements )
				{
					PropertyChangedEventManager.AddListener( requirement, this, PROP_Category );
				}

				buildList();
			}
		}

		/// <summary>
		/// Handle categories list changes.
		/// </summary>
		/// <param name="e">Event arguments</param>
		private void handleCategoriesChanged( NotifyCollectionChangedEventArgs e )
		{
			// Track whether we need to rebuild the collection.
			Boolean needRefilter = false;

			// Handle removed items.
			if ( e.Action == NotifyCollectionChangedAction.Remove
				|| e.Action == NotifyCollectionChangedAction.Replace )
			{
				// A removed category forces a rebuild when it or its parent is in the current set,
				// because the requirements under the selected tree may change.
				foreach ( Category category in e.OldItems )
				{
					// Unwire PropertyChanged event
					PropertyChangedEventManager.RemoveListener( category, this, PROP_ParentCategory );

					// Remove from parallel collection
					mCategories.Remove( category );

					// If it is in the current filter, we must rebuild the list.
					if ( mCurrentCategoryIdList.Contains( category.Id )
						|| ( category.ParentCategory != null
						&& mCurrentCategoryIdList.Contains( category.ParentCategory.Id ) ) )
					{
						needRefilter = true;
					}
				}
			}

			// Handle added items.
			if ( e.Action == NotifyCollectionChangedAction.Add
				|| e.Action == NotifyCollectionChangedAction.Replace )
			{
				// After each category is added, the id set is recomputed and compared with the
				// current one. Example: with filter {7}, a new category 12 under 7 gives {7,
				// 12`}`, the counts differ, and the list is rebuilt.
				foreach ( Category category in e.NewItems )
				{
					// Add to parallel collection
					mCategories.Add( category );

					// Wire PropertyChanged event
					PropertyChangedEventManager.AddListener( category, this, PROP_ParentCategory );

					// Determine whether we need to re-filter.
					HashSet< long?> testCategoryIdList = getCategoryIdList();
					if ( testCategoryIdList.Count != mCurrentCategoryIdList.Count )
					{
						// Different number of categories in our hashset
						needRefilter = true;
					}
					else
					{
						// Same number - test each one for its presence
						foreach ( long? id in mCurrentCategoryIdList )
						{
							// When the counts are equal, the sets are compared id by id; the first
							// missing id decides and ends the loop.
							if ( !testCategoryIdList.Contains( id ) )
							{
								needRefilter = true;
								break;
							}
						}
					}
				}
			}

			// Handle reset
			//
			// Note: If this changes in the future, also change the constructor.
			if ( e.Action == NotifyCollectionChangedAction.Reset )
			{
				// As with requirements, a Reset gives no old items, so mCategories is the record
				// of what to unregister before it is refilled from the project.
				foreach ( Category category in mCategories )
				{
					PropertyChangedEventManager.RemoveListener( category, this, PROP_ParentCategory );
				}
				mCategories.Clear();

				foreach ( Category newCategory in mProject.Categories )
				{
					mCategories.Add( newCategory );
					PropertyChangedEventManager.AddListener( newCategory, this, PROP_ParentCategory );
				}

				// A category Reset always rebuilds, whatever the filter.
				needRefilter = true;
			}

			// Re-filter
			if ( needRefilter )
			{
				// Each event causes at most one rebuild and one Reset, however many categories
				// were added or removed.
				buildList();
			}
		}

		#endregion // Private Filtering


		#region IWeakEventListener interface

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
		{
			// Property Changed
			if ( managerType == typeof( PropertyChangedEventManager ) )
			{
				// ea is null when the arguments are of another type; that case, like an empty
				// property name, is treated as a Category change.
				PropertyChangedEventArgs ea = e as PropertyChangedEventArgs;

				// Requirement instance property
				{
					// Requirements and categories are told apart by the sender's type, and each
					// branch returns true once it has handled its sender.
					Requirement requirement = sender as Requirement;
					if ( requirement != null )
					{
						// Did we already notify the property in which the change occured?
						bool alreadyNotified = false;

						// Category property - property we handle internally, other ones we will just pass on.
						if ( ea == null || ea.PropertyName == PROP_Category
							|| String.IsNullOrEmpty( ea.PropertyName ) )
						{
							// If the requirement now passes and was hidden, it is appended and an
							// Add is raised. If it now fails and was shown, it is removed and a
							// Remove is raised with its old index. A requirement already in the
							// right list raises nothing here.
							if ( isRequirementValid( requirement, mCurrentCategoryIdList ) )
							{
								if ( mOtherRequirements.Remove( requirement ) )
								{
									mRequirements.Add( requirement );

									// Always do a reset after the NotifyCollectionChanged call finishes.
									OnPropertyChanged( PROP_Count );
									OnPropertyChanged( PROP_indexer );
									OnCollectionChanged( new NotifyCollectionChangedEventArgs(
										NotifyCollectionChangedAction.Add, requirement,
										mRequirements.Count - 1 ) );

									alreadyNotified = true;
								}
							}
							else
							{
								int index = mRequirements.IndexOf( requirement );
								if ( index != -1 )
								{
									// Modify the list
									mRequirements.RemoveAt( index );
									mOtherRequirements.Add( requirement );

									// Always do a reset after the NotifyCollectionChanged call finishes.
									OnPropertyChanged( PROP_Count );
									OnPropertyChanged( PROP_indexer );
									OnCollectionChanged( new NotifyCollectionChangedEventArgs(
										NotifyCollectionChangedAction.Remove, requirement, index ) );
								}
							}
						}

						// Re-fire PropertyChanged together with the rest of the fields
						// so that data bound views will have accurate information.
						if ( !alreadyNotified && isRequirementValid( requirement, mCurrentCategoryIdList ) )
						{
							// A requirement that is still shown after the change has its
							// notification passed on; one that is hidden, or that just left the
							// view, does not.
							alreadyNotified = true;
						}

						// Other property - just re-fire it
						if ( alreadyNotified )
						{
							// Listeners get the original arguments, but the sender is this
							// collection, not the requirement.
							OnRequirementPropertyChanged( ea );
						}
						return true;
					}
				}

				// Category instance property
				{
					Category category = sender as Category;
					if ( category != null )
					{
						// We only care about changes to category parent in the current filter; the
						// project will take care of all others.
						if ( ea == null || ea.PropertyName == PROP_ParentCategory
							|| String.IsNullOrEmpty( ea.PropertyName ) )
						{
							// The test uses the category's new parent. With filter {7, 8}, moving
							// 8 under 20 matches on its own id, and moving 20 under 8 matches on
							// its parent; either case rebuilds the list, since a whole subtree may
							// have entered or left it.
							if ( mCurrentCategoryIdList.Contains( category.Id )
								|| ( category.ParentCategory != null
								&& mCurrentCategoryIdList.Contains( category.ParentCategory.Id ) ) )
							{
								// Filtering could have changed.
								buildList();
							}
						}

						return true;
					}
				}
			}
			// Collection Changed
			else if ( managerType == typeof( CollectionChangedEventManager ) )
			{
				// Arguments of any other type become a Reset, so the view is rebuilt rather than
				// left out of date.
				NotifyCollectionChangedEventArgs ea = e as NotifyCollectionChangedEventArgs
					?? new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset );

				// Requirements added to or removed from project
				if ( ReferenceEquals( sender, mProject.Requirements ) )
				{
					// The sender is matched by reference against the project's own collections.
					handleRequirementsChanged( ea );
					return true;
				}

				// Categories added or removed from project
				else if ( ReferenceEquals( sender, mProject.Categories ) )
				{
					handleCategoriesChanged( ea );
					return true;
				}
			}

			// Returning false reports to the event manager that this listener did not handle the
			// event.
			return false;
		}

		#endregion // IWeakEventListener interface


		#region INotifyPropertyChanged interface

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Fire property changed
		/// </summary>
		/// <param name="propertyName">Name of property</param>
		private void OnPropertyChanged( String propertyName )
		{
			OnPropertyChanged( new PropertyChangedEventArgs( propertyName ) );
		}

		/// <summary>
		/// Fire PropertyChanged event
		/// </summary>
		/// <param name="e">Event arguments</param>
		private void OnPropertyChanged( PropertyChangedEventArgs e )
		{
			if ( PropertyChanged != null )
			{
				PropertyChanged( this, e );
			}
		}

		#endregion // INotifyPropertyChanged interface


		#region INotifyCollectionChanged interface

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// Fire CollectionChanged event
		/// </summary>
		/// <param name="e">Event arguments</param>
		private void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
		{
			if ( CollectionChanged != null )
			{
				CollectionChanged( this, e );
			}
		}

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public event PropertyChangedEventHandler RequirementPropertyChanged;

		/// <summary>
		/// Fire RequirementPropertyChanged event
		/// </summary>
		/// <param name="e">Event arguments</param>
		private void OnRequirementPropertyChanged( PropertyChangedEventArgs e )
		{
			if ( RequirementPropertyChanged != null )
			{
				RequirementPropertyChanged( this, e );
			}
		}

		#endregion // INotifyCollectionChanged interface


		#region IList< Requirement> interface

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public int IndexOf( Requirement item )
		{
			// Indexes refer to positions in the filtered view, not in project.Requirements.
			return mRequirements.IndexOf( item );
		}

		/// <summary>
		/// This class does not support changes to the internal list, which are passed
		/// through from the Project's derived Requirements list.
		/// </summary>
		/// <param name="index">Unused</param>
		/// <param name="item">Unused</param>
		void IList< Requirement>.Insert( int index, Requirement item )
		{
			// Changes must be made on the project's requirements; the view follows them through
			// its handlers.
			throw new NotSupportedException();
		}

		/// <summary>
		/// This class does not support changes to the internal list, which are passed
		/// through from the Project's derived Requirements list.
		/// </summary>
		/// <param name="index">Unused</param>
		void IList< Requirement>.RemoveAt( int index )
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public Requirement this[ int index ]
		{
			get
			{
				// An index outside 0 to Count - 1 makes List throw ArgumentOutOfRangeException.
				return mRequirements[ index ];
			}
		}

		/// <summary>
		/// This class does not support changes to the internal list, which are passed
		/// through from the Project's derived Requirements list.
		/// </summary>
		/// <param name="index">Index of the requirement</param>
		Requirement IList< Requirement>.this[ int index ]
		{
			get
			{
				return this[ index ];
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// This class does not support changes to the internal list, which are passed
		/// through from the Project's derived Requirements list.
		/// </summary>
		/// <param name="item">Unused</param>
		void ICollection< Requirement>.Add( Requirement item )
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// This class does not support changes to the internal list, which are passed
		/// through from the Project's derived Requirements list.
		/// </summary>
		void ICollection< Requirement>.Clear()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public Boolean Contains( Requirement item )
		{
			return mRequirements.Contains( item );
		}

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public void CopyTo( Requirement[] array, Int32 arrayIndex )
		{
			mRequirements.CopyTo( array, arrayIndex );
		}

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public Int32 Count
		{
			get
			{
				return mRequirements.Count;
			}
		}

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public Boolean IsReadOnly
		{
			get
			{
				// Always true, which matches the mutating members that throw
				// NotSupportedException.
				return true;
			}
		}

		/// <summary>
		/// This class does not support changes to the internal list, which are passed
		/// through from the Project's derived Requirements list.
		/// </summary>
		/// <param name="item">Unused</param>
		Boolean ICollection< Requirement>.Remove( Requirement item )
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public IEnumerator< Requirement> GetEnumerator()
		{
			// Return an enumerator over the list of the part we are showing.
			return mRequirements.GetEnumerator();
		}

		#region IEnumerable interface

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion // IEnumerable interface

		#endregion // IList< Requirement> interface

		#region IDisposable interface

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		public void Dispose()
		{
			// Clean up our event manager list items.
			Dispose( true );
		}

		#endregion // IDisposable interface
	}
}
