/*
 * Builds the column-mapping step of the import wizard. Each time the page is shown, it rereads the
 * source and rebuilds the mapper's column list, so that every source column name gets back the
 * ImportColumn previously mapped to it. It also checks each column's custom property link against
 * the current project. The constructor only stores the context; the first showing publishes the
 * context, importer and source into SharedData, and every later step reads them from there. Weak
 * listeners on each column's ColumnType allow moving on only while some column is mapped, and
 * every way of leaving the page detaches them along with the temporary item source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	/// <summary>
	/// The mapping page (page #3) in the Import wizard.
	/// </summary>
	internal partial class MappingPage : ImportInfoPage, IWeakEventListener
	{
		/// <summary>
		/// Holds the context only between construction and the first showing; initializeWizard
		/// clears it, so null here means SharedData is already filled.
		/// </summary>
		private ApplicationContext mTempContext;

		/// <summary>
		/// Initializes a new <see cref="MappingPage"/> instance.
		/// </summary>
		public MappingPage()
		{
			// This form leaves mTempContext null, so OnShowing relies on SharedData already
			// holding "Context" and "Importer".
			InitializeComponent();
		}

		/// <summary>
		/// Initializes a new <see cref="MappingPage"/> instance.
		/// </summary>
		/// <param name="context">The application context.</param>
		/// <exception cref="ArgumentNullException"><paramref name="context"/> is a null reference.</exception>
		/// <exception cref="InvalidOperationException"><paramref name="context"/> does not have the appropriate settings.</exception>
		public MappingPage(ApplicationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			// Rejects a context lacking project settings, an importer or a source, since the
			// wizard reads all three.
			if (context.ProjectSettings == null || context.ProjectSettings.Importer == null || context.ProjectSettings.Importer.Source == null)
			{
				throw new InvalidOperationException(Properties.Resources.InvalidOperationException_InvalidContextForColumnFixWizard);
			}
			InitializeComponent();
			mTempContext = context;
		}

		private void initializeWizard()
		{
			// These keys are read by the other wizard pages; the source is stored under its
			// runtime type name, so a TextFileSource lands under "TextFileSource", the key
			// TextFilePage reads.
			SharedData["Context"] = mTempContext;

			Importer basicImporter = mTempContext.ProjectSettings.Importer;
			SharedData["Importer"] = basicImporter;
			if (basicImporter.Source == null)
			{
				basicImporter.Source = new TextFileSource();
			}
			SharedData[basicImporter.Source.GetType().Name] = basicImporter.Source;

			// Clearing the field makes this setup run only once, even when the page is shown
			// again.
			mTempContext = null;
		}

		/// <summary>
		/// Called when the content of the page is being shown to the user.
		/// </summary>
		/// <param name="e">Event information.</param>
		protected override void OnShowing(EventArgs e)
		{
			base.OnShowing(e);
			if (mTempContext != null)
			{
				initializeWizard();
			}

			// Empties the list first so no stale columns stay bound while the source is reread and
			// the columns rebuilt.
			columnList.SetColumns(new ImportColumn[0], new string[0]);
			Importer importer = (Importer)SharedData["Importer"];
			ApplicationContext context = (ApplicationContext)SharedData["Context"];

			// A newly made dictionary matches names case-insensitively in the current culture, so
			// a header "TITLE" finds a column saved as "Title".
			Dictionary<string, ImportColumn> savedColumns;
			if (SharedData.ContainsKey("SavedColumns"))
			{
				savedColumns = (Dictionary<string, ImportColumn>)SharedData["SavedColumns"];
			}
			else
			{
				savedColumns = new Dictionary<string, ImportColumn>(StringComparer.CurrentCultureIgnoreCase);
			}

			columnEditor.Context = context;

			Guid newProjectId;
			if (context.Project != null)
			{
				newProjectId = context.Project.Id;
			}
			else
			{
				newProjectId = Guid.Empty;
			}

			// Adds the current columns to the saved set by source column name; a later column with
			// the same name overwrites an earlier one, and unnamed columns are skipped since they
			// can't be matched.
			foreach (ImportColumn originalColumn in importer.Mapper.Columns)
			{
				if (!String.IsNullOrEmpty(originalColumn.SourceColumnName))
				{
					savedColumns[originalColumn.SourceColumnName] = originalColumn;
				}
			}

			// The key column is remembered by reference, because loadColumns rebuilds the list and
			// must find the column's new index.
			ImportColumn keyColumn;
			if (importer.Mapper.KeyColumnIndex >= 0 && importer.Mapper.KeyColumnIndex < importer.Mapper.Columns.Count)
			{
				keyColumn = importer.Mapper.Columns[importer.Mapper.KeyColumnIndex];
			}
			else
			{
				keyColumn = null;
			}
			// Rereading supplies the ColumnNames and ListItemsSource used below.
			importer.ReadDataFromSource(importer.Source);
			loadColumns(importer, savedColumns, keyColumn);

			foreach (ImportColumn column in importer.Mapper.Columns)
			{
				long customPropertyId = column.CustomPropertyId;
				CustomPropertyDefinition customPropDef;
				// A custom property link survives only when the column was mapped in this same,
				// non-empty project, the definition still exists there and its type matches the
				// column type; in every other case the id becomes 0, e.g. any column saved under
				// another project.
				if (newProjectId != importer.Mapper.OriginalProjectId
					|| newProjectId == Guid.Empty
					|| context.Project == null)
				{
					customPropertyId = 0;
				}
				else
				{
					if (!context.Project.CustomPropertyDefinitions.TryGetById(customPropertyId, out customPropDef))
					{
						customPropertyId = 0;
					}
					else if (customPropDef.PropertyType != column.ColumnType.CustomPropertyType)
					{
						customPropertyId = 0;
					}
					else
					{
						// Takes the name from the project's definition so it matches the linked
						// property.
						column.CustomPropertyName = customPropDef.Name;
					}
				}
				column.CustomPropertyId = customPropertyId;
			}

			DataContext = importer.Mapper;
			columnList.SetColumns(importer.Mapper.Columns, importer.ColumnNames);
			// The temporary collection is what unhookListItemsSource looks for and detaches when
			// the page is left.
			columnList.ItemsSource = new TemporaryObservableCollection<ImportedDataItem>(importer.ListItemsSource);

			// Enabled only when at least one column has a type other than None; ReceiveWeakEvent
			// applies the same rule on each ColumnType change.
			CanMoveToNextPage = false;
			foreach (ImportColumn column in importer.Mapper.Columns)
			{
				PropertyChangedEventManager.AddListener(column, this, "ColumnType");
				if (column.ColumnType != ImportColumnTypes.None)
				{
					CanMoveToNextPage = true;
				}
			}
		}

		/// <summary>
		/// Rebuilds Mapper.Columns in source order, reusing the saved column for each name unless
		/// the name is empty, unknown, or its column was already taken by an earlier duplicate;
		/// then a fresh unmapped column is used. For names A, B, A with the key saved on A, the
		/// first A reuses it, the second gets a new column, and KeyColumnIndex becomes 0; if the
		/// old key column isn't reused it becomes -1.
		/// </summary>
		private static void loadColumns(Importer importer, Dictionary<string, ImportColumn> savedColumns, ImportColumn oldKeyColumn)
		{
			int keyColumnIndex = -1;

			importer.Mapper.Columns.Clear();
			ImportColumn column;
			foreach (string columnName in importer.ColumnNames)
			{
				if (String.IsNullOrEmpty(columnName)
					|| !savedColumns.TryGetValue(columnName, out column)
					|| importer.Mapper.Columns.Contains(column))
				{
					column = new ImportColumn();
				}

				// Also sets a reused column to the header's exact spelling.
				column.SourceColumnName = columnName;
				importer.Mapper.Columns.Add(column);
				if (column == oldKeyColumn)
				{
					keyColumnIndex = importer.Mapper.Columns.Count - 1;
				}
			}

			importer.Mapper.KeyColumnIndex = keyColumnIndex;
		}

		/// <summary>
		/// Called when changing from this page to the next page.
		/// </summary>
		/// <param name="e">Event information.</param>
		protected override void OnMovingToNextPage(GetPageEventArgs e)
		{
			base.OnMovingToNextPage(e);

			// Listeners are removed on every exit path, so the page stops reacting to columns it
			// is no longer showing.
			unhookColumnListeners();

			unhookListItemsSource();
			e.Page = GetPage<ForeignKeyPage>();
		}

		/// <summary>
		/// Called before switching from this page to the previous page.
		/// </summary>
		/// <param name="e">Event information.</param>
		protected override void OnMovingToPreviousPage(EventArgs e)
		{
			base.OnMovingToPreviousPage(e);

			unhookColumnListeners();

			unhookListItemsSource();
		}

		/// <summary>
		/// Called when the user cancels the wizard.
		/// </summary>
		/// <param name="e">Event information.</param>
		protected override void OnCanceling(EventArgs e)
		{
			base.OnCanceling(e);

			unhookColumnListeners();

			unhookListItemsSource();
		}

		/// <summary>
		/// Called when the user finishes the wizard.
		/// </summary>
		/// <param name="e">Event information.</param>
		protected override void OnFinishing(CancelEventArgs e)
		{
			base.OnFinishing(e);

			unhookColumnListeners();

			unhookListItemsSource();
		}

		/// <summary>
		/// Removes listeners only from the columns currently in Mapper.Columns, so it must run
		/// before that list is rebuilt.
		/// </summary>
		private void unhookColumnListeners()
		{
			Importer importer = (Importer)SharedData["Importer"];
			foreach (ImportColumn column in importer.Mapper.Columns)
			{
				PropertyChangedEventManager.RemoveListener(column, this, "ColumnType");
			}
		}

		/// <summary>
		/// Clears the list's items before calling Unhook on the temporary collection, and also
		/// drops the item template.
		/// </summary>
		private void unhookListItemsSource()
		{
			TemporaryObservableCollection<ImportedDataItem> tempListItemsSource = columnList.ItemsSource as TemporaryObservableCollection<ImportedDataItem>;
			if (tempListItemsSource != null)
			{
				columnList.ItemsSource = null;
				tempListItemsSource.Unhook();
			}
			columnList.ItemTemplate = null;
		}

		#region IWeakEventListener Members

		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, Object sender, EventArgs e)
		{
			// Any ColumnType change recomputes whether at least one column is mapped; returning
			// false for other managers reports the event as not handled.
			if (managerType == typeof(PropertyChangedEventManager))
			{
				Importer importer = (Importer)SharedData["Importer"];
				Boolean haveColumn = false;
				foreach (ImportColumn column in importer.Mapper.Columns)
				{
					if (column.ColumnType != ImportColumnTypes.None)
					{
						haveColumn = true;
					}
				}
				CanMoveToNextPage = haveColumn;

				return true;
			}

			return false;
		}

		#endregion
	}
}
