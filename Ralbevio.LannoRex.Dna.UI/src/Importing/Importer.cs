/*
 * Loads rows from an import source into a data manager and shows them through a filtered view. It
 * then turns them into one transaction of add and update actions on a project. ReadDataFromSource
 * must run before ImportDataToProject has rows to work on. The mapper's columns decide how each
 * field is read, filtered and matched against existing requirements by a key column. Weak event
 * listeners on the mapper and on every column filter refresh the view when filter settings or the
 * column list change, and settings persist through IXmlSerializable, which Clone also uses.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Ralbevio.LannoRex.Dna.UI.Properties;
using Ralbevio.LannoRex.Dna.Actions;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	[SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling" )]
	public sealed partial class Importer : NotifyPropertyChanged, IXmlSerializable, IWeakEventListener
	{
		string mName;
		string mDescription;
		ImportSource mSource;
		ImportMapper mMapper;
		ImportedDataManager mDataManager;
		ListCollectionView mFilteredItems;
		/// <summary>
		/// Columns currently hooked by hookColumn, kept separately so they can be unhooked even
		/// after the mapper's column collection has changed or been replaced.
		/// </summary>
		List<ImportColumn> mWatchedColumns;
		ImportedDataListCollection mListItemsSource;
		ObservableCollection<string> mColumnNames;
		ReadOnlyObservableCollection<string> mReadOnlyColumnNames;

		internal event CancelEventHandler ProcessedRequirement;
		
		public Importer()
		{
			mName = string.Empty;
			mDescription = string.Empty;

			mSource = new TextFileSource();
			mMapper = new ImportMapper();
			mDataManager = new ImportedDataManager();
			mColumnNames = new ObservableCollection<string>();
			mReadOnlyColumnNames = new ReadOnlyObservableCollection<string>( mColumnNames );
			mWatchedColumns = new List<ImportColumn>();

			// The view wraps the manager's live item collection, so ResetData changes show through
			// it, while filterItem decides which rows are visible.
			mFilteredItems = new ListCollectionView( mDataManager.Items );
			mFilteredItems.Filter = filterItem;
			mListItemsSource = new ImportedDataListCollection( mFilteredItems, mDataManager );

			// Must run after mMapper is created, because it subscribes to the mapper and its
			// columns.
			hookAllColumns();
		}


		public string Name
		{ 
			get
			{
				return mName;
			}

			set
			{
				if( mName != value )
				{
					mName = value;
					OnPropertyChanged( "Name" );
				}
			}
		}
		
		public string Description
		{
			get
			{
				return mDescription;
			}

			set
			{
				if( mDescription != value )
				{
					mDescription = value;
					OnPropertyChanged( "Description" );
				}
			}
		}

		internal ImportSource Source
		{
			get
			{
				return mSource;
			}

			set
			{
				if( value == null )
					throw new ArgumentNullException( "value" );

				if( value != null )
					mSource = value;

				OnPropertyChanged( "Source" );
			}
		}

		public ImportMapper Mapper
		{
			get
			{
				return mMapper;
			}

			set
			{
				if( value == null )
					throw new ArgumentNullException( "value" );

				// The old mapper's listeners are removed before the swap, so filter changes on a
				// discarded mapper no longer refresh this view.
				PropertyChangedEventManager.RemoveListener( mMapper, this, "MatchAllFilters" );
				unhookAllColumns();
				mMapper = value;
				hookAllColumns();
				PropertyChangedEventManager.AddListener( mMapper, this, "MatchAllFilters" );

				OnPropertyChanged( "Mapper" );
			}
		}

		internal ReadOnlyObservableCollection<string> ColumnNames
		{
			get
			{
				return mReadOnlyColumnNames;
			}
		}

		internal ObservableCollection<ImportedDataItem> RawData
		{
			get
			{
				return mDataManager.Items;
			}
		}

		internal ListCollectionView FilteredData
		{
			get
			{
				return mFilteredItems;
			}
		}

		internal ImportedDataListCollection ListItemsSource
		{
			get
			{
				return mListItemsSource;
			}
		}


		/// <summary>
		/// Replaces all loaded rows and the exposed column names with those of the given source.
		/// </summary>
		public void ReadDataFromSource( ImportSource source )
		{
			if( source == null )
				throw new ArgumentNullException( "source" );
			// Data can only be read from a source that has finished.
			if( !source.IsFinished || ( source.Error != null || source.IsCanceled ) )
				throw new InvalidOperationException();

			// Temporarily remove the filter while, to avoid having a large number of
			// unnecessary methods calls while the data is imported.

			mFilteredItems.Filter = null;

			// Import data.
			mDataManager.ResetData( source.GetColumnNames(), source.GetData() );
			// Refilter the items.
			mFilteredItems.Filter = filterItem;
			// Notify the items source that its items may have changed.
			mListItemsSource.Reset();

			// Update read-only column names.
			mColumnNames.Clear();
			// Column names are copied after the reset so they reflect the data manager's new
			// columns.
			foreach( string s in mDataManager.ColumnNames )
				mColumnNames.Add( s );
		}

		/// <summary>
		/// Collects every custom property definition and requirement change into one transaction,
		/// so the whole import is executed as a single action. Returns an empty array when there
		/// are no rows or every mapped column is typed None.
		/// </summary>
		public IList<ProcessedRequirement> ImportDataToProject( Project project, bool useFilteredData )
		{
			if( project == null )
				throw new ArgumentNullException( "project" );
			if( mMapper == null )
				throw new InvalidOperationException();

			// If no data exists, there's no point in continuing.
			if( mDataManager.Items.Count == 0 )
				return new ProcessedRequirement[ 0 ];

			// Determine how many columns we're dealing with.
			int columnCount = Math.Min( mDataManager.Items[ 0 ].Columns, mMapper.Columns.Count );
			// Example: rows with 5 fields and a mapper with 3 columns give columnCount 3, and if
			// all 3 are typed None, actualC reaches 0 and nothing is imported.
			int actualC = columnCount;
			for( int i = 0; i < columnCount; i++ )
				if( mMapper.Columns[ i ].ColumnType == ImportColumnTypes.None )
					actualC--;
			if( actualC == 0 )
				return new ProcessedRequirement[ 0 ];

			// Create an action to add custom properties
			TransactionAction transaction = new TransactionAction( Resources.Import_TransactionName );
			// Each entry is 0 for a column without a custom property type, the existing id for a
			// reused definition, or the id of a pending definition action.
			long[] customPropertyIds = addCustomProperties( project, transaction, columnCount );

			// If we are not mapping to an existing project or we are mapping
			// to a new project and a custom property has been added, its column
			// should have IsNewCustomProperty set to true.

			bool[] isNewCustomProperty = new bool[ customPropertyIds.Length ];
			// A pending definition's id is not yet in the project, so ContainsId is false and the
			// column counts as new, while a reused id is found and stays false.
			for( int i = 0; i < customPropertyIds.Length; i++ )
			{
				if( customPropertyIds[ i ] > 0 )
					isNewCustomProperty[ i ] = !project.CustomPropertyDefinitions.ContainsId( customPropertyIds[ i ] );
			}

			// Keyed by requirement id, so a requirement matched by several rows keeps only the
			// last row's result.
			Dictionary<long, ProcessedRequirement> results = new Dictionary<long, ProcessedRequirement>();

			IEnumerable source;

			// Determine which enumerable instance actually contains all the requirements
			// we need to import.

			if( useFilteredData )
				source = mFilteredItems;
			else
				source = mDataManager.Items;

			// Try to import the data.

			bool somethingChanged = importData( project, transaction, source, columnCount, customPropertyIds, isNewCustomProperty, results );

			// Perform an update in the UI thread.

			if( somethingChanged )
			{
				// Invoke is synchronous, so the transaction has executed on the UI thread before
				// the results are returned.
				Application.Current.Dispatcher.Invoke( new Action( () =>
				{
					ActionController c = ActionController.GetProjectController( project );
					c.Execute( transaction );

					// Storing the ids on the columns lets a later import into the same project
					// reuse these definitions through addCustomProperties instead of creating new
					// ones.
					for( int i = 0; i < customPropertyIds.Length; i++ )
					{
						if( mMapper.Columns[ i ].ColumnType.CustomPropertyType.HasValue )
						{
							mMapper.Columns[ i ].CustomPropertyId = customPropertyIds[ i ];
						}
					}
				} ) );
			}

			return results.Values.ToArray();
		}

		/// <summary>
		/// Walks the rows, updating or skipping requirements whose key column matches and adding a
		/// new requirement otherwise, and returns whether any action was added. If a
		/// ProcessedRequirement handler cancels, it returns false, so the caller never executes the
		/// transaction, although results already recorded are still returned.
		/// </summary>
		bool importData( Project project, TransactionAction transaction, IEnumerable source, int columnCount, long[] customPropertyIds, bool[] isNewCustomProperty, Dictionary<long, ProcessedRequirement> results )
		{
			bool somethingChanged = false;

			foreach( ImportedDataItem item in source )
			{
				bool match = false;
				// A negative or out-of-range key index means no key column, so every row falls
				// through to adding a new requirement.
				if( mMapper.KeyColumnIndex >= 0 && mMapper.KeyColumnIndex < columnCount )
				{
					ImportColumn column = mMapper.Columns[ mMapper.KeyColumnIndex ];
					if( column.ColumnType != ImportColumnTypes.None )
					{
						// Only look for matching requirements if the custom
						// property already exists.

						if( !isNewCustomProperty[ mMapper.KeyColumnIndex ] )
						{
							IEnumerable< Requirement> matchingRequirements = column.FindMatchingRequirements( project, customPropertyIds[ mMapper.KeyColumnIndex ], item[ mMapper.KeyColumnIndex ] );
							if( matchingRequirements != null )
							{
								if( mMapper.KeyMatchAction == KeyMatchAction.Update )
								{
									foreach( Requirement req in matchingRequirements )
									{
										// Update the requirement.
										updateMatchingRequirement( project, transaction, req, item, columnCount, customPropertyIds, results );
										somethingChanged = true;

										match = true;
									}
								}
								else if( mMapper.KeyMatchAction == KeyMatchAction.Skip )
								{
									foreach( Requirement req in matchingRequirements )
									{
										// Skipped requirements get a result with columnCount empty
										// entries, since no column was applied.
										results[ req.Id ] = new ProcessedRequirement( project, req.Id, RequirementProcessingType.Skipped, new ColumnResult[ columnCount ] );
										match = true;
									}
								}
							}
						}
					}
				}

				// If no matching requirements were found, the action is always to create a new requirement.
				// This could also be the action if MatchAction is KeyMatchAction.AddNew.
				if( !match )
				{
					addNewRequirement( project, transaction, item, columnCount, customPropertyIds, results );
					somethingChanged = true;
				}

				// Raised after every row, which lets a listener track progress and stop the
				// import.
				CancelEventArgs e = new CancelEventArgs();
				OnProcessedRequirement( e );
				if( e.Cancel )
					return false;
			}

			return somethingChanged;
		}

		/// <summary>
		/// Queues an add action, then lets every column in range write its field into the new
		/// requirement through that action, collecting one ColumnResult per column.
		/// </summary>
		void addNewRequirement( Project project, TransactionAction transaction, ImportedDataItem item, int columnCount, long[] customPropertyIds, Dictionary<long, ProcessedRequirement> results )
		{
			// Add requirement to project.
			AddRequirementWithCustomPropertiesAction addAction = new AddRequirementWithCustomPropertiesAction( project );
			ColumnResult[] colResult = new ColumnResult[ columnCount ];
			transaction.AddAction( addAction );

			for( int i = 0; i < columnCount; i++ )
			{
				ImportColumn column = mMapper.Columns[ i ];
				colResult[ i ] = column.UpdateNewRequirement( project, transaction, addAction, customPropertyIds[ i ], item[ i ] );
			}

			// The facade's id is read before the transaction runs, so results can be keyed by the
			// requirement that will be created.
			results[ addAction.Facade.Id ] = new ProcessedRequirement( project, addAction.Facade.Id, RequirementProcessingType.Imported, colResult );
		}

		/// <summary>
		/// Applies each mapped column to an existing requirement, and columns typed None are
		/// skipped and leave a null entry in the results.
		/// </summary>
		void updateMatchingRequirement( Project project, TransactionAction transaction, Requirement requirement, ImportedDataItem item, int columnCount, long[] customPropertyIds, Dictionary<long, ProcessedRequirement> results )
		{
			ColumnResult[] colResult = new ColumnResult[ columnCount ];
			for( int i = 0; i < columnCount; i++ )
			{
				ImportColumn column = mMapper.Columns[ i ];
				if( column.ColumnType == ImportColumnTypes.None )
					continue;
				colResult[ i ] = column.UpdateExistingRequirement( project, transaction, requirement, customPropertyIds[ i ], item[ i ] );
			}

			results[ requirement.Id ] = new ProcessedRequirement( project, requirement.Id, RequirementProcessingType.Updated, colResult );
		}

		/// <summary>
		/// Round-trips through WriteXml and ReadXml, so the copy carries name, description, source
		/// and mapper but none of the loaded rows or column names.
		/// </summary>
		public Importer Clone()
		{
			XmlSerializer xs= new XmlSerializer( typeof( Importer ) );
		
			using( MemoryStream ms = new MemoryStream() )
			{
				xs.Serialize( ms, this );
				ms.Seek( 0, SeekOrigin.Begin );
				return (Importer)xs.Deserialize( ms );
			}
		}


		/// <summary>
		/// In MatchAllFilters mode every column with a filter must match, and otherwise one
		/// matching filtered column is enough. With no filters set, both modes accept the row.
		/// Example: filters on columns 0 and 2 where only column 2 matches give false in the first
		/// mode and true in the second.
		/// </summary>
		private bool filterItem( object item )
		{
			ImportedDataItem c = item as ImportedDataItem;

			if( c != null )
			{
				// Only columns present both in the data and in the mapper are tested.
				int columnCount = Math.Min( mDataManager.Items[ 0 ].Columns, mMapper.Columns.Count );

				if( mMapper.MatchAllFilters )
				{
					for( int i = 0; i < columnCount; i++ )
					{
						if( mMapper.Columns[ i ].Filter.DataType != ImportColumnFilterType.None )
						{
							if( !mMapper.Columns[ i ].MatchesFilter( c[ i ] ) )
								return false;
						}
					}

					return true;
				}
				else
				{
					bool anyFilters = false;

					for( int i = 0; i < columnCount; i++ )
					{
						if( mMapper.Columns[ i ].Filter.DataType != ImportColumnFilterType.None )
						{
							anyFilters = true;

							if( mMapper.Columns[ i ].MatchesFilter( c[ i ] ) )
								return true;
						}
					}

					return !anyFilters;
				}
			}

			// Objects that are not an ImportedDataItem are hidden.
			return false;
		}

		/// <summary>
		/// Returns one id per column, leaving 0 where the column has no custom property type.
		/// </summary>
		private long[] addCustomProperties( Project project, TransactionAction transaction, int columnCount )
		{
			long[] ids = new long[ columnCount ];

			for( int i = 0; i < columnCount; i++ )
			{
				ImportColumn mc = mMapper.Columns[ i ];

				if( mc.ColumnType.CustomPropertyType != null )
				{
					// An existing definition is reused only when importing into the project the
					// mapper was built for, the stored id still exists there and its type still
					// matches the column's.
					if( project.Id == mMapper.OriginalProjectId )
					{
						CustomPropertyDefinition cpd;
						if( project.CustomPropertyDefinitions.TryGetById( mc.CustomPropertyId, out cpd ) )
						{
							if( cpd.PropertyType == mc.ColumnType.CustomPropertyType &&
								mc.ColumnType.CustomPropertyType != null )
							{
								ids[ i ] = mc.CustomPropertyId;
							}
						}
					}
					
					// Otherwise a definition action named after the column's CustomPropertyName is
					// queued in the transaction, and a type other than the four handled here
					// leaves the id at 0.
					if( ids[ i ] == 0 )
					{
						if( mc.ColumnType.CustomPropertyType == CustomPropertyType.Text )
						{
							AddTextPropertyDefinitionAction action = new AddTextPropertyDefinitionAction( project );
							FacadeSpecifier.RealFacade(action.Facade).Name = mc.CustomPropertyName;
							ids[ i ] = action.Facade.Id;
							transaction.AddAction( action );
						}
						else if( mc.ColumnType.CustomPropertyType == CustomPropertyType.Number )
						{
							AddNumberPropertyDefinitionAction action = new AddNumberPropertyDefinitionAction( project );
							FacadeSpecifier.RealFacade(action.Facade).Name = mc.CustomPropertyName;
							ids[ i ] = action.Facade.Id;
							transaction.AddAction( action );
						}
						else if( mc.ColumnType.CustomPropertyType == CustomPropertyType.WholeNumber )
						{
							AddWholeNumberPropertyDefinitionAction action = new AddWholeNumberPropertyDefinitionAction( project );
							FacadeSpecifier.RealFacade(action.Facade).Name = mc.CustomPropertyName;
							ids[ i ] = action.Facade.Id;
							transaction.AddAction( action );
						}
						else if( mc.ColumnType.CustomPropertyType == CustomPropertyType.Boolean )
						{
							AddBooleanPropertyDefinitionAction action = new AddBooleanPropertyDefinitionAction( project );
							FacadeSpecifier.RealFacade(action.Facade).Name = mc.CustomPropertyName;
							ids[ i ] = action.Facade.Id;
							transaction.AddAction( action );
						}
					}
				}
			}

			return ids;
		}


		#region IXmlSerializable Members

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.WriteXml( XmlWriter writer )
		{
			// Attributes are written before any child element because an XmlWriter only accepts
			// them before the element's content.
			if( writer == null )
				throw new ArgumentNullException( "writer" );

			// Importer name and description
			writer.WriteAttributeString( "Name", mName );
			writer.WriteAttributeString( "Description", mDescription );

			// Import source
			if( mSource != null )
			{
				Type t = mSource.GetType();
				// Only the short type name is stored, and ReadXml rebuilds the full name in the
				// importing namespace and reads the element named after it.
				writer.WriteAttributeString( "ImporterType", t.Name );
				XmlSerializer xs = new  XmlSerializer( t );
				xs.Serialize( writer, mSource );
			}

			// Import mapper
			if( mMapper != null )
			{
				XmlSerializer xs = new XmlSerializer( typeof( ImportMapper ) );
				xs.Serialize( writer, mMapper );
			}
		}

		void IXmlSerializable.ReadXml( XmlReader reader )
		{
			if( reader == null )
				throw new ArgumentNullException( "reader" );

			// ReadSubtree confines reading to this element. After it is closed, outer.Read moves
			// past the end of the element, which the XmlSerializer calling ReadXml expects.
			XmlReader outer = reader;
			reader = reader.ReadSubtree();

			// Importer properties
			reader.ReadToFollowing( "Importer" );
			mName = reader.GetAttribute( "Name" );
			mDescription = reader.GetAttribute( "Description" );

			// Get importer type
			string typeString = reader.GetAttribute( "ImporterType" );
			string fullName = "Ralbevio.LannoRex.Dna.UI.Importing." + typeString;

			Type importerType = null;
			// The type is accepted only if it is found in this assembly and derives from
			// ImportSource.
			foreach( Type t in typeof( Importer ).Assembly.GetTypes() )
			{
				if( t.FullName == fullName && typeof( ImportSource ).IsAssignableFrom( t ) )
				{
					importerType = t;
					break;
				}
			}

			// If no such type exists, the current source is kept and reading moves on to the
			// mapper element.
			if( importerType != null )
			{
				XmlSerializer ixs = new XmlSerializer( importerType );
				reader.ReadToDescendant( typeString );
				mSource = (ImportSource)ixs.Deserialize( reader );
			}
			else
				reader.ReadToDescendant( "ImportMapper" );

			// Import mapper
			XmlSerializer xs = new XmlSerializer( typeof( ImportMapper ) );
			// Listeners move from the old mapper's columns to the deserialized ones, as in the
			// Mapper setter.
			unhookAllColumns();
			mMapper = (ImportMapper)xs.Deserialize( reader );
			hookAllColumns();

			reader.Close();
			outer.Read();
		}

		#endregion

		/// <summary>
		/// Subscribes to MatchAllFilters on the mapper, to each column's filter settings and to
		/// changes of the column list, all through weak events so the sources hold no strong
		/// reference to this importer.
		/// </summary>
		private void hookAllColumns()
		{
			PropertyChangedEventManager.AddListener( mMapper, this, "MatchAllFilters" );
			foreach( ImportColumn column in mMapper.Columns )
			{
				mWatchedColumns.Add( column );
				hookColumn( column );
			}
			CollectionChangedEventManager.AddListener( mMapper.Columns, this );
		}

		private void unhookAllColumns()
		{
			PropertyChangedEventManager.RemoveListener( mMapper, this, "MatchAllFilters" );
			CollectionChangedEventManager.RemoveListener( mMapper.Columns, this );
			foreach( ImportColumn column in mWatchedColumns )
			{
				unhookColumn( column );
			}

			mWatchedColumns.Clear();
		}

		/// <summary>
		/// Only these four filter properties trigger a refresh.
		/// </summary>
		private void hookColumn( ImportColumn column )
		{
			PropertyChangedEventManager.AddListener( column.Filter, this, "DataType" );
			PropertyChangedEventManager.AddListener( column.Filter, this, "Operator" );
			PropertyChangedEventManager.AddListener( column.Filter, this, "Value1" );
			PropertyChangedEventManager.AddListener( column.Filter, this, "Value2" );
		}
		private void unhookColumn( ImportColumn column )
		{
			PropertyChangedEventManager.RemoveListener( column.Filter, this, "DataType" );
			PropertyChangedEventManager.RemoveListener( column.Filter, this, "Operator" );
			PropertyChangedEventManager.RemoveListener( column.Filter, this, "Value1" );
			PropertyChangedEventManager.RemoveListener( column.Filter, this, "Value2" );
		}

		void OnProcessedRequirement( CancelEventArgs e )
		{
			CancelEventHandler handler = ProcessedRequirement;
			if( handler != null )
				handler( this, e );
		}


		#region IWeakEventListener Members

		/// <summary>
		/// Any watched property change refreshes the filtered view. For column list changes,
		/// removed or replaced columns are unhooked and added ones hooked, and a Move needs no
		/// rehooking. A Reset carries no old items, so everything is rehooked from scratch, and
		/// returning false tells the manager the event was not handled.
		/// </summary>
		bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
		{
			if( managerType == typeof( PropertyChangedEventManager ) )
			{
				mFilteredItems.Refresh();
				return true;
			}

			if( managerType == typeof( CollectionChangedEventManager ) )
			{
				NotifyCollectionChangedEventArgs ne = e as NotifyCollectionChangedEventArgs;

				if( ne != null && ne.Action != NotifyCollectionChangedAction.Reset )
				{
					if( ne.Action == NotifyCollectionChangedAction.Remove ||
						ne.Action == NotifyCollectionChangedAction.Replace )
					{
						foreach( ImportColumn column in ne.OldItems )
						{
							unhookColumn( column );
							mWatchedColumns.Remove( column );
						}
					}

					if( ne.Action == NotifyCollectionChangedAction.Add ||
						ne.Action == NotifyCollectionChangedAction.Replace )
					{
						foreach( ImportColumn column in ne.NewItems )
						{
							hookColumn( column );
							mWatchedColumns.Add( column );
						}
					}
				}
				else
				{
					unhookAllColumns();
					hookAllColumns();
				}

				mFilteredItems.Refresh();
				return true;
			}

			return false;
		}

		#endregion
	}

	/// <summary>
	/// Carries the proposed new value for a mapped value change.
	/// </summary>
	class MappedValueChangingEventArgs : EventArgs
	{
		object mNewValue;

		public MappedValueChangingEventArgs( object newValue )
		{
			mNewValue = newValue;
		}

		public object NewValue
		{
			get
			{
				return mNewValue;
			}
		}
	}


	/// <summary>
	/// Outcome for one requirement: whether it was imported, updated or skipped, plus one result
	/// per column.
	/// </summary>
	public class ProcessedRequirement
	{
		Project mProject;
		long mId;
		RequirementProcessingType mResultType;
		ReadOnlyColumnList mColumnResults;

		internal ProcessedRequirement( Project project, long id, RequirementProcessingType resultType, IEnumerable<ColumnResult> columnResults )
		{
			mProject = project;
			mId = id;
			mResultType = resultType;
			// ToArray copies the sequence, so later changes to the caller's array do not show, and
			// null gives an empty list.
			if( columnResults != null )
				mColumnResults = new ReadOnlyColumnList( columnResults.ToArray() );
			else
				mColumnResults = new ReadOnlyColumnList( new ColumnResult[ 0 ] );
		}


		public long Id
		{
			get
			{
				return mId;
			}
		}

		public RequirementProcessingType ResultType
		{
			get
			{
				return mResultType;
			}
		}

		public IList<ColumnResult> ColumnResults
		{
			get
			{
				return mColumnResults;
			}
		}

		public Requirement Requirement
		{
			get
			{
				// Looked up by id on each access, so it reflects the requirement's current state
				// in the project.
				return mProject.Requirements.GetById( mId );
			}
		}



		/// <summary>
		/// Read-only wrapper over the result array, where every member that would change it throws
		/// NotSupportedException.
		/// </summary>
		class ReadOnlyColumnList : IList<ColumnResult>
		{
			ColumnResult[] mList;

			public ReadOnlyColumnList( ColumnResult[] list )
			{
				mList = list;
			}


			public ColumnResult this[ int index ]
			{
				get
				{
					return mList[ index ];
				}
			}

			public int IndexOf( ColumnResult item )
			{
				for( int i = 0; i < mList.Length; i++ )
				{
					if( mList[ i ].Equals( item ) )
						return i;
				}

				return -1;
			}

			void IList<ColumnResult>.Insert( int index, ColumnResult item )
			{
				throw new NotSupportedException();
			}

			void IList<ColumnResult>.RemoveAt( int index )
			{
				throw new NotSupportedException();
			}

			ColumnResult IList<ColumnResult>.this[ int index ]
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

			void ICollection<ColumnResult>.Add( ColumnResult item )
			{
				throw new NotSupportedException();
			}

			void ICollection<ColumnResult>.Clear()
			{
				throw new NotSupportedException();
			}

			public bool Contains( ColumnResult item )
			{
				return IndexOf( item ) >= 0;
			}

			public void CopyTo( ColumnResult[] array, int arrayIndex )
			{
				mList.CopyTo( array, arrayIndex );
			}

			public int Count
			{
				get
				{
					return mList.Length;
				}
			}

			public bool IsReadOnly
			{
				get
				{
					return true;
				}
			}

			bool ICollection<ColumnResult>.Remove( ColumnResult item )
			{
				throw new NotSupportedException();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			public IEnumerator<ColumnResult> GetEnumerator()
			{
				foreach( ColumnResult o in mList )
					yield return o;
			}
		}
	}
}
