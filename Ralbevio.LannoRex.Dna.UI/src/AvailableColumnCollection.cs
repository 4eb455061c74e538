/*
 * Presents a read-only flat list for a column picker. The list holds a fixed-columns header
 * separator and the fixed column prototypes sorted by title. When the project has custom property
 * definitions, a custom header follows, then those definitions. The fixed part is computed once at
 * construction, but the custom part is read live from the project, so indexes and Count always
 * follow its current definitions. Any change to those definitions arrives through a weak event
 * subscription and is reported to consumers as a Reset; Unhook drops that subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
	class AvailableColumnCollection : IList<object>, INotifyCollectionChanged, IWeakEventListener
	{
		private Project mProject;
		private List<ColumnPrototype> mFixedColumns;
		private Separator mFixedHeader;
		private Separator mCustomHeader;

		/// <summary>
		/// Excluded names are matched ordinally against PropertyName, and sorting by title ignores
		/// case under the current culture. Passing no names keeps every fixed column.
		/// </summary>
		public AvailableColumnCollection ( Project project, params string[] excludedColumns )
		{
			mProject = project;

			if ( ( excludedColumns != null ) && ( excludedColumns.Length > 0 ) ) {
				HashSet<string> excludedColumnSet = new HashSet<string> ( excludedColumns, StringComparer.Ordinal );
				mFixedColumns = new List<ColumnPrototype> ( ColumnHelper.ColumnTable.Values
															.Where ( column => !excludedColumnSet.Contains ( column.PropertyName ) )
															.OrderBy ( column => column.Title, StringComparer.CurrentCultureIgnoreCase ) );
			} else {
				mFixedColumns = new List<ColumnPrototype> ( ColumnHelper.ColumnTable.Values
															.OrderBy ( column => column.Title, StringComparer.CurrentCultureIgnoreCase ) );
			}

			mFixedHeader = new Separator ( Resources.Grid_FixedColumnSelectionHeader );
			mCustomHeader = new Separator ( Resources.Grid_CustomColumnSelectionHeader );

			// Going through the weak event manager means the project's collection holds no strong
			// reference to this list. With a null project, no custom section ever appears.
			if ( mProject != null ) {
				CollectionChangedEventManager.AddListener ( mProject.CustomPropertyDefinitions, this );
			}
		}

		public void Unhook ()
		{
			if ( mProject != null ) {
				CollectionChangedEventManager.RemoveListener ( mProject.CustomPropertyDefinitions, this );
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage ( "Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "e" )]
		private void handleCustomPropertyCollectionChanged ( NotifyCollectionChangedEventArgs e )
		{
			// Every change is raised as Reset, whatever its action. Adding the first definition or
			// removing the last also adds or removes the custom header and shifts positions.
			OnCollectionChanged ( new NotifyCollectionChangedEventArgs ( NotifyCollectionChangedAction.Reset ) );
		}

		#region INotifyCollectionChanged Members

		private void OnCollectionChanged ( NotifyCollectionChangedEventArgs e )
		{
			if ( this.CollectionChanged != null ) {
				this.CollectionChanged ( this, e );
			}
		}

		/// <summary>
		/// Returning true tells the weak event manager the event was handled. Events from other
		/// managers return false.
		/// </summary>
		public bool ReceiveWeakEvent ( Type managerType, object sender, EventArgs e )
		{
			if ( managerType == typeof ( CollectionChangedEventManager ) ) {
				NotifyCollectionChangedEventArgs args = e as NotifyCollectionChangedEventArgs;
				if ( args != null ) {
					handleCustomPropertyCollectionChanged ( args );
				}

				return true;
			}

			return false;
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		#endregion

		#region IList<object> Members

		/// <summary>
		/// Example with 3 fixed columns and 2 custom definitions: the fixed header is 0, the fixed
		/// columns are 1 to 3, the custom header is 4, and the definitions are 5 and 6. While no
		/// definitions exist, the custom header reports -1.
		/// </summary>
		public int IndexOf ( object item )
		{
			if ( item == mFixedHeader ) {
				return 0;
			}

			int index = mFixedColumns.IndexOf ( item as ColumnPrototype );
			if ( index >= 0 ) {
				return index + 1;
			}

			if ( ( mProject != null ) && ( mProject.CustomPropertyDefinitions.Count > 0 ) ) {
				if ( item == mCustomHeader ) {
					return mFixedColumns.Count + 1;
				}

				index = mProject.CustomPropertyDefinitions.IndexOf ( item as CustomPropertyDefinition );
				if ( index >= 0 ) {
					return index + mFixedColumns.Count + 2;
				}
			}

			return -1;
		}

		public void Insert ( int index, object item )
		{
			throw new NotSupportedException ();
		}

		public void RemoveAt ( int index )
		{
			throw new NotSupportedException ();
		}

		public object this[int index]
		{
			get
			{
				if ( index == 0 ) {
					return mFixedHeader;
				}

				// Without custom definitions, every index past 0 maps to a fixed column, and an
				// index past the end throws from the inner list.
				if ( ( mProject == null ) || ( mProject.CustomPropertyDefinitions.Count == 0 ) ) {
					return mFixedColumns[index - 1];
				}

				if ( index <= mFixedColumns.Count ) {
					return mFixedColumns[index - 1];
				}

				if ( index == mFixedColumns.Count + 1 ) {
					return mCustomHeader;
				}

				// Subtracts the fixed header, the fixed columns and the custom header. With 3
				// fixed columns, index 5 gives custom definition 0.
				return mProject.CustomPropertyDefinitions[index - mFixedColumns.Count - 2];
			}
			set
			{
				throw new NotSupportedException ();
			}
		}

		#endregion

		#region ICollection Members

		public void Add ( object item )
		{
			throw new NotSupportedException ();
		}

		public void Clear ()
		{
			throw new NotSupportedException ();
		}

		public bool Contains ( object item )
		{
			return ( this.IndexOf ( item ) != -1 );
		}

		public void CopyTo ( object[] array, int arrayIndex )
		{
			throw new NotSupportedException ();
		}

		/// <summary>
		/// Counts one header for each section shown. Three fixed and two custom columns give 7, and
		/// three fixed columns with no custom definitions give 4.
		/// </summary>
		public int Count
		{
			get
			{
				if ( ( mProject == null ) || ( mProject.CustomPropertyDefinitions.Count == 0 ) ) {
					return mFixedColumns.Count + 1;
				}

				return mFixedColumns.Count + mProject.CustomPropertyDefinitions.Count + 2;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

		public bool Remove ( object item )
		{
			throw new NotSupportedException ();
		}

		#endregion

		#region IEnumerable<object> Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return this.GetEnumerator ();
		}

		/// <summary>
		/// Yields items in the same order the indexer uses, reading the custom definitions at
		/// enumeration time.
		/// </summary>
		public IEnumerator<object> GetEnumerator ()
		{
			yield return mFixedHeader;

			foreach ( ColumnPrototype column in mFixedColumns ) {
				yield return column;
			}

			if ( ( mProject != null ) && ( mProject.CustomPropertyDefinitions.Count > 0 ) ) {
				yield return mCustomHeader;

				foreach ( CustomPropertyDefinition column in mProject.CustomPropertyDefinitions ) {
					yield return column;
				}
			}
		}

		#endregion
	}
}
