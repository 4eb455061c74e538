/*
 * Keeps the borders and fill of the active table selection in step with a set of current values:
 * line style, width, colour and box mode, which the markup's lists, toggle buttons and colour
 * popups drive. Setting CurrentStyle binds two internal properties to either the whole table's
 * borders or the selected cells' borders, and their callbacks copy that choice into the read-only
 * ActiveBorderSelection and ActiveBackgroundSelection. Changes to the current values are written
 * to the selection by property-changed callbacks, and edge changes reported back by the selection
 * switch the mode to Custom. A nesting counter keeps these two directions from feeding each other.
 * Fill and colour commands are routed through a command table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Xpf.RichEdit;
using DevExpress.XtraRichEdit.API.Native;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Input;

using DocumentCommands = Ralbevio.LannoRex.Dna.UI.Commands.DocumentCommands;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal sealed partial class TableBordersEditor : UserControl, IWeakEventListener
    {
        #region Constants

        /// <summary>
        /// Width written to the inner lines by the Grid preset. It is also the second entry of most
        /// width lists.
        /// </summary>
        private const float InnerGridBorderSize = 10;
        /// <summary>
        /// Initial CurrentBorderSize. It is also the width preferred when a style has no remembered
        /// width and its list contains this value.
        /// </summary>
        private const float DefaultBorderSize = 20;

        #endregion // Constants

        #region Statics

        /// <summary>
        /// Allowed widths per line style, built on first use by ensureStyleSizes. Its keys are also
        /// the styles offered in the style list. A style missing here never appears there, and
        /// getStyleSizes gives it only DefaultBorderSize.
        /// </summary>
        private static Dictionary<TableBorderLineStyle, float[]> mStyleSizes;
        /// <summary>
        /// Static, so one map serves every editor for the life of the process. It holds the width
        /// last chosen per style, written only when the user changes the width while a selection is
        /// active, and it is read back when that style is picked again.
        /// </summary>
        private static Dictionary<TableBorderLineStyle, float> mLastSelectedSizes = new Dictionary<TableBorderLineStyle, float>();
        /// <summary>
        /// Same idea for colours. A style with no entry falls back to the default character text
        /// colour in GetLastSelectedBorderColor.
        /// </summary>
        private static Dictionary<TableBorderLineStyle, ColorInfo> mLastSelectedColors = new Dictionary<TableBorderLineStyle, ColorInfo>();

        /// <summary>
        /// Builds the table on the first call only. Later calls see the non-null field and return
        /// at once.
        /// </summary>
        private static void ensureStyleSizes()
        {
            if (mStyleSizes == null)
            {
                // Styles drawn with more than one line start higher or stop lower than single
                // lines. For example, Double and Triple skip 20, ThinThickSmallGap starts at 30,
                // and Wave allows only 15 and 30. These gaps drive the fallbacks in
                // GetLastSelectedBorderSize.
                mStyleSizes = new Dictionary<TableBorderLineStyle, float[]>()
				{
					{ TableBorderLineStyle.Single,					new float[] { 5, InnerGridBorderSize, 15, DefaultBorderSize, 30, 45, 60, 90, 120 } },
					{ TableBorderLineStyle.Dotted,					new float[] { 5, InnerGridBorderSize, 15, DefaultBorderSize, 30, 45, 60, 90, 120 } },
					{ TableBorderLineStyle.Dashed,					new float[] { 5, InnerGridBorderSize, 15, DefaultBorderSize, 30, 45, 60, 90, 120 } },
					{ TableBorderLineStyle.DotDash,					new float[] { 5, InnerGridBorderSize, 15, DefaultBorderSize, 30, 45, 60, 90, 120 } },
					{ TableBorderLineStyle.DotDotDash,				new float[] { 5, InnerGridBorderSize, 15, DefaultBorderSize, 30, 45, 60, 90, 120 } },
					{ TableBorderLineStyle.Double,					new float[] { 5, InnerGridBorderSize, 15, 30, 45, 60 } },
					{ TableBorderLineStyle.Triple,					new float[] { 5, InnerGridBorderSize, 15, 30, 45, 60 } },
					{ TableBorderLineStyle.ThinThickSmallGap,		new float[] { 30, 45, 60, 90, 120 } },

					{ TableBorderLineStyle.ThickThinSmallGap,		new float[] { 30, 45, 60, 90, 120 } },
					{ TableBorderLineStyle.ThinThickThinSmallGap,	new float[] { 30, 45, 60, 90, 120 } },

					{ TableBorderLineStyle.ThinThickMediumGap,		new float[] { 5, InnerGridBorderSize, 15, DefaultBorderSize, 30, 45, 60, 90, 120 } },
					{ TableBorderLineStyle.ThickThinMediumGap,		new float[] { 5, InnerGridBorderSize, 15, DefaultBorderSize, 30, 45, 60, 90, 120 } },
					{ TableBorderLineStyle.ThinThickThinMediumGap,	new float[] { 5, InnerGridBorderSize, 15, DefaultBorderSize, 30, 45, 60, 90 } },
					{ TableBorderLineStyle.ThinThickLargeGap,		new float[] { 5, InnerGridBorderSize, 15, DefaultBorderSize, 30, 45, 60, 90, 120 } },
					{ TableBorderLineStyle.ThickThinLargeGap,		new float[] { 5, InnerGridBorderSize, 15, DefaultBorderSize, 30, 45, 60, 90, 120 } },
					{ TableBorderLineStyle.ThinThickThinLargeGap,	new float[] { 5, InnerGridBorderSize, 15, DefaultBorderSize, 30, 45, 60, 90 } },
					{ TableBorderLineStyle.Wave,					new float[] { 15, 30 } },
					{ TableBorderLineStyle.ThreeDEmboss,			new float[] { 15, 30, 45, 60, 90, 120 } }
				};
            }
        }

        /// <summary>
        /// Returns the shared array itself rather than a copy. lstWidth uses it directly as its
        /// items, so callers must not modify it.
        /// </summary>
        private static float[] getStyleSizes(TableBorderLineStyle style)
        {
            ensureStyleSizes();
            float[] result;
            if (mStyleSizes.TryGetValue(style, out result))
                return result;
            // A style without an entry gets a one-entry list, so the width combo still has a value
            // it can hold.
            return new float[] { DefaultBorderSize };
        }

        /// <summary>
        /// Lists every style that has a width table, in a fixed order. The first entry is the
        /// fallback style used by the constructor and when a selection shows no visible line.
        /// </summary>
        private static TableBorderLineStyle[] getStyles()
        {
            ensureStyleSizes();
            TableBorderLineStyle[] result = new TableBorderLineStyle[mStyleSizes.Count];
            int resultIndex = 0;
            foreach (TableBorderLineStyle style in mStyleSizes.Keys)
                result[resultIndex++] = style;

            // Dictionary key order is unspecified. Sorting by the enum's numeric value gives the
            // list, and index 0, a stable meaning.
            Array.Sort(result, (x, y) => ((int)x).CompareTo((int)y));
            return result;
        }

        /// <summary>
        /// A read-only dependency property cannot be a binding target. The MultiBinding therefore
        /// lands on this writable internal property, and this callback copies its value through the
        /// private key, which in turn runs OnActiveBorderSelectionChanged.
        /// </summary>
        private static void OnInternalActiveBorderSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TableBordersEditor)d).SetValue(ActiveBorderSelectionPropertyKey, e.NewValue);
        }

        /// <summary>
        /// Same relay for the background target. That read-only property has no change callback, so
        /// the fill commands read it on demand.
        /// </summary>
        private static void OnInternalActiveBackgroundSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TableBordersEditor)d).SetValue(ActiveBackgroundSelectionPropertyKey, e.NewValue);
        }

        /// <summary>
        /// Runs when the edited table style changes. It rebinds the two internal properties so that
        /// each picks either the table-wide borders or the selection's borders, and it sets the
        /// apply flags from the shape of the selection.
        /// </summary>
        private static void OnCurrentStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TableBordersEditor editor = (TableBordersEditor)d;
            TableStyleInfo newValue = (TableStyleInfo)e.NewValue;
            // One stateless converter instance serves both bindings.
            ActiveSelectionConverter converter = new ActiveSelectionConverter();

            if (newValue != null)
            {
                // The third binding reads ApplyBordersToTable. Flipping that flag later re-runs
                // the converter and swaps ActiveBorderSelection between TableBorders and
                // SelectionStyle without rebinding.
                BindingOperations.SetBinding(editor, InternalActiveBorderSelectionProperty, new MultiBinding()
                {
                    Converter = converter,
                    Bindings = 
					{ 
						new Binding("TableBorders") { Source = e.NewValue },
						new Binding("SelectionStyle") { Source = e.NewValue },
						new Binding("ApplyBordersToTable") { Source = editor }
					}
                });
                BindingOperations.SetBinding(editor, InternalActiveBackgroundSelectionProperty, new MultiBinding()
                {
                    Converter = converter,
                    Bindings = 
					{ 
						new Binding("TableBorders") { Source = e.NewValue },
						new Binding("SelectionStyle") { Source = e.NewValue },
						new Binding("ApplyBackgroundToTable") { Source = editor }
					}
                });

                // A selection spanning several rows or columns makes the panel edit that cell
                // range. A single cell makes it edit the whole table. The bindings already exist
                // at this point, so a change in either flag re-runs the converter.
                if (newValue.SelectionStyle.IsMulticolumn || newValue.SelectionStyle.IsMultirow)
                {
                    editor.ApplyBordersToTable = editor.ApplyBackgroundToTable = false;
                }
                else
                {
                    editor.ApplyBordersToTable = editor.ApplyBackgroundToTable = true;
                }
            }
            else
            {
                // Clearing the bindings returns the internal properties to their null default.
                // Both active selections then become null, and the old border selection loses its
                // listeners.
                BindingOperations.ClearBinding(editor, InternalActiveBorderSelectionProperty);
                BindingOperations.ClearBinding(editor, InternalActiveBackgroundSelectionProperty);
                editor.ApplyBordersToTable = editor.ApplyBackgroundToTable = true;
            }
        }

        /// <summary>
        /// Moves the weak property-changed listeners from the old selection to the new one. It then
        /// loads the new selection's line style, width, colour and box mode into the current values
        /// so the controls show them.
        /// </summary>
        private static void OnActiveBorderSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TableBordersEditor editor = (TableBordersEditor)d;
            // Weak listeners let a selection object outlive or drop this editor without holding it
            // in memory.
            ITableBordersInfo oldValue = (ITableBordersInfo)e.OldValue;

            // Every edge property is listened to by name. A change to any one of them lands in
            // ReceiveWeakEvent.
            if (oldValue != null)
            {
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "LeftBorderSize");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "RightBorderSize");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "TopBorderSize");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "BottomBorderSize");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "InnerHorizontalBorderSize");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "InnerVerticalBorderSize");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "LeftBorderStyle");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "RightBorderStyle");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "TopBorderStyle");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "BottomBorderStyle");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "InnerHorizontalBorderStyle");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "InnerVerticalBorderStyle");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "LeftBorderColor");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "RightBorderColor");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "TopBorderColor");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "BottomBorderColor");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "InnerHorizontalBorderColor");
                PropertyChangedEventManager.RemoveListener(oldValue, editor, "InnerVerticalBorderColor");
            }

            ITableBordersInfo newValue = (ITableBordersInfo)e.NewValue;
            // A null new selection leaves the current values and toggle buttons as they were.
            if (newValue != null)
            {
                PropertyChangedEventManager.AddListener(newValue, editor, "LeftBorderSize");
                PropertyChangedEventManager.AddListener(newValue, editor, "RightBorderSize");
                PropertyChangedEventManager.AddListener(newValue, editor, "TopBorderSize");
                PropertyChangedEventManager.AddListener(newValue, editor, "BottomBorderSize");
                PropertyChangedEventManager.AddListener(newValue, editor, "InnerHorizontalBorderSize");
                PropertyChangedEventManager.AddListener(newValue, editor, "InnerVerticalBorderSize");
                PropertyChangedEventManager.AddListener(newValue, editor, "LeftBorderStyle");
                PropertyChangedEventManager.AddListener(newValue, editor, "RightBorderStyle");
                PropertyChangedEventManager.AddListener(newValue, editor, "TopBorderStyle");
                PropertyChangedEventManager.AddListener(newValue, editor, "BottomBorderStyle");
                PropertyChangedEventManager.AddListener(newValue, editor, "InnerHorizontalBorderStyle");
                PropertyChangedEventManager.AddListener(newValue, editor, "InnerVerticalBorderStyle");
                PropertyChangedEventManager.AddListener(newValue, editor, "LeftBorderColor");
                PropertyChangedEventManager.AddListener(newValue, editor, "RightBorderColor");
                PropertyChangedEventManager.AddListener(newValue, editor, "TopBorderColor");
                PropertyChangedEventManager.AddListener(newValue, editor, "BottomBorderColor");
                PropertyChangedEventManager.AddListener(newValue, editor, "InnerHorizontalBorderColor");
                PropertyChangedEventManager.AddListener(newValue, editor, "InnerVerticalBorderColor");

                BorderBoxMode currentBorderBoxMode = getSelectionBorderBoxMode(newValue);
                // Takes the first edge, in the order left, top, right, bottom, inner horizontal,
                // inner vertical, whose style is known and not None. A null value means the
                // covered cells disagree, so that edge is skipped. If every edge is None or mixed,
                // the first listed style is used.
                TableBorderLineStyle currentBorderStyle = newValue.LeftBorderStyle != null && newValue.LeftBorderStyle.Value != TableBorderLineStyle.None ? newValue.LeftBorderStyle.Value :
                                                          newValue.TopBorderStyle != null && newValue.TopBorderStyle.Value != TableBorderLineStyle.None ? newValue.TopBorderStyle.Value :
                                                          newValue.RightBorderStyle != null && newValue.RightBorderStyle.Value != TableBorderLineStyle.None ? newValue.RightBorderStyle.Value :
                                                          newValue.BottomBorderStyle != null && newValue.BottomBorderStyle.Value != TableBorderLineStyle.None ? newValue.BottomBorderStyle.Value :
                                                          newValue.InnerHorizontalBorderStyle != null && newValue.InnerHorizontalBorderStyle.Value != TableBorderLineStyle.None ? newValue.InnerHorizontalBorderStyle.Value :
                                                          newValue.InnerVerticalBorderStyle != null && newValue.InnerVerticalBorderStyle.Value != TableBorderLineStyle.None ? newValue.InnerVerticalBorderStyle.Value :
                                                          getStyles()[0];
                // Same scan for width, accepting only widths above zero. If none qualifies, it
                // falls back to the width remembered for the chosen style, for example 45 for a
                // ThinThickSmallGap that has never been chosen.
                float currentBorderSize = newValue.LeftBorderSize != null && newValue.LeftBorderSize.Value > 0 ? newValue.LeftBorderSize.Value :
                                          newValue.TopBorderSize != null && newValue.TopBorderSize.Value > 0 ? newValue.TopBorderSize.Value :
                                          newValue.RightBorderSize != null && newValue.RightBorderSize.Value > 0 ? newValue.RightBorderSize.Value :
                                          newValue.BottomBorderSize != null && newValue.BottomBorderSize.Value > 0 ? newValue.BottomBorderSize.Value :
                                          newValue.InnerHorizontalBorderSize != null && newValue.InnerHorizontalBorderSize.Value > 0 ? newValue.InnerHorizontalBorderSize.Value :
                                          newValue.InnerVerticalBorderSize != null && newValue.InnerVerticalBorderSize.Value > 0 ? newValue.InnerVerticalBorderSize.Value :
                                          GetLastSelectedBorderSize(currentBorderStyle);
                // Same scan for colour, skipping default(ColorInfo), which is the value the
                // edge-clearing code writes. If none qualifies, it falls back to the colour
                // remembered for the chosen style.
                ColorInfo currentBorderColor = newValue.LeftBorderColor != null && newValue.LeftBorderColor != default(ColorInfo) ? newValue.LeftBorderColor.Value :
                                               newValue.TopBorderColor != null && newValue.TopBorderColor != default(ColorInfo) ? newValue.TopBorderColor.Value :
                                               newValue.RightBorderColor != null && newValue.RightBorderColor != default(ColorInfo) ? newValue.RightBorderColor.Value :
                                               newValue.BottomBorderColor != null && newValue.BottomBorderColor != default(ColorInfo) ? newValue.BottomBorderColor.Value :
                                               newValue.InnerHorizontalBorderColor != null && newValue.InnerHorizontalBorderColor != default(ColorInfo) ? newValue.InnerHorizontalBorderColor.Value :
                                               newValue.InnerVerticalBorderColor != null && newValue.InnerVerticalBorderColor != default(ColorInfo) ? newValue.InnerVerticalBorderColor.Value :
                                               GetLastSelectedBorderColor(currentBorderStyle);

                try
                {
                    // With the guard up, all four current-value callbacks skip their writes.
                    // Loading the selection therefore does not push remembered widths or colours
                    // back onto it. The style callback is skipped entirely here, so the width
                    // list is refreshed directly.
                    editor.beginChangeBorderStyle();
                    editor.CurrentBorderStyle = currentBorderStyle;
                    editor.lstWidth.ItemsSource = getStyleSizes(currentBorderStyle);
                    editor.CurrentBorderColor = currentBorderColor;
                    editor.CurrentBorderSize = currentBorderSize;
                    editor.CurrentBorderBoxMode = currentBorderBoxMode;
                }
                finally
                {
                    // The finally block keeps the counter balanced even if a setter throws.
                    editor.endChangeBorderStyle();
                }
                // Button states are read from the edges themselves, not from the chosen current
                // values.
                editor.updateBorderButtons();
            }
        }

        /// <summary>
        /// Applies a box preset to the selection. Mode changes made under the guard write nothing.
        /// Custom has no case, so setting it, as ReceiveWeakEvent does, also writes nothing.
        /// </summary>
        private static void OnCurrentBorderBoxModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TableBordersEditor editor = (TableBordersEditor)d;
            ITableBordersInfo selection = editor.ActiveBorderSelection;
            if (selection != null && editor.mChangingBorderStyle == 0)
            {
                try
                {
                    // The guard stops the selection's own change notifications from switching the
                    // mode to Custom while the preset is being written.
                    editor.beginChangeBorderStyle();
                    switch ((BorderBoxMode)e.NewValue)
                    {
                        // Clears all six edges to style None, width 0 and the default colour. This
                        // is the same triple the toggle buttons write when switched off.
                        case BorderBoxMode.None:
                            selection.LeftBorderStyle = TableBorderLineStyle.None;
                            selection.LeftBorderSize = 0;
                            selection.LeftBorderColor = default(ColorInfo);

                            selection.TopBorderStyle = TableBorderLineStyle.None;
                            selection.TopBorderSize = 0;
                            selection.TopBorderColor = default(ColorInfo);

                            selection.RightBorderStyle = TableBorderLineStyle.None;
                            selection.RightBorderSize = 0;
                            selection.RightBorderColor = default(ColorInfo);

                            selection.BottomBorderStyle = TableBorderLineStyle.None;
                            selection.BottomBorderSize = 0;
                            selection.BottomBorderColor = default(ColorInfo);

                            selection.InnerHorizontalBorderStyle = TableBorderLineStyle.None;
                            selection.InnerHorizontalBorderSize = 0;
                            selection.InnerHorizontalBorderColor = default(ColorInfo);

                            selection.InnerVerticalBorderStyle = TableBorderLineStyle.None;
                            selection.InnerVerticalBorderSize = 0;
                            selection.InnerVerticalBorderColor = default(ColorInfo);
                            break;

                        // Every edge, inner ones included, gets the current style, width and
                        // colour.
                        case BorderBoxMode.All:
                            selection.LeftBorderStyle = editor.CurrentBorderStyle;
                            selection.LeftBorderSize = editor.CurrentBorderSize;
                            selection.LeftBorderColor = editor.CurrentBorderColor;

                            selection.TopBorderStyle = editor.CurrentBorderStyle;
                            selection.TopBorderSize = editor.CurrentBorderSize;
                            selection.TopBorderColor = editor.CurrentBorderColor;

                            selection.RightBorderStyle = editor.CurrentBorderStyle;
                            selection.RightBorderSize = editor.CurrentBorderSize;
                            selection.RightBorderColor = editor.CurrentBorderColor;

                            selection.BottomBorderStyle = editor.CurrentBorderStyle;
                            selection.BottomBorderSize = editor.CurrentBorderSize;
                            selection.BottomBorderColor = editor.CurrentBorderColor;

                            selection.InnerHorizontalBorderStyle = editor.CurrentBorderStyle;
                            selection.InnerHorizontalBorderSize = editor.CurrentBorderSize;
                            selection.InnerHorizontalBorderColor = editor.CurrentBorderColor;

                            selection.InnerVerticalBorderStyle = editor.CurrentBorderStyle;
                            selection.InnerVerticalBorderSize = editor.CurrentBorderSize;
                            selection.InnerVerticalBorderColor = editor.CurrentBorderColor;
                            break;

                        // Outer edges get the current line, and inner edges are cleared.
                        case BorderBoxMode.Box:
                            selection.LeftBorderStyle = editor.CurrentBorderStyle;
                            selection.LeftBorderSize = editor.CurrentBorderSize;
                            selection.LeftBorderColor = editor.CurrentBorderColor;

                            selection.TopBorderStyle = editor.CurrentBorderStyle;
                            selection.TopBorderSize = editor.CurrentBorderSize;
                            selection.TopBorderColor = editor.CurrentBorderColor;

                            selection.RightBorderStyle = editor.CurrentBorderStyle;
                            selection.RightBorderSize = editor.CurrentBorderSize;
                            selection.RightBorderColor = editor.CurrentBorderColor;

                            selection.BottomBorderStyle = editor.CurrentBorderStyle;
                            selection.BottomBorderSize = editor.CurrentBorderSize;
                            selection.BottomBorderColor = editor.CurrentBorderColor;

                            selection.InnerHorizontalBorderStyle = TableBorderLineStyle.None;
                            selection.InnerHorizontalBorderSize = 0;
                            selection.InnerHorizontalBorderColor = default(ColorInfo);

                            selection.InnerVerticalBorderStyle = TableBorderLineStyle.None;
                            selection.InnerVerticalBorderSize = 0;
                            selection.InnerVerticalBorderColor = default(ColorInfo);
                            break;

                        // Outer edges get the current line. Inner edges always become a Single
                        // line of InnerGridBorderSize in the current colour, whatever style is
                        // picked. For a multi-row or multi-column selection,
                        // getSelectionBorderBoxMode reads this back as Grid when the current style
                        // is Single at a width other than 10, as All when it is Single at 10, and
                        // as Custom for any other style.
                        case BorderBoxMode.Grid:
                            selection.LeftBorderStyle = editor.CurrentBorderStyle;
                            selection.LeftBorderSize = editor.CurrentBorderSize;
                            selection.LeftBorderColor = editor.CurrentBorderColor;

                            selection.TopBorderStyle = editor.CurrentBorderStyle;
                            selection.TopBorderSize = editor.CurrentBorderSize;
                            selection.TopBorderColor = editor.CurrentBorderColor;

                            selection.RightBorderStyle = editor.CurrentBorderStyle;
                            selection.RightBorderSize = editor.CurrentBorderSize;
                            selection.RightBorderColor = editor.CurrentBorderColor;

                            selection.BottomBorderStyle = editor.CurrentBorderStyle;
                            selection.BottomBorderSize = editor.CurrentBorderSize;
                            selection.BottomBorderColor = editor.CurrentBorderColor;

                            selection.InnerHorizontalBorderStyle = TableBorderLineStyle.Single;
                            selection.InnerHorizontalBorderSize = InnerGridBorderSize;
                            selection.InnerHorizontalBorderColor = editor.CurrentBorderColor;

                            selection.InnerVerticalBorderStyle = TableBorderLineStyle.Single;
                            selection.InnerVerticalBorderSize = InnerGridBorderSize;
                            selection.InnerVerticalBorderColor = editor.CurrentBorderColor;
                            break;
                    }
                }
                finally
                {
                    editor.endChangeBorderStyle();
                }
            }
        }

        /// <summary>
        /// Runs when the style list selection changes, through the two-way SelectedItem binding in
        /// the markup, and whenever code sets CurrentBorderStyle. Under the guard it does nothing
        /// at all.
        /// </summary>
        private static void OnCurrentBorderStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TableBordersEditor editor = (TableBordersEditor)d;
            ITableBordersInfo selection = editor.ActiveBorderSelection;
            TableBorderLineStyle newValue = (TableBorderLineStyle)e.NewValue;

            if (editor.mChangingBorderStyle == 0)
            {
                if (selection != null)
                {
                    try
                    {
                        editor.beginChangeBorderStyle();
                        // Custom has no case, so a hand-built set of edges keeps its lines. Only
                        // the width list and the recalled width and colour below still change.
                        switch (editor.CurrentBorderBoxMode)
                        {
                            // Picking a style while there are no borders turns on a box. The mode
                            // is set under the guard, so its own callback writes nothing, and the
                            // edges are written here instead.
                            case BorderBoxMode.None:
                                editor.CurrentBorderBoxMode = BorderBoxMode.Box;
                                selection.LeftBorderStyle = newValue;
                                selection.LeftBorderSize = editor.CurrentBorderSize;
                                selection.LeftBorderColor = editor.CurrentBorderColor;

                                selection.TopBorderStyle = newValue;
                                selection.TopBorderSize = editor.CurrentBorderSize;
                                selection.TopBorderColor = editor.CurrentBorderColor;

                                selection.RightBorderStyle = newValue;
                                selection.RightBorderSize = editor.CurrentBorderSize;
                                selection.RightBorderColor = editor.CurrentBorderColor;

                                selection.BottomBorderStyle = newValue;
                                selection.BottomBorderSize = editor.CurrentBorderSize;
                                selection.BottomBorderColor = editor.CurrentBorderColor;

                                selection.InnerHorizontalBorderStyle = TableBorderLineStyle.None;
                                selection.InnerHorizontalBorderSize = 0;
                                selection.InnerHorizontalBorderColor = default(ColorInfo);

                                selection.InnerVerticalBorderStyle = TableBorderLineStyle.None;
                                selection.InnerVerticalBorderSize = 0;
                                selection.InnerVerticalBorderColor = default(ColorInfo);
                                break;

                            // Only the styles change here. Widths and colours follow after the
                            // switch, if the remembered values for the new style differ.
                            case BorderBoxMode.All:
                                selection.LeftBorderStyle = newValue;
                                selection.TopBorderStyle = newValue;
                                selection.RightBorderStyle = newValue;
                                selection.BottomBorderStyle = newValue;
                                selection.InnerHorizontalBorderStyle = newValue;
                                selection.InnerVerticalBorderStyle = newValue;
                                break;

                            // Grid keeps its Single inner lines, so only the outer edges take the
                            // new style.
                            case BorderBoxMode.Grid:
                                selection.LeftBorderStyle = newValue;
                                selection.TopBorderStyle = newValue;
                                selection.RightBorderStyle = newValue;
                                selection.BottomBorderStyle = newValue;
                                break;

                            case BorderBoxMode.Box:
                                selection.LeftBorderStyle = newValue;
                                selection.TopBorderStyle = newValue;
                                selection.RightBorderStyle = newValue;
                                selection.BottomBorderStyle = newValue;
                                break;
                        }
                    }
                    finally
                    {
                        editor.endChangeBorderStyle();
                    }
                }
                // This runs after the guard is released, so the width and colour assignments go
                // through their own callbacks and reach the selection, but only when they differ
                // from the current values. Example: switching to Double with nothing remembered
                // sets the list to 5, 10, 15, 30, 45, 60 and moves CurrentBorderSize from 20 to
                // 10. In Box mode that writes 10 to the outer edges and records 10 for Double.
                editor.lstWidth.ItemsSource = getStyleSizes(newValue);
                editor.CurrentBorderSize = GetLastSelectedBorderSize(newValue);
                editor.CurrentBorderColor = GetLastSelectedBorderColor(newValue);
            }
        }

        /// <summary>
        /// Writes a new width to the edges the mode owns and remembers it for the current style.
        /// Grid leaves inner widths at InnerGridBorderSize. None and Custom write no edges but
        /// still record the width.
        /// </summary>
        private static void OnCurrentBorderSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TableBordersEditor editor = (TableBordersEditor)d;
            ITableBordersInfo selection = editor.ActiveBorderSelection;

            // With no selection, nothing is written or remembered.
            if (selection != null && editor.mChangingBorderStyle == 0)
            {
                try
                {
                    editor.beginChangeBorderStyle();
                    float newValue = (float)e.NewValue;
                    // This is the only place widths are remembered, so a width picked with no
                    // active selection is not recorded.
                    mLastSelectedSizes[editor.CurrentBorderStyle] = newValue;

                    switch (editor.CurrentBorderBoxMode)
                    {
                        case BorderBoxMode.All:
                            selection.LeftBorderSize = newValue;
                            selection.TopBorderSize = newValue;
                            selection.RightBorderSize = newValue;
                            selection.BottomBorderSize = newValue;
                            selection.InnerHorizontalBorderSize = newValue;
                            selection.InnerVerticalBorderSize = newValue;
                            break;

                        case BorderBoxMode.Box:
                        case BorderBoxMode.Grid:
                            selection.LeftBorderSize = newValue;
                            selection.TopBorderSize = newValue;
                            selection.RightBorderSize = newValue;
                            selection.BottomBorderSize = newValue;
                            break;
                    }
                }
                finally
                {
                    editor.endChangeBorderStyle();
                }
            }
        }

        /// <summary>
        /// Colour follows the same pattern as width, except that Grid also recolours the inner
        /// lines, matching how the Grid preset writes them.
        /// </summary>
        private static void OnCurrentBorderColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TableBordersEditor editor = (TableBordersEditor)d;
            ITableBordersInfo selection = editor.ActiveBorderSelection;

            if (selection != null && editor.mChangingBorderStyle == 0)
            {
                try
                {
                    editor.beginChangeBorderStyle();
                    ColorInfo newValue = (ColorInfo)e.NewValue;
                    // Recorded per style, so switching styles later restores this colour only when
                    // the same style is picked again.
                    mLastSelectedColors[editor.CurrentBorderStyle] = newValue;

                    switch (editor.CurrentBorderBoxMode)
                    {
                        case BorderBoxMode.All:
                        case BorderBoxMode.Grid:
                            selection.LeftBorderColor = newValue;
                            selection.TopBorderColor = newValue;
                            selection.RightBorderColor = newValue;
                            selection.BottomBorderColor = newValue;
                            selection.InnerHorizontalBorderColor = newValue;
                            selection.InnerVerticalBorderColor = newValue;
                            break;

                        case BorderBoxMode.Box:
                            selection.LeftBorderColor = newValue;
                            selection.TopBorderColor = newValue;
                            selection.RightBorderColor = newValue;
                            selection.BottomBorderColor = newValue;
                            break;
                    }
                }
                finally
                {
                    editor.endChangeBorderStyle();
                }
            }
        }

        /// <summary>
        /// Classifies a selection's edges as one of the presets or as Custom. All four outer edges
        /// must be known (non-null) and identical in width, style and colour. After that, the inner
        /// lines that exist for the selection's shape decide: both kinds for a multi-row,
        /// multi-column range, inner horizontal for several rows, inner vertical for several
        /// columns, and none for a single cell.
        /// </summary>
        private static BorderBoxMode getSelectionBorderBoxMode(ITableBordersInfo style)
        {
            if (style.TopBorderSize != null && style.BottomBorderSize != null &&
                style.LeftBorderSize != null && style.RightBorderSize != null &&
                style.TopBorderStyle != null && style.BottomBorderStyle != null &&
                style.LeftBorderStyle != null && style.RightBorderStyle != null &&
                style.TopBorderColor != null && style.BottomBorderColor != null &&
                style.LeftBorderColor != null && style.RightBorderColor != null &&
                style.TopBorderSize == style.RightBorderSize && style.RightBorderSize == style.BottomBorderSize && style.BottomBorderSize == style.LeftBorderSize &&
                style.TopBorderStyle == style.RightBorderStyle && style.RightBorderStyle == style.BottomBorderStyle && style.BottomBorderStyle == style.LeftBorderStyle &&
                style.TopBorderColor == style.RightBorderColor && style.RightBorderColor == style.BottomBorderColor && style.BottomBorderColor == style.LeftBorderColor)
            {
                // The nested checks below read .Value only on properties already tested for null.
                if (style.IsMultirow)
                {
                    if (style.IsMulticolumn)
                    {
                        if (style.InnerHorizontalBorderColor != null &&
                            style.InnerVerticalBorderSize != null &&
                            style.InnerVerticalBorderStyle != null &&
                            style.InnerHorizontalBorderColor != null &&
                            style.InnerHorizontalBorderSize != null &&
                            style.InnerHorizontalBorderStyle != null &&
                            style.InnerHorizontalBorderColor == style.InnerVerticalBorderColor &&
                            style.InnerHorizontalBorderSize == style.InnerVerticalBorderSize &&
                            style.InnerHorizontalBorderStyle == style.InnerVerticalBorderStyle)
                        {
                            // Outer and inner both empty gives None. Only the inner lines empty
                            // gives Box.
                            if (style.LeftBorderSize.Value == 0 && style.LeftBorderStyle.Value == TableBorderLineStyle.None &&
                                style.InnerVerticalBorderSize.Value == 0 && style.InnerVerticalBorderStyle.Value == TableBorderLineStyle.None) return BorderBoxMode.None;
                            if (style.InnerVerticalBorderSize.Value == 0 && style.InnerVerticalBorderStyle.Value == TableBorderLineStyle.None) return BorderBoxMode.Box;

                            // Inner lines matching the outer edges in style and colour give All
                            // when the widths also match, and Grid otherwise. Example: outer
                            // Single 20 with inner Single 10 gives Grid, while an inner Dotted
                            // line falls through to Custom.
                            if (style.InnerVerticalBorderStyle == style.LeftBorderStyle &&
                                style.InnerVerticalBorderColor == style.LeftBorderColor)
                            {
                                if (style.InnerVerticalBorderSize == style.LeftBorderSize) return BorderBoxMode.All;
                                return BorderBoxMode.Grid;
                            }
                        }
                    }
                    else
                    {
                        // Several rows in one column: only inner horizontal lines exist, so they
                        // alone are compared with the outer edges.
                        if (style.InnerHorizontalBorderColor != null &&
                            style.InnerHorizontalBorderSize != null &&
                            style.InnerHorizontalBorderStyle != null)
                        {
                            if (style.LeftBorderSize.Value == 0 && style.LeftBorderStyle.Value == TableBorderLineStyle.None &&
                                style.InnerHorizontalBorderSize.Value == 0 && style.InnerHorizontalBorderStyle.Value == TableBorderLineStyle.None) return BorderBoxMode.None;
                            if (style.InnerHorizontalBorderSize.Value == 0 && style.InnerHorizontalBorderStyle.Value == TableBorderLineStyle.None) return BorderBoxMode.Box;

                            if (style.InnerHorizontalBorderStyle == style.LeftBorderStyle &&
                                style.InnerHorizontalBorderColor == style.LeftBorderColor)
                            {
                                if (style.InnerHorizontalBorderSize == style.LeftBorderSize) return BorderBoxMode.All;
                                return BorderBoxMode.Grid;
                            }
                        }
                    }
                }
                else if (style.IsMulticolumn)
                {
                    // Several columns in one row: only inner vertical lines are compared.
                    if (style.InnerVerticalBorderColor != null &&
                        style.InnerVerticalBorderSize != null &&
                        style.InnerVerticalBorderStyle != null)
                    {
                        if (style.LeftBorderSize.Value == 0 && style.LeftBorderStyle.Value == TableBorderLineStyle.None &&
                            style.InnerVerticalBorderSize.Value == 0 && style.InnerVerticalBorderStyle.Value == TableBorderLineStyle.None) return BorderBoxMode.None;
                        if (style.InnerVerticalBorderSize.Value == 0 && style.InnerVerticalBorderStyle.Value == TableBorderLineStyle.None) return BorderBoxMode.Box;

                        if (style.InnerVerticalBorderStyle == style.LeftBorderStyle &&
                            style.InnerVerticalBorderColor == style.LeftBorderColor)
                        {
                            if (style.InnerVerticalBorderSize == style.LeftBorderSize) return BorderBoxMode.All;
                            return BorderBoxMode.Grid;
                        }
                    }
                }
                else
                {
                    // A single cell has no inner lines, so it is either empty or a box.
                    if (style.LeftBorderSize.Value == 0 && style.LeftBorderStyle.Value == TableBorderLineStyle.None) return BorderBoxMode.None;
                    return BorderBoxMode.Box;
                }
            }
            // Mixed or unknown outer edges, or inner lines that fit no preset, end here. The
            // toggle buttons then show each edge on its own.
            return BorderBoxMode.Custom;
        }

        #endregion // Statics

        #region Members

        /// <summary>
        /// Nesting depth of writes made by this editor itself. While it is above zero, the
        /// current-value callbacks skip writing to the selection and ReceiveWeakEvent leaves the
        /// mode alone. This stops each write from echoing back as a user edit.
        /// </summary>
        private int mChangingBorderStyle;
        /// <summary>
        /// Built once by InitializeCommands. The command bindings forward CanExecute and Executed
        /// to it.
        /// </summary>
        private CommandTunneler mCommandHandler;

        #endregion // Members

        #region Construction

        /// <summary>
        /// Order matters here. The lists need their items before CurrentBorderStyle is set. That
        /// assignment always fires OnCurrentBorderStyleChanged, because the default Undefined is
        /// not among the listed styles. With no selection yet, that call only fills the width list
        /// and loads the remembered width and colour.
        /// </summary>
        public TableBordersEditor()
        {
            InitializeComponent();
            FocusHelper.SetInitialElement(this, this.rdoNoBorder);
            InitializeCommands();
            this.lstStyles.ItemsSource = getStyles();
            this.CurrentBorderStyle = getStyles()[0];
        }

        #endregion // Construction

        #region Methods

        /// <summary>
        /// Calls nest. Each one must be paired with endChangeBorderStyle, which the callers do in
        /// finally blocks.
        /// </summary>
        private void beginChangeBorderStyle()
        {
            this.mChangingBorderStyle++;
        }

        private void endChangeBorderStyle()
        {
            // The counter never drops below zero, so an unmatched end call cannot make it
            // negative.
            if (this.mChangingBorderStyle > 0)
                this.mChangingBorderStyle--;
        }

        #endregion // Methods

        #region Properties

        /// <summary>
        /// The style being edited. Its TableBorders and SelectionStyle are the two candidate
        /// targets that OnCurrentStyleChanged chooses between.
        /// </summary>
        public static readonly DependencyProperty CurrentStyleProperty = DependencyProperty.Register("CurrentStyle", typeof(TableStyleInfo), typeof(TableBordersEditor), new FrameworkPropertyMetadata(null, OnCurrentStyleChanged));
        public TableStyleInfo CurrentStyle
        {
            get { return (TableStyleInfo)this.GetValue(TableBordersEditor.CurrentStyleProperty); }
            set { this.SetValue(TableBordersEditor.CurrentStyleProperty, value); }
        }

        /// <summary>
        /// Read-only to outside code. Only the relay from InternalActiveBorderSelectionProperty
        /// sets it.
        /// </summary>
        private static readonly DependencyPropertyKey ActiveBorderSelectionPropertyKey = DependencyProperty.RegisterReadOnly("ActiveBorderSelection", typeof(ITableBordersInfo), typeof(TableBordersEditor), new FrameworkPropertyMetadata(null, OnActiveBorderSelectionChanged));
        public static DependencyProperty ActiveBorderSelectionProperty = ActiveBorderSelectionPropertyKey.DependencyProperty;
        public ITableBordersInfo ActiveBorderSelection
        {
            get { return (ITableBordersInfo)this.GetValue(TableBordersEditor.ActiveBorderSelectionProperty); }
            private set { this.SetValue(TableBordersEditor.ActiveBorderSelectionPropertyKey, value); }
        }

        /// <summary>
        /// Target of the fill commands. Unlike the border property, it has no callback, so no
        /// listeners are attached to it.
        /// </summary>
        private static readonly DependencyPropertyKey ActiveBackgroundSelectionPropertyKey = DependencyProperty.RegisterReadOnly("ActiveBackgroundSelection", typeof(ITableBordersInfo), typeof(TableBordersEditor), new FrameworkPropertyMetadata(null));
        public static DependencyProperty ActiveBackgroundSelectionProperty = ActiveBackgroundSelectionPropertyKey.DependencyProperty;
        public ITableBordersInfo ActiveBackgroundSelection
        {
            get { return (ITableBordersInfo)this.GetValue(TableBordersEditor.ActiveBackgroundSelectionProperty); }
            private set { this.SetValue(TableBordersEditor.ActiveBackgroundSelectionPropertyKey, value); }
        }

        /// <summary>
        /// True sends border edits to the table's borders, false to the selected cells.
        /// OnCurrentStyleChanged overwrites it whenever the style changes.
        /// </summary>
        public static readonly DependencyProperty ApplyBordersToTableProperty = DependencyProperty.Register("ApplyBordersToTable", typeof(bool), typeof(TableBordersEditor), new FrameworkPropertyMetadata(false));
        public bool ApplyBordersToTable
        {
            get { return (bool)this.GetValue(TableBordersEditor.ApplyBordersToTableProperty); }
            set { this.SetValue(TableBordersEditor.ApplyBordersToTableProperty, value); }
        }

        public static readonly DependencyProperty ApplyBackgroundToTableProperty = DependencyProperty.Register("ApplyBackgroundToTable", typeof(bool), typeof(TableBordersEditor), new FrameworkPropertyMetadata(false));
        public bool ApplyBackgroundToTable
        {
            get { return (bool)this.GetValue(TableBordersEditor.ApplyBackgroundToTableProperty); }
            set { this.SetValue(TableBordersEditor.ApplyBackgroundToTableProperty, value); }
        }

        /// <summary>
        /// Binding target only. Its callback copies the value into ActiveBorderSelection.
        /// </summary>
        public static DependencyProperty InternalActiveBorderSelectionProperty = DependencyProperty.Register("InternalActiveBorderSelection", typeof(ITableBordersInfo), typeof(TableBordersEditor), new FrameworkPropertyMetadata(null, OnInternalActiveBorderSelectionChanged));

        public static DependencyProperty InternalActiveBackgroundSelectionProperty = DependencyProperty.Register("InternalActiveBackgroundSelection", typeof(ITableBordersInfo), typeof(TableBordersEditor), new FrameworkPropertyMetadata(null, OnInternalActiveBackgroundSelectionChanged));

        /// <summary>
        /// Defaults to None, so a fresh editor treats the state as borderless until
        /// OnActiveBorderSelectionChanged loads a selection's real mode.
        /// </summary>
        public static DependencyProperty CurrentBorderBoxModeProperty = DependencyProperty.Register("CurrentBorderBoxMode", typeof(BorderBoxMode), typeof(TableBordersEditor), new FrameworkPropertyMetadata(BorderBoxMode.None, OnCurrentBorderBoxModeChanged));
        public BorderBoxMode CurrentBorderBoxMode
        {
            get { return (BorderBoxMode)this.GetValue(TableBordersEditor.CurrentBorderBoxModeProperty); }
            set { this.SetValue(TableBordersEditor.CurrentBorderBoxModeProperty, value); }
        }

        /// <summary>
        /// The default Undefined lies outside the styles list, which guarantees that the
        /// constructor's first assignment raises a change.
        /// </summary>
        public static DependencyProperty CurrentBorderStyleProperty = DependencyProperty.Register("CurrentBorderStyle", typeof(TableBorderLineStyle), typeof(TableBordersEditor), new FrameworkPropertyMetadata(TableBorderLineStyle.Undefined, OnCurrentBorderStyleChanged));
        public TableBorderLineStyle CurrentBorderStyle
        {
            get { return (TableBorderLineStyle)this.GetValue(TableBordersEditor.CurrentBorderStyleProperty); }
            set { this.SetValue(TableBordersEditor.CurrentBorderStyleProperty, value); }
        }

        /// <summary>
        /// Bound two-way to lstWidth's SelectedItem in the markup, so choosing a width runs
        /// OnCurrentBorderSizeChanged.
        /// </summary>
        public static DependencyProperty CurrentBorderSizeProperty = DependencyProperty.Register("CurrentBorderSize", typeof(float), typeof(TableBordersEditor), new FrameworkPropertyMetadata(DefaultBorderSize, OnCurrentBorderSizeChanged));
        public float CurrentBorderSize
        {
            get { return (float)this.GetValue(TableBordersEditor.CurrentBorderSizeProperty); }
            set { this.SetValue(TableBordersEditor.CurrentBorderSizeProperty, value); }
        }

        /// <summary>
        /// Starts from the default character text colour, the same value the automatic colour
        /// command sets.
        /// </summary>
        public static DependencyProperty CurrentBorderColorProperty = DependencyProperty.Register("CurrentBorderColor", typeof(ColorInfo), typeof(TableBordersEditor), new FrameworkPropertyMetadata(CharacterStyleInfo.Default.TextColor, OnCurrentBorderColorChanged));
        public ColorInfo CurrentBorderColor
        {
            get { return (ColorInfo)this.GetValue(TableBordersEditor.CurrentBorderColorProperty); }
            set { this.SetValue(TableBordersEditor.CurrentBorderColorProperty, value); }
        }

        /// <summary>
        /// Returns the remembered width for the style if there is one. Otherwise, styles with two
        /// or three parallel lines and a gap prefer the first width of at least 40, for example 45
        /// from 30, 45, 60, 90, 120. Other styles prefer DefaultBorderSize if it is listed, else
        /// the second entry when it is below 40, else the first. So Double gets 10, Wave gets 30
        /// and ThreeDEmboss gets 30.
        /// </summary>
        internal static float GetLastSelectedBorderSize(TableBorderLineStyle style)
        {
            float result;
            if (!mLastSelectedSizes.TryGetValue(style, out result))
            {
                if ((style == TableBorderLineStyle.ThinThickSmallGap || style == TableBorderLineStyle.ThickThinSmallGap || style == TableBorderLineStyle.ThinThickThinSmallGap || style == TableBorderLineStyle.ThinThickMediumGap || style == TableBorderLineStyle.ThickThinMediumGap || style == TableBorderLineStyle.ThinThickThinMediumGap || style == TableBorderLineStyle.ThinThickLargeGap || style == TableBorderLineStyle.ThickThinLargeGap || style == TableBorderLineStyle.ThinThickThinLargeGap))
                {
                    // If no width reaches 40, the first entry stays as the result.
                    var sizes = getStyleSizes(style);
                    result = sizes[0];
                    for (int i = 0; i < sizes.Length; i++)
                    {
                        if (sizes[i] >= 40)
                        {
                            result = sizes[i];
                            break;
                        }
                    }
                }
                else
                {
                    result = DefaultBorderSize;
                    List<float> sizes = new List<float>(getStyleSizes(style));
                    // A style without a width table gets the one-entry list holding
                    // DefaultBorderSize, so it keeps 20.
                    if (!sizes.Contains(result))
                    {
                        if (sizes.Count > 1 && sizes[1] < 40)
                        {
                            result = sizes[1];
                        }
                        else
                        {
                            result = sizes[0];
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the remembered colour for the style, or else the default character text colour.
        /// </summary>
        internal static ColorInfo GetLastSelectedBorderColor(TableBorderLineStyle style)
        {
            ColorInfo result;
            if (!mLastSelectedColors.TryGetValue(style, out result))
                result = CharacterStyleInfo.Default.TextColor.Value;
            return result;
        }

        #endregion // Properties

        #region Events

        /// <summary>
        /// Click fires after the ToggleButton has flipped IsChecked, so the new state decides
        /// whether the edge gets the current line or is cleared. No guard is raised, so a change
        /// reported by the selection reaches ReceiveWeakEvent, which switches the mode to Custom
        /// and refreshes the buttons.
        /// </summary>
        private void btnTop_Click(object sender, RoutedEventArgs e)
        {
            ITableBordersInfo selection = this.ActiveBorderSelection;
            if (selection != null)
            {
                // A null (indeterminate) state counts as off.
                if (this.btnTop.IsChecked ?? false)
                {
                    selection.TopBorderStyle = this.CurrentBorderStyle;
                    selection.TopBorderSize = this.CurrentBorderSize;
                    selection.TopBorderColor = this.CurrentBorderColor;
                }
                else
                {
                    selection.TopBorderStyle = TableBorderLineStyle.None;
                    selection.TopBorderSize = 0;
                    selection.TopBorderColor = default(ColorInfo);
                }
            }
        }

        /// <summary>
        /// Same as the top edge, for the bottom edge.
        /// </summary>
        private void btnBottom_Click(object sender, RoutedEventArgs e)
        {
            ITableBordersInfo selection = this.ActiveBorderSelection;
            if (selection != null)
            {
                if (this.btnBottom.IsChecked ?? false)
                {
                    selection.BottomBorderStyle = this.CurrentBorderStyle;
                    selection.BottomBorderSize = this.CurrentBorderSize;
                    selection.BottomBorderColor = this.CurrentBorderColor;
                }
                else
                {
                    selection.BottomBorderStyle = TableBorderLineStyle.None;
                    selection.BottomBorderSize = 0;
                    selection.BottomBorderColor = default(ColorInfo);
                }
            }
        }

        /// <summary>
        /// Same as the top edge, for the left edge.
        /// </summary>
        private void btnLeft_Click(object sender, RoutedEventArgs e)
        {
            ITableBordersInfo selection = this.ActiveBorderSelection;
            if (selection != null)
            {
                if (this.btnLeft.IsChecked ?? false)
                {
                    selection.LeftBorderStyle = this.CurrentBorderStyle;
                    selection.LeftBorderSize = this.CurrentBorderSize;
                    selection.LeftBorderColor = this.CurrentBorderColor;
                }
                else
                {
                    selection.LeftBorderStyle = TableBorderLineStyle.None;
                    selection.LeftBorderSize = 0;
                    selection.LeftBorderColor = default(ColorInfo);
                }
            }
        }

        /// <summary>
        /// Same as the top edge, for the right edge.
        /// </summary>
        private void btnRight_Click(object sender, RoutedEventArgs e)
        {
            ITableBordersInfo selection = this.ActiveBorderSelection;
            if (selection != null)
            {
                if (this.btnRight.IsChecked ?? false)
                {
                    selection.RightBorderStyle = this.CurrentBorderStyle;
                    selection.RightBorderSize = this.CurrentBorderSize;
                    selection.RightBorderColor = this.CurrentBorderColor;
                }
                else
                {
                    selection.RightBorderStyle = TableBorderLineStyle.None;
                    selection.RightBorderSize = 0;
                    selection.RightBorderColor = default(ColorInfo);
                }
            }
        }

        /// <summary>
        /// Inner horizontal lines take the current width here, unlike the Grid preset, which fixes
        /// them at InnerGridBorderSize.
        /// </summary>
        private void btnInsideHorizontal_Click(object sender, RoutedEventArgs e)
        {
            ITableBordersInfo selection = this.ActiveBorderSelection;
            if (selection != null)
            {
                if (this.btnInsideHorizontal.IsChecked ?? false)
                {
                    selection.InnerHorizontalBorderStyle = this.CurrentBorderStyle;
                    selection.InnerHorizontalBorderSize = this.CurrentBorderSize;
                    selection.InnerHorizontalBorderColor = this.CurrentBorderColor;
                }
                else
                {
                    selection.InnerHorizontalBorderStyle = TableBorderLineStyle.None;
                    selection.InnerHorizontalBorderSize = 0;
                    selection.InnerHorizontalBorderColor = default(ColorInfo);
                }
            }
        }

        /// <summary>
        /// Same as the inner horizontal toggle, for the inner vertical lines.
        /// </summary>
        private void btnInsideVertical_Click(object sender, RoutedEventArgs e)
        {
            ITableBordersInfo selection = this.ActiveBorderSelection;
            if (selection != null)
            {
                if (this.btnInsideVertical.IsChecked ?? false)
                {
                    selection.InnerVerticalBorderStyle = this.CurrentBorderStyle;
                    selection.InnerVerticalBorderSize = this.CurrentBorderSize;
                    selection.InnerVerticalBorderColor = this.CurrentBorderColor;
                }
                else
                {
                    selection.InnerVerticalBorderStyle = TableBorderLineStyle.None;
                    selection.InnerVerticalBorderSize = 0;
                    selection.InnerVerticalBorderColor = default(ColorInfo);
                }
            }
        }

        /// <summary>
        /// An edge shows as on only when its width is known and above zero and its style is known
        /// and not None. Mixed (null) values show as off.
        /// </summary>
        private void updateBorderButtons()
        {
            ITableBordersInfo selection = this.ActiveBorderSelection;
            if (selection != null)
            {
                this.btnTop.IsChecked = selection.TopBorderSize != null && selection.TopBorderSize.Value > 0 && selection.TopBorderStyle != null && selection.TopBorderStyle.Value != TableBorderLineStyle.None;
                this.btnBottom.IsChecked = selection.BottomBorderSize != null && selection.BottomBorderSize.Value > 0 && selection.BottomBorderStyle != null && selection.BottomBorderStyle.Value != TableBorderLineStyle.None;
                this.btnLeft.IsChecked = selection.LeftBorderSize != null && selection.LeftBorderSize.Value > 0 && selection.LeftBorderStyle != null && selection.LeftBorderStyle.Value != TableBorderLineStyle.None;
                this.btnRight.IsChecked = selection.RightBorderSize != null && selection.RightBorderSize.Value > 0 && selection.RightBorderStyle != null && selection.RightBorderStyle.Value != TableBorderLineStyle.None;
                this.btnInsideHorizontal.IsChecked = selection.InnerHorizontalBorderSize != null && selection.InnerHorizontalBorderSize.Value > 0 && selection.InnerHorizontalBorderStyle != null && selection.InnerHorizontalBorderStyle.Value != TableBorderLineStyle.None;
                this.btnInsideVertical.IsChecked = selection.InnerVerticalBorderSize != null && selection.InnerVerticalBorderSize.Value > 0 && selection.InnerVerticalBorderStyle != null && selection.InnerVerticalBorderStyle.Value != TableBorderLineStyle.None;
            }
        }

        #endregion // Events

        #region Commands

        /// <summary>
        /// Registers the two fill commands and three colour-picker commands with their can and
        /// execute callbacks. In this panel, the text colour commands set the border colour. Each
        /// command gets a CommandBinding on this control, so commands routed through it reach the
        /// table.
        /// </summary>
        private void InitializeCommands()
        {
            CommandTable commandTable = new CommandTable();
            commandTable.AddCommand(DocumentCommands.SetSpecificBackgroundColor, new CommandCallback(canSetSpecificBackgroundColor), new CommandCallback(executeSetSpecificBackgroundColor));
            commandTable.AddCommand(DocumentCommands.SetBlankBackgroundColor, new CommandCallback(canSetBlankBackgroundColor), new CommandCallback(executeSetBlankBackgroundColor));
            commandTable.AddCommand(DocumentCommands.ChooseBackgroundColor, new CommandCallback(canChooseBackgroundColor), new CommandCallback(executeChooseBackgroundColor));
            commandTable.AddCommand(DocumentCommands.SetSpecificTextColor, new CommandCallback(canSetSpecificTextColor), new CommandCallback(executeSetSpecificTextColor));
            commandTable.AddCommand(DocumentCommands.SetAutomaticTextColor, new CommandCallback(canSetAutomaticTextColor), new CommandCallback(executeSetAutomaticTextColor));
            commandTable.AddCommand(DocumentCommands.ChooseTextColor, new CommandCallback(canChooseTextColor), new CommandCallback(executeChooseTextColor));

            foreach (ICommand command in commandTable.HandledCommands)
                this.CommandBindings.Add(new CommandBinding(command, command_Executed, command_CanExecute));

            this.mCommandHandler = new CommandTunneler(commandTable, null);
        }

        private void command_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            this.mCommandHandler.ProcessCanExecute(e);
        }

        private void command_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.mCommandHandler.ProcessExecute(e);
        }

        /// <summary>
        /// Besides saying whether the command can run, this reports the selection's fill back to
        /// the caller. It gives a brush for a real colour, and null when the fill equals
        /// DefaultTableFillColorInfo, which this panel treats as no fill.
        /// </summary>
        private bool canSetSpecificBackgroundColor(ICommand command, object parameter)
        {
            BrushValueCommandParameter brushParameter = parameter as BrushValueCommandParameter;
            if (brushParameter != null && this.ActiveBackgroundSelection != null)
            {
                if (this.ActiveBackgroundSelection.BackgroundColor != null && this.ActiveBackgroundSelection.BackgroundColor.Value != CharacterStyleInfo.DefaultTableFillColorInfo)
                    brushParameter.UpdatedValue = new SolidColorBrush(DocumentUtility.ToMediaColor(this.ActiveBackgroundSelection.BackgroundColor.Value));
                else
                    brushParameter.UpdatedValue = null;
                brushParameter.Handled = true;
            }
            // Enabled only while a background selection exists.
            return this.ActiveBackgroundSelection != null;
        }

        private bool executeSetSpecificBackgroundColor(ICommand command, object parameter)
        {
            // The popup closes on every call, even for actions that change nothing.
            this.btnBackgroundColor.IsPopupOpen = false;
            BrushValueCommandParameter brushParameter = parameter as BrushValueCommandParameter;
            if (brushParameter == null || this.ActiveBackgroundSelection == null)
                return false;

            // Only a commit writes the fill. Other actions return false and leave it unchanged.
            if (brushParameter.Action == ValueCommandParameterAction.Commit)
            {
                SolidColorBrush brush = brushParameter.Value as SolidColorBrush;
                if (brush == null)
                    return false;

                this.ActiveBackgroundSelection.BackgroundColor = DocumentUtility.ToColorInfo(brush.Color);
                DocumentUtility.UpdateBackgroundColorBrush(brush, false);
                brushParameter.Handled = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the blank-fill item when the fill equals DefaultTableFillColorInfo, and leaves it
        /// indeterminate when the fill is mixed (null).
        /// </summary>
        private bool canSetBlankBackgroundColor(ICommand command, object parameter)
        {
            if (this.ActiveBackgroundSelection != null)
            {
                ICheckableCommandParameter checkableParameter = parameter as ICheckableCommandParameter;
                if (checkableParameter != null)
                {
                    if (this.ActiveBackgroundSelection.BackgroundColor != null)
                        checkableParameter.IsChecked = this.ActiveBackgroundSelection.BackgroundColor.Value == CharacterStyleInfo.DefaultTableFillColorInfo;
                    else
                        checkableParameter.IsChecked = null;
                    checkableParameter.Handled = true;
                }
            }
            return this.ActiveBackgroundSelection != null;
        }

        /// <summary>
        /// Stores DefaultTableFillColorInfo as the fill and marks the blank item as checked.
        /// </summary>
        private bool executeSetBlankBackgroundColor(ICommand command, object parameter)
        {
            if (this.ActiveBackgroundSelection == null)
                return false;

            this.ActiveBackgroundSelection.BackgroundColor = CharacterStyleInfo.DefaultTableFillColorInfo;
            ICheckableCommandParameter checkableParameter = parameter as ICheckableCommandParameter;
            if (checkableParameter != null)
            {
                checkableParameter.IsChecked = true;
                checkableParameter.Handled = true;
            }
            DocumentUtility.UpdateBackgroundColorBrush(null, false);
            return true;
        }

        private bool canChooseBackgroundColor(ICommand command, object parameter)
        {
            return this.ActiveBackgroundSelection != null;
        }

        private bool executeChooseBackgroundColor(ICommand command, object parameter)
        {
            if (this.ActiveBackgroundSelection == null)
                return false;

            // Modal dialog owned by the window that hosts this control.
            ColorPickerDialog dialog = new ColorPickerDialog();
            dialog.Owner = Window.GetWindow(this);

            // A mixed fill (null) is treated as no fill. No fill is then shown in the dialog as
            // ColorInfo(255, 255, 255, 255).
            ColorInfo initialColor = this.ActiveBackgroundSelection.BackgroundColor ?? CharacterStyleInfo.DefaultTableFillColorInfo;
            if (initialColor == CharacterStyleInfo.DefaultTableFillColorInfo)
                initialColor = new ColorInfo(255, 255, 255, 255);
            dialog.InitialColor = dialog.Color = DocumentUtility.ToMediaColor(initialColor);

            if (dialog.ShowDialog() == true)
            {
                ColorInfo selectedColor = DocumentUtility.ToColorInfo(dialog.Color);
                // The reverse mapping: picking that same value stores no fill, so a round trip
                // through the dialog never turns no fill into a stored colour.
                if (selectedColor == new ColorInfo(255, 255, 255, 255))
                    selectedColor = CharacterStyleInfo.DefaultTableFillColorInfo;
                this.ActiveBackgroundSelection.BackgroundColor = selectedColor;
                DocumentUtility.UpdateBackgroundColorBrush(new SolidColorBrush(dialog.Color), true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The text colour commands act on CurrentBorderColor here, and this reports it so the
        /// picker shows the current border colour. Always enabled, because the border colour can be
        /// chosen without a selection.
        /// </summary>
        private bool canSetSpecificTextColor(ICommand command, object parameter)
        {
            BrushValueCommandParameter brushParameter = parameter as BrushValueCommandParameter;
            if (brushParameter != null)
            {
                brushParameter.UpdatedValue = new SolidColorBrush(DocumentUtility.ToMediaColor(this.CurrentBorderColor));
                brushParameter.Handled = true;
            }
            return true;
        }

        private bool executeSetSpecificTextColor(ICommand command, object parameter)
        {
            // Closes the border colour popup on every call, preview or commit.
            this.btnBorderColor.IsPopupOpen = false;
            BrushValueCommandParameter brushParameter = parameter as BrushValueCommandParameter;
            if (brushParameter == null)
                return false;

            if (brushParameter.Action == ValueCommandParameterAction.Commit)
            {
                SolidColorBrush brush = brushParameter.Value as SolidColorBrush;
                if (brush == null)
                    return false;

                // Setting CurrentBorderColor lets its callback apply the colour to the selection's
                // edges according to the mode.
                this.CurrentBorderColor = DocumentUtility.ToColorInfo(brush.Color);
                brushParameter.Handled = true;
                return true;
            }
            return false;
        }

        private bool canSetAutomaticTextColor(ICommand command, object parameter)
        {
            ICheckableCommandParameter checkableParameter = parameter as ICheckableCommandParameter;
            if (checkableParameter != null)
            {
                // Checked when the border colour equals the default text colour.
                checkableParameter.IsChecked = this.CurrentBorderColor == CharacterStyleInfo.Default.TextColor.Value;
                checkableParameter.Handled = true;
            }
            return true;
        }

        private bool executeSetAutomaticTextColor(ICommand command, object parameter)
        {
            // Resets the border colour to the default text colour. With an active selection, the
            // colour callback applies it according to the mode.
            this.CurrentBorderColor = CharacterStyleInfo.Default.TextColor.Value;
            ICheckableCommandParameter checkableParameter = parameter as ICheckableCommandParameter;
            if (checkableParameter != null)
            {
                checkableParameter.IsChecked = true;
                checkableParameter.Handled = true;
            }
            return true;
        }

        private bool canChooseTextColor(ICommand command, object parameter)
        {
            return true;
        }

        private bool executeChooseTextColor(ICommand command, object parameter)
        {
            ColorPickerDialog dialog = new ColorPickerDialog();
            dialog.Owner = Window.GetWindow(this);
            // The dialog starts at the current border colour. Cancelling leaves that colour
            // unchanged.
            dialog.InitialColor = dialog.Color = DocumentUtility.ToMediaColor(this.CurrentBorderColor);

            if (dialog.ShowDialog() == true)
            {
                this.CurrentBorderColor = DocumentUtility.ToColorInfo(dialog.Color);
                return true;
            }
            return false;
        }

        #endregion // Commands

        #region IWeakEventListener Members

        /// <summary>
        /// Receives every listened property change of the active border selection. Changes made by
        /// this editor arrive with the guard up and only refresh the buttons. Any other change
        /// means the edges were altered outside a preset, such as by a single toggle, so the mode
        /// becomes Custom.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, Object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                PropertyChangedEventArgs args = e as PropertyChangedEventArgs;
                if (args != null)
                {
                    if (this.mChangingBorderStyle == 0)
                        this.CurrentBorderBoxMode = BorderBoxMode.Custom;
                    this.updateBorderButtons();
                }
                // True tells the manager the event was handled. Events from other managers return
                // false.
                return true;
            }
            return false;
        }

        #endregion

        #region ActiveSelectionConverter

        /// <summary>
        /// Returns values[0], the table borders, when values[2], the apply-to-table flag, is true.
        /// Otherwise it returns values[1], the selection's borders.
        /// </summary>
        private class ActiveSelectionConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
            {
                if (values != null && values.Length == 3 && values[2] is bool)
                {
                    if ((bool)values[2])
                        return values[0];
                    else
                        return values[1];
                }
                // While an input is not ready, such as a flag that is not yet a bool, DoNothing
                // keeps the previous target value.
                return global::System.Windows.Data.Binding.DoNothing;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, global::System.Globalization.CultureInfo culture)
            {
                // The internal properties are registered without a two-way default, so these
                // bindings are one-way and never convert back.
                throw new NotSupportedException();
            }
        }

        #endregion // ActiveSelectionConverter
    }
}
