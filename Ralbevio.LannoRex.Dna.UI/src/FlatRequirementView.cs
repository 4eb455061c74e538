/*
 * Keeps a flat, read-only copy of the provider's requirement list and pairs each requirement with
 * a GridRequirementFacade, which is what grids bind to and enumerate. The constructor subscribes
 * weakly to the provider list's change notifications and to the provider's facade requests, then
 * builds the copy. Later source changes are replayed one item at a time as Remove and Add
 * notifications, or rebuild everything on Reset. mList holds the order, mFacades holds each
 * entry's facade, and mVersion stops enumerators that outlive a change; all mutating list members
 * throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Presents a one-dimensional view of the <see cref="Requirement"/> objects in a project.
	/// </summary>
	internal sealed class FlatRequirementView
		: IList< GridRequirementFacade >, ITypedList, INotifyCollectionChanged, IWeakEventListener
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="FlatRequirementView"/> class.
		/// </summary>
		/// <param name="project">The <see cref="Project"/> to view.</param>
		/// <param name="provider">The provider that supplies the objects to view.</param>
		public FlatRequirementView( Project project, RequirementProvider provider )
		{
			if ( project == null )
				throw new ArgumentNullException( "project" );
			if ( provider == null )
				throw new ArgumentNullException( "provider" );

			mProject = project;
			mProvider = provider;

			// Weak subscriptions let the view be collected while the provider lives on; a provider
			// list that raises no change events is copied once and never refreshed.
			INotifyCollectionChanged notifyColleciton = provider.List as INotifyCollectionChanged;
			if ( notifyColleciton != null )
				CollectionChangedEventManager.AddListener( notifyColleciton, this );
			FacadeRequestedEventManager.AddListener( provider, this );
			recreateList();
		}

		#endregion

		/// <summary>
		/// Resolves the facade back to the project's requirement by Id, so the result comes from
		/// the project even if this view does not list it; a null facade gives null.
		/// </summary>
		public Requirement GetItemForFacade( RequirementFacade facade )
		{
			return this.translateFacade( facade );
		}

		public GridRequirementFacade GetFacadeForItem( Requirement item )
		{
			if ( item == null )
				return null;

			GridRequirementFacade facade;
			if ( mFacades.TryGetValue( item, out facade ) == true )
				return facade;
			return null;
		}

		/// <summary>
		/// Creates a grid facade only for a requirement not yet mapped, so repeated calls keep the
		/// first facade.
		/// </summary>
		private void ensureFacade( Requirement item )
		{
			if ( mFacades.ContainsKey( item ) == false )
			{
				ensureRequirementFacade( item );
				GridRequirementFacade facade = new GridRequirementFacade( item, mProvider );
				mFacades.Add( item, facade );
			}
		}

		/// <summary>
		/// The flag is static, so FacadeBuilder.GetBindingFacade runs once, for the first
		/// requirement seen by any view, not once per view.
		/// </summary>
		private static void ensureRequirementFacade( Requirement requirement )
		{
			if ( mRequirementFacadeInitialized == false )
			{
				FacadeBuilder.GetBindingFacade( requirement );
				mRequirementFacadeInitialized = true;
			}
		}

		/// <summary>
		/// Discards both the copy and all facades, so facades handed out before a rebuild are no
		/// longer returned by GetFacadeForItem.
		/// </summary>
		private void recreateList()
		{
			mList = new List< Requirement >( mProvider.List );
			mFacades = new Dictionary< Requirement, GridRequirementFacade >();
			foreach ( Requirement item in mList )
				ensureFacade( item );
			this.OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
			mVersion++;
		}

		private Requirement translateFacade( RequirementFacade facade )
		{
			if ( facade != null )
				return mProject.Requirements.GetById( facade.Id );
			return null;
		}

		#region IList<GridRequirementFacade> Members

		/// <summary>
		/// Matches by Id through the project, so a null facade, or one whose requirement is absent
		/// from this view, gives -1.
		/// </summary>
		public int IndexOf( GridRequirementFacade item )
		{
			return mList.IndexOf( this.translateFacade( item ) );
		}

		public void Insert( int index, GridRequirementFacade item )
		{
			throw new NotSupportedException();
		}

		public void RemoveAt( int index )
		{
			throw new NotSupportedException();
		}

		public GridRequirementFacade this[ int index ]
		{
			get { return mFacades[ mList[ index ] ]; }
			set { throw new NotSupportedException(); }
		}

		#endregion

		#region ICollection<GridRequirementFacade> Members

		public void Add( GridRequirementFacade item )
		{
			throw new NotSupportedException();
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public bool Contains( GridRequirementFacade item )
		{
			return mList.Contains( this.translateFacade( item ) );
		}

		/// <summary>
		/// Builds the facades in list order in an object array, then copies them into array
		/// starting at arrayIndex; the array must have room for Count elements from that index.
		/// </summary>
		public void CopyTo( GridRequirementFacade[] array, int arrayIndex )
		{
			object[] items = new object[ this.Count ];
			for ( int i = this.Count - 1; i >= 0; i-- )
				items[ i ] = mFacades[ mList[ i ] ];
			items.CopyTo( array, arrayIndex );
		}

		public int Count
		{
			get { return mList.Count; }
		}

		public bool IsReadOnly
		{
			get { return true; }
		}

		public bool Remove( GridRequirementFacade item )
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// As an iterator block, this captures the version on the first MoveNext; any rebuild or
		/// replayed change after that makes the next step throw.
		/// </summary>
		public IEnumerator<GridRequirementFacade> GetEnumerator()
		{
			int version = mVersion;
			foreach ( Requirement item in mList )
			{
				if ( version != mVersion )
					throw new InvalidOperationException( Properties.Resources.InvalidOperationException_CannotEnumerateChangedCollection );
				yield return  mFacades[ item ];
			}
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
			var temp = CollectionChanged;
			if (temp != null)
				temp( this, e );
        }

		public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void handleCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
			// Events from any collection other than the provider's current list are ignored.
			if ( sender != mProvider.List )
				return;
			if ( e.Action == NotifyCollectionChangedAction.Remove
				|| e.Action == NotifyCollectionChangedAction.Replace
				|| e.Action == NotifyCollectionChangedAction.Add
				|| e.Action == NotifyCollectionChangedAction.Move )
			{
				// Replace arrives with both old and new items, so it is handled as removals
				// followed by insertions; old items missing from the map are skipped.
				if ( e.OldItems != null )
				{
					foreach ( Requirement item in e.OldItems )
					{
						GridRequirementFacade oldFacade;
						if ( mFacades.TryGetValue( item, out oldFacade ) == true )
						{
							// The index is read before removal so the Remove notification carries
							// the position the grid last saw.
							int i = mList.IndexOf( item );
							mList.RemoveAt( i );
							mFacades.Remove( item );
							this.OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove, oldFacade, i ) );
						}
					}
				}
				if ( e.NewItems != null )
				{
					// Each new item goes to NewStartingIndex plus its offset and raises its own
					// single-item Add; for example, two items starting at 3 land at 3 and 4.
					for ( int i = 0 ; i < e.NewItems.Count ; i++ )
					{
						Requirement item = (Requirement)e.NewItems[ i ];
						mList.Insert( e.NewStartingIndex + i, item );
						this.ensureFacade( item );
						this.OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, this.GetFacadeForItem( item ), e.NewStartingIndex + i ) );
					}
				}
				mVersion++;
			}
			else if ( e.Action == NotifyCollectionChangedAction.Reset )
			{
				// Rebuilds the copy and all facades and raises a single Reset instead of per-item
				// notifications.
				this.recreateList();
				mVersion++;
			}
        }

		/// <summary>
		/// Answers the provider's request with this view's facade for the requirement, leaving null
		/// when the view does not hold it.
		/// </summary>
		private void handleFacadeRequested( GridRequirementFacadeEventArgs e )
		{
			e.Facade = this.GetFacadeForItem( e.Requirement );
		}

		#region IWeakEventListener Members

		/// <summary>
		/// Returns true for the two managers this view registers with, telling WPF the event was
		/// handled, and false for any other.
		/// </summary>
		public bool ReceiveWeakEvent( Type managerType, object sender, System.EventArgs e )
		{
			System.Collections.Specialized.NotifyCollectionChangedEventArgs changed;
			GridRequirementFacadeEventArgs facade;
			if ( managerType == typeof( CollectionChangedEventManager ) )
			{
				changed = e as System.Collections.Specialized.NotifyCollectionChangedEventArgs;
				if ( changed != null )
					this.handleCollectionChanged( sender, changed );
				return true;
			}
			if ( managerType == typeof( FacadeRequestedEventManager ) )
			{
				facade = e as GridRequirementFacadeEventArgs;
				if ( facade != null )
					this.handleFacadeRequested( facade );
				return true;
			}
			return false;
		}

		#endregion

		#region ITypedList Members

		/// <summary>
		/// Columns come from the project's property set, so listAccessors is ignored and the list
		/// reports no name.
		/// </summary>
		public PropertyDescriptorCollection GetItemProperties( PropertyDescriptor[] listAccessors )
		{
			return GridRequirementFacade.GetProperties( mProject, null );
		}

		public string GetListName( PropertyDescriptor[] listAccessors )
		{
			return null;
		}

		#endregion

        /// <summary>
        /// Routes RequirementProvider.FacadeRequested through WPF's weak event pattern so that the
        /// provider's event does not keep listeners alive.
        /// </summary>
        internal class FacadeRequestedEventManager : WeakEventManager
        {
			/// <summary>
			/// Creates and registers the manager on first use and reuses the registered one
			/// afterwards.
			/// </summary>
			private static FacadeRequestedEventManager CurrentManager
			{
				get
				{
					Type managerType = typeof( FacadeRequestedEventManager );
					FacadeRequestedEventManager manager = GetCurrentManager( managerType ) as FacadeRequestedEventManager;
					if ( manager == null )
					{
						manager = new FacadeRequestedEventManager();
						SetCurrentManager( managerType, manager );
					}
					return manager;
				}
			}

            public static void AddListener( RequirementProvider source, IWeakEventListener listener )
            {
                CurrentManager.ProtectedAddListener( source, listener );
            }

            public static void RemoveListener( RequirementProvider source, IWeakEventListener listener )
            {
                CurrentManager.ProtectedRemoveListener( source, listener );
            }

            /// <summary>
            /// WPF calls this when the first listener for a source is added, and calls
            /// StopListening when the last one is removed.
            /// </summary>
            protected override void StartListening( object source )
            {
                ( ( RequirementProvider )source ).FacadeRequested += OnFacadeRequested;
            }

            protected override void StopListening( object source)
            {
                ( ( RequirementProvider )source ).FacadeRequested -= OnFacadeRequested;
            }

			void OnFacadeRequested( object sender, EventArgs e)
			{
				DeliverEvent( sender, e );
			}
        }

		private Project mProject;
		private RequirementProvider mProvider;
		/// <summary>
		/// Mirrors the provider list in the same order; the indexes sent in change notifications
		/// refer to this list.
		/// </summary>
		private List< Requirement > mList;
		/// <summary>
		/// Keyed by requirement; every requirement placed in mList gets an entry through
		/// ensureFacade.
		/// </summary>
		private Dictionary< Requirement, GridRequirementFacade > mFacades;
		/// <summary>
		/// Bumped on every rebuild or replayed change, and checked by GetEnumerator.
		/// </summary>
		private int mVersion;
		private static bool mRequirementFacadeInitialized;
	}
}
