/*
 * Captures a FlatGrid's visible columns, frozen-column count, sort order, grouping and auto-filter
 * values, keeps them as an XML string, and reapplies them to a grid later. ReadFromGrid fills the
 * fields from the grid's TableView and DataGridCollectionView and then serializes them. ReadXml
 * only stores the raw inner XML and marks the fields stale, so the first ApplyToGrid parses it
 * through deserialize and its section helpers before it rebuilds columns, sorts, groups and
 * filters. mSerializedData and mIsDeserialized are the shared state that decide which side is
 * current, and WriteXml always writes the stored string rather than the fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Xceed.Wpf.DataGrid;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// A set of UI configuration details for a grid.
    /// </summary>
    public sealed partial class GridSetup
        : NotifyPropertyChanged, IXmlSerializable
    {
        /// <summary>
        /// The setup's body as an XML fragment; WriteXml emits it verbatim and deserialize parses
        /// it, so it has to be current before the setup is written out.
        /// </summary>
        private string mSerializedData;
        /// <summary>
        /// True when the fields below already reflect mSerializedData; ReadXml sets it to false so
        /// that ApplyToGrid knows it must parse the string first.
        /// </summary>
        private bool mIsDeserialized;

        private string mName;
        /// <summary>
        /// Column entries in display order; custom property columns use the shared key "_Custom"
        /// together with a CustomPropertyId instead of a field name.
        /// </summary>
        private ColumnSettingsCollection mColumns;
        /// <summary>
        /// Number of frozen columns, copied to and from TableView.FixedColumnCount.
        /// </summary>
        private Int32 mFixedColumnCount;
        /// <summary>
        /// Sorts in priority order: the first entry becomes the first SortDescription and so the
        /// primary sort when applied.
        /// </summary>
        private List<GridSortInfo> mSorts;
        /// <summary>
        /// Grouped property names in the same order as the view's GroupDescriptions.
        /// </summary>
        private List<string> mGroups;
        private Xceed.Wpf.DataGrid.AutoFilterMode mAutoFilterMode;
        /// <summary>
        /// Filter values per column key; keys whose value list was empty in the grid are not
        /// stored, so a missing key means that column is unfiltered.
        /// </summary>
        private Dictionary<string, GridAutoFilterInfo> mAutoFilters;

        /// <summary>
        /// Creates a new default setup.
        /// </summary>
        /// <returns>
        /// A new default setup instance.
        /// </returns>
        public static GridSetup CreateNewDefaultSetup()
        {
            // Builds a fixed layout: nine columns in the order below, the first two frozen, sorted
            // by Id ascending, no groups, no filters, and the Or filter mode set by the
            // constructor.
            GridSetup setup = new GridSetup();

            // columns for default order
            setup.mColumns.Add(new ColumnSettings { ColumnKey = "Id" });
            setup.mColumns.Add(new ColumnSettings { ColumnKey = "Name" });
            setup.mColumns.Add(new ColumnSettings { ColumnKey = "_Category" });
            setup.mColumns.Add(new ColumnSettings { ColumnKey = "RequirementType" });
            setup.mColumns.Add(new ColumnSettings { ColumnKey = "Status" });
            setup.mColumns.Add(new ColumnSettings { ColumnKey = "Priority" });
            setup.mColumns.Add(new ColumnSettings { ColumnKey = "Effort" });
            setup.mColumns.Add(new ColumnSettings { ColumnKey = "Risk" });
            setup.mColumns.Add(new ColumnSettings { ColumnKey = "Rank" });

            // other columns hidden by default

            setup.mFixedColumnCount = 2;

            // Id ascending is the only default sort; serialization follows at once, so the stored
            // string exists before the setup can be written, even though it was never read from a
            // grid.
            setup.mSorts.Add(new GridSortInfo("Id", ListSortDirection.Ascending));

            // groups are none by default

            // force initial serialization
            setup.serialize(null);

            return setup;
        }

        /// <summary>
        /// Initializes a new instance of the <c>GridSetup</c> class.
        /// </summary>
        public GridSetup()
        {
            // The collections are always created here and only cleared and refilled afterwards, so
            // the rest of the class never checks them for null.
            mColumns = new ColumnSettingsCollection();
            mSorts = new List<GridSortInfo>();
            mGroups = new List<string>();
            mAutoFilters = new Dictionary<string, GridAutoFilterInfo>();

            // Or stays the filter mode until a grid or saved data supplies another one.
            mAutoFilterMode = Xceed.Wpf.DataGrid.AutoFilterMode.Or;
        }

        /// <summary>
        /// Gets or sets the name of the setup.
        /// </summary>
        /// <value>
        /// The name of the setup.
        /// </value>
        public string Name
        {
            get
            {
                return mName;
            }

            set
            {
                // PropertyChanged is raised only on an actual change; assigning the same name is
                // silent.
                if (value != mName)
                {
                    mName = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Copies the settings from another setup.
        /// </summary>
        /// <param name="setup">
        /// The setup to copy from.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="setup"/> is <see langword="null" />.
        /// </exception>
        internal void CopyFrom(GridSetup setup)
        {
            if (setup == null)
            {
                throw new ArgumentNullException("setup");
            }

            // The serialized string and the stale flag travel with the copy, so copying a setup
            // that was read from XML but never applied still defers parsing to the copy's first
            // ApplyToGrid.
            mSerializedData = setup.mSerializedData;
            mIsDeserialized = setup.mIsDeserialized;

            // The name is not copied: a copy always starts with an empty name, and because the
            // field is set directly no Name change is raised.
            mName = String.Empty;

            // Columns, sorts and filter arrays are rebuilt as new objects so that later edits to
            // either setup's lists do not reach the other; per column only the key, custom
            // property id and width are carried over.
            mColumns.Clear();
            foreach (ColumnSettings col in setup.mColumns)
            {
                mColumns.Add(new ColumnSettings
                {
                    ColumnKey = col.ColumnKey,
                    CustomPropertyId = col.CustomPropertyId,
                    Width = col.Width,
                });
            }

            mFixedColumnCount = setup.mFixedColumnCount;

            mSorts.Clear();
            foreach (GridSortInfo sort in setup.mSorts)
            {
                mSorts.Add(new GridSortInfo { Column = sort.Column, Direction = sort.Direction });
            }

            mGroups.Clear();
            foreach (string group in setup.mGroups)
            {
                mGroups.Add(group);
            }

            mAutoFilterMode = setup.mAutoFilterMode;
            mAutoFilters.Clear();
            foreach (KeyValuePair<string, GridAutoFilterInfo> autoFilter in setup.mAutoFilters)
            {
                GridAutoFilterInfo info = new GridAutoFilterInfo();
                // Values are copied element by element into a new array of the same length; the
                // value objects themselves are shared between both setups.
                info.Values = new object[autoFilter.Value.Values.Length];
                for (int i = 0; i < info.Values.Length; i++)
                {
                    info.Values[i] = autoFilter.Value.Values[i];
                }

                mAutoFilters.Add(autoFilter.Key, info);
            }
        }

        /// <summary>
        /// Sets up the instance with current grid settings.
        /// </summary>
        /// <param name="grid">
        /// The grid to get the settings from.
        /// </param>
        /// <param name="context">
        /// The application context.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="grid"/> is <see langword="null" />.
        /// - or -
        /// <paramref name="context"/> is <see langword="null" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// <para>
        /// <paramref name="context"/> does not have an active project.
        /// </para>
        /// </exception>
        internal void ReadFromGrid(FlatGrid grid, ApplicationContext context)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (context.Project == null)
            {
                throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ContextMissingProject);
            }

            // Both casts require the grid to be bound to a DataGridCollectionView and to use a
            // TableView; any other source or view throws InvalidCastException here.
            DataGridCollectionView items = (DataGridCollectionView)grid.ItemsSource;
            Xceed.Wpf.DataGrid.Views.TableView view = (Xceed.Wpf.DataGrid.Views.TableView)grid.View;

            this.readColumns(grid);
            mFixedColumnCount = view.FixedColumnCount;
            mAutoFilterMode = items.AutoFilterMode;
            this.readSorts(items);
            this.readGroups(items);
            this.readAutoFilters(items);

            this.serialize(context.Project); // force immediate serialization
            // After the fields are taken from the grid and serialized, string and fields agree, so
            // the flag is set and ApplyToGrid will not parse the string again.
            mIsDeserialized = true;
        }

        /// <summary>
        /// Reads column details from a grid.
        /// </summary>
        /// <param name="grid">
        /// The grid that has the values.
        /// </param>
        private void readColumns(FlatGrid grid)
        {
            // Walking VisibleColumns by index keeps the on-screen order, which is the order stored
            // in mColumns.
            mColumns.Clear();
            int colCount = grid.VisibleColumns.Count;
            for (int i = 0; i < colCount; i++)
            {
                ColumnBase col = grid.VisibleColumns[i];

                // assuming may not need to check Visible (since VisibleColumns excludes invisible ones), but safe
                if (col.Visible)
                {
                    // Plain columns are keyed by their FieldName and keep their width.
                    if (!ColumnHelper.IsCustomPropertyColumn(col))
                    {
                        mColumns.Add(new ColumnSettings { ColumnKey = col.FieldName, Width = col.Width });
                    }
                    else
                    {
                        // Custom property columns are stored under the shared key "_Custom" plus
                        // the id ColumnHelper extracts from the column, not under their FieldName.
                        ColumnSettings setup = new ColumnSettings();
                        setup.ColumnKey = "_Custom";
                        setup.CustomPropertyId = ColumnHelper.GetCustomPropertyId(col);
                        setup.Width = col.Width;
                        mColumns.Add(setup);
                    }
                }
            }
        }

        /// <summary>
        /// Reads sorting details from a grid.
        /// </summary>
        /// <param name="items">
        /// The collection view that has the values.
        /// </param>
        private void readSorts(DataGridCollectionView items)
        {
            // Sort descriptions are copied in order, so the primary sort stays first.
            mSorts.Clear();
            for (int i = 0; i < items.SortDescriptions.Count; i++)
            {
                SortDescription sort = items.SortDescriptions[i];
                mSorts.Add(new GridSortInfo(sort.PropertyName, sort.Direction));
            }
        }

        /// <summary>
        /// Reads grouping details from a grid.
        /// </summary>
        /// <param name="items">
        /// The collection view that has the values.
        /// </param>
        private void readGroups(DataGridCollectionView items)
        {
            mGroups.Clear();
            for (int i = 0; i < items.GroupDescriptions.Count; i++)
            {
                // The cast requires every group description on the view to be a
                // DataGridGroupDescription; only its PropertyName is kept, and applyGroups
                // rebuilds the description from the column.
                DataGridGroupDescription desc = (DataGridGroupDescription)items.GroupDescriptions[i];
                mGroups.Add(desc.PropertyName);
            }
        }

        /// <summary>
        /// Reads filter settings from a grid.
        /// </summary>
        /// <param name="items">
        /// The collection view that has the values.
        /// </param>
        private void readAutoFilters(DataGridCollectionView items)
        {
            mAutoFilters.Clear();
            foreach (string key in items.AutoFilterValues.Keys)
            {
                System.Collections.IList filterValues = items.AutoFilterValues[key];
                // Columns with no selected values are skipped, which matches applyFilters: it
                // clears every key and refills only the keys stored here.
                if (filterValues.Count > 0)
                {
                    // The values are copied into a separate array so that later changes to the
                    // grid's list do not alter the stored snapshot.
                    object[] values = new object[filterValues.Count];
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = filterValues[i];
                    }

                    mAutoFilters[key] = new GridAutoFilterInfo { Values = values };
                }
            }
        }

        /// <summary>
        /// Applies the settings to a grid.
        /// </summary>
        /// <param name="grid">
        /// The grid to apply the details to.
        /// </param>
        /// <param name="context">
        /// The application context.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="grid"/> is <see langword="null" />.
        /// - or -
        /// <paramref name="context"/> is <see langword="null" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// <para>
        /// <paramref name="context"/> does not have an active project.
        /// </para>
        /// </exception>
        internal void ApplyToGrid(FlatGrid grid, ApplicationContext context)
        {
            // This overload keeps the stored filter values; it is the same as passing
            // excludeFilters as false.
            this.ApplyToGrid(grid, context, false);
        }

        /// <summary>
        /// Applies the settings to a grid.
        /// </summary>
        /// <param name="grid">
        /// The grid to apply the details to.
        /// </param>
        /// <param name="context">
        /// The application context.
        /// </param>
        /// <param name="excludeFilters">
        /// <see langword="true"/> to exclude the filter values from the settings copy; otherwise
        /// <see langword="false"/> to include them.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="grid"/> is <see langword="null" />.
        /// - or -
        /// <paramref name="context"/> is <see langword="null" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// <para>
        /// <paramref name="context"/> does not have an active project.
        /// </para>
        /// </exception>
        internal void ApplyToGrid(FlatGrid grid, ApplicationContext context, bool excludeFilters)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (context.Project == null)
            {
                throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ContextMissingProject);
            }

            // Lazy parse: a setup loaded through ReadXml holds only the XML string until this
            // point; an empty or null string leaves the fields as they are.
            if (!mIsDeserialized && !String.IsNullOrEmpty(mSerializedData))
            {
                this.deserialize(context.Project);
            }

            DataGridCollectionView items = (DataGridCollectionView)grid.ItemsSource;
            Xceed.Wpf.DataGrid.Views.TableView view = (Xceed.Wpf.DataGrid.Views.TableView)grid.View;
            // Columns are rebuilt before grouping because applyGroups looks the grouped columns up
            // in grid.Columns by name.
            this.applyColumns(context.Project, grid);
            view.FixedColumnCount = mFixedColumnCount;
            this.applySorts(items);
            this.applyGroups(context.Project, grid, items);

            // Excluding filters still clears every existing filter value, so none survive from the
            // grid's previous state.
            if (excludeFilters == false)
            {
                this.applyFilters(items);
            }
            else
            {
                this.clearFilters(items);
            }

            // The flag is set only after every step has run; an exception in an earlier step
            // leaves it unchanged.
            grid.HasSetupApplied = true;
        }

        /// <summary>
        /// Applies column settings to a grid.
        /// </summary>
        /// <param name="project">
        /// The project.
        /// </param>
        /// <param name="grid">
        /// The grid to apply the details to.
        /// </param>
        private void applyColumns(Project project, FlatGrid grid)
        {
            // remove all the columns.
            for (int i = grid.Columns.Count - 1; i >= 0; i--)
            {
                // Removing from the end keeps the remaining indexes valid while the collection
                // shrinks.
                grid.Columns.RemoveAt(i);
            }

            // setup columns according to saved column data.
            ColumnHelper.AddSavedColumnsToGrid(grid, project, mColumns);
        }

        /// <summary>
        /// Applies sorting settings to a grid.
        /// </summary>
        /// <param name="items">
        /// The collection view to apply the details to.
        /// </param>
        private void applySorts(DataGridCollectionView items)
        {
            // The existing sorts are cleared first, so the stored sorts replace them rather than
            // merge with them.
            items.SortDescriptions.Clear();
            foreach (GridSortInfo sort in mSorts)
            {
                items.SortDescriptions.Add(new SortDescription(sort.Column, sort.Direction));
            }
        }

        /// <summary>
        /// Applies grouping settings to a grid.
        /// </summary>
        /// <param name="project">
        /// The project.
        /// </param>
        /// <param name="grid">
        /// The grid to apply the details to.
        /// </param>
        /// <param name="items">
        /// The collection view to apply the details to.
        /// </param>
        private void applyGroups(Project project, FlatGrid grid, DataGridCollectionView items)
        {
            items.GroupDescriptions.Clear();
            foreach (string group in mGroups)
            {
                // The indexer gives null when no column of that name is currently in the grid, for
                // example a grouped field that is hidden.
                ColumnBase col = grid.Columns[group];
                bool tempAddedColumn = false;

                try
                {
                    // if column is missing...
                    if (col == null)
                    {
                        // Custom property group names are resolved through the project's
                        // definitions; any other name is turned into a column directly.
                        if (ColumnHelper.IsCustomPropertyColumn(group))
                        {
                            col = ColumnHelper.EnsureColumn(
                                grid, project.CustomPropertyDefinitions.GetById(ColumnHelper.GetCustomPropertyId(group)));
                        }
                        else
                        {
                            col = ColumnHelper.EnsureColumn(grid, group);
                        }

                        // temporarily add the column so we can get the details
                        grid.Columns.Add(col);
                        tempAddedColumn = true;
                    }

                    // The column's own GroupDescription wins; otherwise a plain one on the
                    // property name is made, e.g. group "Status" with no description becomes a new
                    // DataGridGroupDescription("Status").
                    GroupDescription groupDesc = col.GroupDescription;
                    if (groupDesc == null)
                    {
                        groupDesc = new DataGridGroupDescription(group);
                    }

                    DataGridGroupDescription ddesc = groupDesc as DataGridGroupDescription;
                    // GroupConfiguration is taken from the column only when the description has
                    // none, so an existing configuration is kept.
                    if (ddesc != null && ddesc.GroupConfiguration == null)
                    {
                        ddesc.GroupConfiguration = col.GroupConfiguration;
                    }

                    items.GroupDescriptions.Add(groupDesc);
                }
                finally
                {
                    // ...until we can remove it.
                    if (tempAddedColumn)
                    {
                        // The finally block removes a temporarily added column even if reading its
                        // details or adding the description throws, so the grid keeps only the
                        // columns applyColumns set up.
                        grid.Columns.Remove(col);
                    }
                }
            }
        }

        /// <summary>
        /// Applies filter settings to a grid.
        /// </summary>
        /// <param name="items">
        /// The collection view to apply the details to.
        /// </param>
        private void applyFilters(DataGridCollectionView items)
        {
            // Every filter list the view exposes is cleared first, so columns without a stored
            // entry end up unfiltered; stored keys the view does not have are ignored.
            foreach (string key in items.AutoFilterValues.Keys)
            {
                System.Collections.IList itemsToFilter = items.AutoFilterValues[key];
                itemsToFilter.Clear();

                GridAutoFilterInfo info;
                if (mAutoFilters.TryGetValue(key, out info))
                {
                    foreach (object val in info.Values)
                    {
                        itemsToFilter.Add(val);
                    }
                }
            }
            // The mode is also written to the user setting FlatGrid_ToggleAutoFilterAndOr, so
            // applying a setup changes that stored preference as well.
            items.AutoFilterMode = mAutoFilterMode;
            Properties.Settings.Default.FlatGrid_ToggleAutoFilterAndOr = mAutoFilterMode;
        }

        /// <summary>
        /// Clears filter settings from a grid.
        /// </summary>
        /// <param name="items">
        /// The collection view to apply the details to.
        /// </param>
        private void clearFilters(DataGridCollectionView items)
        {
            foreach (string key in items.AutoFilterValues.Keys)
            {
                System.Collections.IList itemsToFilter = items.AutoFilterValues[key];
                itemsToFilter.Clear();
            }
            // Even when filter values are excluded, the saved And/Or mode is still applied and
            // stored in the user setting.
            items.AutoFilterMode = mAutoFilterMode;
            Properties.Settings.Default.FlatGrid_ToggleAutoFilterAndOr = mAutoFilterMode;
        }
        #region IXmlSerializable Members

        /// <summary>
        /// Serializes the fields into mSerializedData, in the shape deserialize reads back: one
        /// element with the filter mode and frozen-column count as attributes, holding the
        /// Columns, Sorts, Groups and AutoFilterColumns sections in that order.
        /// </summary>
        /// <param name="project">
        /// The project whose custom property definitions write the filter values of custom
        /// columns. May be <see langword="null" />; custom column filters are then left out.
        /// </param>
        private void serialize(Project project)
        {
            XmlSerializerNamespaces noNamespaces = new XmlSerializerNamespaces();
            noNamespaces.Add(String.Empty, String.Empty);
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.ConformanceLevel = ConformanceLevel.Fragment;

            using (StringWriter sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture))
            {
                using (XmlWriter writer = XmlWriter.Create(sw, settings))
                {
                    writer.WriteStartElement("GridSetup");
                    writer.WriteAttributeString("AutoFilterMode", mAutoFilterMode.ToString());
                    writer.WriteAttributeString("FixedColumnCount", XmlConvert.ToString(mFixedColumnCount));

                    XmlSerializer colSer = new XmlSerializer(typeof(ColumnSettings));
                    writer.WriteStartElement("Columns");
                    foreach (ColumnSettings column in mColumns)
                    {
                        colSer.Serialize(writer, column, noNamespaces);
                    }
                    writer.WriteEndElement();

                    XmlSerializer sortSer = new XmlSerializer(typeof(GridSortInfo));
                    writer.WriteStartElement("Sorts");
                    foreach (GridSortInfo sort in mSorts)
                    {
                        sortSer.Serialize(writer, sort, noNamespaces);
                    }
                    writer.WriteEndElement();

                    writer.WriteStartElement("Groups");
                    foreach (string group in mGroups)
                    {
                        writer.WriteElementString("Group", group);
                    }
                    writer.WriteEndElement();

                    writer.WriteStartElement("AutoFilterColumns");
                    foreach (KeyValuePair<string, GridAutoFilterInfo> autoFilter in mAutoFilters)
                    {
                        // The counterpart of deserializeAutoFilters: custom columns write through
                        // their definition, the others through their prototype; a key neither can
                        // write is left out.
                        Func<object, string> serializeMethod = null;
                        if (ColumnHelper.IsCustomPropertyColumn(autoFilter.Key))
                        {
                            CustomPropertyDefinition propertyDefinition;
                            if (project != null && project.CustomPropertyDefinitions.TryGetById(ColumnHelper.GetCustomPropertyId(autoFilter.Key), out propertyDefinition))
                            {
                                serializeMethod = propertyDefinition.SerializeValue;
                            }
                        }
                        else
                        {
                            ColumnPrototype prototype;
                            if (ColumnHelper.ColumnTable.TryGetValue(autoFilter.Key, out prototype))
                            {
                                serializeMethod = prototype.GetSerializedValue;
                            }
                        }

                        if (serializeMethod != null)
                        {
                            writer.WriteStartElement("AutoFilterColumn");
                            writer.WriteAttributeString("Key", autoFilter.Key);
                            writer.WriteStartElement("Values");
                            foreach (object value in autoFilter.Value.Values)
                            {
                                writer.WriteElementString("Value", serializeMethod(value));
                            }
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                }
                mSerializedData = sw.ToString();
            }
        }

        /// <summary>
        /// Deserializes saved data.
        /// </summary>
        /// <param name="project">
        /// The project.
        /// </param>
        /// <exception cref="FormatException">
        /// Error occurs when trying to parse serialized data.
        /// </exception>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        private void deserialize(Project project)
        {
            // CloseInput is false, so disposing the XmlReader leaves the StringReader to be
            // disposed by its own using block.
            using (StringReader sr = new StringReader(mSerializedData))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.CloseInput = false;
                using (XmlReader reader = XmlReader.Create(sr, settings))
                {
                    // Skips the declaration and any whitespace up to the root element, whose
                    // attributes hold the filter mode and the frozen-column count.
                    while (reader.NodeType != XmlNodeType.Element)
                    {
                        if (!reader.Read()) { break; }
                    }
                    // Enum.Parse and XmlConvert.ToInt32 throw when these attributes are missing or
                    // malformed; mIsDeserialized then stays false.
                    mAutoFilterMode = (Xceed.Wpf.DataGrid.AutoFilterMode)Enum.Parse(
                        typeof(Xceed.Wpf.DataGrid.AutoFilterMode), reader.GetAttribute("AutoFilterMode"));
                    mFixedColumnCount = XmlConvert.ToInt32(reader.GetAttribute("FixedColumnCount"));

                    // The sections are read in a fixed order, Columns, Sorts, Groups,
                    // AutoFilterColumns, because each helper moves on only forward from where the
                    // previous one left the reader.
                    this.deserializeColumns(reader);
                    this.deserializeSorts(reader);
                    this.deserializeGroups(reader);
                    this.deserializeAutoFilters(project, reader);
                }
            }

            mIsDeserialized = true;
        }

        /// <summary>
        /// Deserializes the column info data.
        /// </summary>
        /// <param name="reader">
        /// The xml reader.
        /// </param>
        private void deserializeColumns(XmlReader reader)
        {
            // Expects a Columns element with one ColumnSettings child per column, each read by
            // XmlSerializer.
            XmlSerializer colSer = new XmlSerializer(typeof(ColumnSettings));
            mColumns.Clear();

            reader.ReadToDescendant("Columns");
            using (XmlReader subReader = reader.ReadSubtree())
            {
                if (subReader.ReadToDescendant("ColumnSettings"))
                {
                    // Deserialize consumes a whole element and leaves the reader on the next node;
                    // if that node is already another ColumnSettings, the loop goes on without
                    // ReadToNextSibling, which would otherwise skip past it.
                    do
                    {
                        mColumns.Add((ColumnSettings)colSer.Deserialize(reader));
                    } while ((subReader.NodeType == XmlNodeType.Element && subReader.LocalName == "ColumnSettings") || subReader.ReadToNextSibling("ColumnSettings"));
                }
            }
        }

        /// <summary>
        /// Deserializes the sort info data.
        /// </summary>
        /// <param name="reader">
        /// The xml reader.
        /// </param>
        private void deserializeSorts(XmlReader reader)
        {
            // GridSortInfo elements hold Column and Direction as attributes; the loop condition
            // works the same way as in deserializeColumns.
            XmlSerializer sortSer = new XmlSerializer(typeof(GridSortInfo));
            mSorts.Clear();

            reader.ReadToNextSibling("Sorts");
            using (XmlReader subReader = reader.ReadSubtree())
            {
                if (subReader.ReadToDescendant("GridSortInfo"))
                {
                    do
                    {
                        mSorts.Add((GridSortInfo)sortSer.Deserialize(reader));
                    } while ((subReader.NodeType == XmlNodeType.Element && subReader.LocalName == "GridSortInfo") || subReader.ReadToNextSibling("GridSortInfo"));
                }
            }
        }

        /// <summary>
        /// Deserializes the grouping info data.
        /// </summary>
        /// <param name="reader">
        /// The xml reader.
        /// </param>
        private void deserializeGroups(XmlReader reader)
        {
            mGroups.Clear();

            // Each Group element holds a property name as text; ReadElementContentAsString moves
            // past the element, which is why the same loop condition is needed.
            reader.ReadToNextSibling("Groups");
            using (XmlReader subReader = reader.ReadSubtree())
            {
                if (subReader.ReadToDescendant("Group"))
                {
                    do
                    {
                        mGroups.Add(subReader.ReadElementContentAsString());
                    } while ((subReader.NodeType == XmlNodeType.Element && subReader.LocalName == "Group") || subReader.ReadToNextSibling("Group"));
                }
            }
        }

        /// <summary>
        /// Deserializes the filter info data.
        /// </summary>
        /// <param name="project">
        /// The project.
        /// </param>
        /// <param name="reader">
        /// The xml reader.
        /// </param>
        private void deserializeAutoFilters(Project project, XmlReader reader)
        {
            mAutoFilters.Clear();

            // Each AutoFilterColumn has a Key attribute and an optional Values element with Value
            // text children, which are converted back to typed values here.
            reader.ReadToNextSibling("AutoFilterColumns");
            if (reader.ReadToDescendant("AutoFilterColumn"))
            {
                do
                {
                    int columnDepth = reader.Depth;
                    string key = reader.GetAttribute("Key");

                    Func<Project, string, object> deserializeMethod = null;
                    // Custom property keys are converted through their definition; if the project
                    // no longer has that definition, deserializeMethod stays null and the column's
                    // filter is dropped.
                    if (ColumnHelper.IsCustomPropertyColumn(key))
                    {
                        long propDefId = ColumnHelper.GetCustomPropertyId(key);
                        CustomPropertyDefinition propertyDefinition;
                        if (project.CustomPropertyDefinitions.TryGetById(propDefId, out propertyDefinition))
                        {
                            // The lambda ignores its project argument; it only adapts
                            // DeserializeValue to the shared Func signature.
                            deserializeMethod = (p, value) => propertyDefinition.DeserializeValue(value);
                        }
                    }
                    else
                    {
                        ColumnPrototype prototype;
                        // Other keys need a prototype in ColumnHelper.ColumnTable; unknown keys
                        // are dropped the same way.
                        if (ColumnHelper.ColumnTable.TryGetValue(key, out prototype))
                        {
                            deserializeMethod = prototype.GetDeserializedValue;
                        }
                    }

                    if (deserializeMethod != null)
                    {
                        GridAutoFilterInfo info = new GridAutoFilterInfo();
                        // A missing Values element gives an empty array rather than null, so
                        // applyFilters can always enumerate Values.
                        if (reader.ReadToDescendant("Values"))
                        {
                            List<object> values = new List<object>();
                            if (reader.ReadToDescendant("Value"))
                            {
                                do
                                {
                                    values.Add(deserializeMethod(project, reader.ReadElementContentAsString()));
                                } while ((reader.NodeType == XmlNodeType.Element && reader.LocalName == "Value") || reader.ReadToNextSibling("Value"));
                            }
                            info.Values = values.ToArray();
                        }
                        else
                        {
                            info.Values = new object[0];
                        }
                        mAutoFilters[key] = info;
                    }
                    // Back up to this AutoFilterColumn's own level, so the next one is found as
                    // its sibling rather than searched for among the Values.
                    while (reader.Depth > columnDepth && reader.Read())
                    {
                    }
                } while (reader.ReadToNextSibling("AutoFilterColumn"));
            }
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            // Returning null is the usual result for IXmlSerializable.GetSchema.
            return null;
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Writes the Name attribute on the element the caller opened, then the stored XML as
            // raw content; the fields themselves are not read, so changes that were never
            // serialized are not written.
            writer.WriteAttributeString("Name", mName);
            writer.WriteRaw(mSerializedData);
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            // Reading through a subtree keeps this method inside the setup's own element.
            using (XmlReader subReader = reader.ReadSubtree())
            {
                while (subReader.NodeType != XmlNodeType.Element)
                {
                    if (!subReader.Read()) { break; }
                }
                mName = subReader.GetAttribute("Name");
                // The whole inner XML is stored unparsed and the flag is set to false; parsing
                // waits for ApplyToGrid.
                mSerializedData = subReader.ReadInnerXml();
                mIsDeserialized = false;
            }

            // Moves the caller's reader past the element that the disposed subtree reader leaves
            // it on, so the surrounding serializer resumes at the next node.
            reader.Read();
        }

        #endregion
        /// <summary>
        /// Holds one column's filter values as a fixed array; every path shown fills Values with an
        /// array, which is empty when nothing was stored.
        /// </summary>
        private class GridAutoFilterInfo
        {
            public object[] Values;
        }
    }
}
