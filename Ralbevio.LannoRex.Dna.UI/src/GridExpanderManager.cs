/*
 * Keeps one row or column of a Grid at a saved size, optionally tied to an Expander that collapses
 * it, and writes the size and collapsed state back through SaveSettings. The constructor reads the
 * settings and lays out the grid once it has a size, either at once or on its first Loaded event.
 * layoutGrid turns the saved pixel length into star weights for the target and remainder
 * definitions, so the target gets that length. Collapsing switches the target to Auto with no
 * minimum, and the Expanded and Collapsed handlers move between these two states. The private
 * length properties hide whether rows or columns are managed, chosen from the type of the target
 * definition.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal class GridExpanderManager : DependencyObject
	{
		/// <summary>
		/// Default 0.0; a bound value that differs from it raises OnGridLengthChanged.
		/// </summary>
		private static DependencyProperty GridLengthProperty = 
			DependencyProperty.Register("GridLength", typeof(double), typeof(GridExpanderManager),
			                            new FrameworkPropertyMetadata(0.0, OnGridLengthChanged));

		private string mIsCollapsedSettingName;
		private string mLengthSettingName;

		/// <summary>
		/// True when the managed definitions are RowDefinitions; the length properties then use
		/// Height and MinHeight, otherwise Width and MinWidth.
		/// </summary>
		private bool mIsRows;

		private Expander mExpander;
		private Grid mGrid;

		private object mExpanderRowColumn;
		private object mRemainderRowColumn;

		/// <summary>
		/// Last known expanded pixel length of the target, loaded from the length setting and
		/// refreshed on collapse; layoutGrid and SaveSettings rely on it while the target is
		/// collapsed to Auto.
		/// </summary>
		private double mSavedExpanderRowColumnLength;
		/// <summary>
		/// MinHeight or MinWidth to restore on expand, because collapsing sets the minimum to 0.
		/// </summary>
		private double mSavedExpanderRowColumnMinLength;

		public GridExpanderManager(Expander expander, Grid grid, ColumnDefinition expanderColumn, ColumnDefinition remainderColumn, string isCollapsedSettingName, string widthSettingName)
			: this(expander, grid, expanderColumn, remainderColumn, isCollapsedSettingName, widthSettingName, true)
		{
		}

		public GridExpanderManager(Expander expander, Grid grid, RowDefinition expanderRow, RowDefinition remainderRow, string isCollapsedSettingName, string heightSettingName)
			: this(expander, grid, expanderRow, remainderRow, isCollapsedSettingName, heightSettingName, true)
		{
		}

		public GridExpanderManager(Grid grid, ColumnDefinition targetColumn, ColumnDefinition otherColumn, string widthSettingName)
			: this(null, grid, targetColumn, otherColumn, null, widthSettingName, false)
		{
		}

		public GridExpanderManager(Grid grid, RowDefinition targetRow, RowDefinition otherRow, string heightSettingName)
			: this(null, grid, targetRow, otherRow, null, heightSettingName, false)
		{
		}

		/// <summary>
		/// The expander and the collapsed-state setting name are required only when useExpander is
		/// true; the grid-only constructors pass null for both. The remainder is cast as the same
		/// kind as the target, so both must be rows or both columns.
		/// </summary>
		private GridExpanderManager(Expander expander, Grid grid, object expanderRowColumn, object remainderRowColumn, string isCollapsedSettingName, string lengthSettingName, bool useExpander)
		{
			if (useExpander && (expander == null))
			{
				throw new ArgumentNullException("expander");
			}
			if (grid == null)
			{
				throw new ArgumentNullException("grid");
			}
			if (expanderRowColumn == null)
			{
				throw new ArgumentNullException("expanderRowColumn");
			}
			if (remainderRowColumn == null)
			{
				throw new ArgumentNullException("remainderRowColumn");
			}
			if (useExpander && (isCollapsedSettingName == null))
			{
				throw new ArgumentNullException("isCollapsedSettingName");
			}
			if (lengthSettingName == null)
			{
				throw new ArgumentNullException("lengthSettingName");
			}

			mExpander = expander;
			mGrid = grid;
			mExpanderRowColumn = expanderRowColumn;
			mRemainderRowColumn = remainderRowColumn;
			mIsCollapsedSettingName = isCollapsedSettingName;
			mLengthSettingName = lengthSettingName;
			mIsRows = (mExpanderRowColumn is RowDefinition);

			// The setting must hold a double; the unboxing cast throws otherwise.
			mSavedExpanderRowColumnLength = (double)Settings.Default[mLengthSettingName];

			if (mExpander != null)
			{
				// Captured before any collapse can set the minimum to 0.
				mSavedExpanderRowColumnMinLength = ExpanderRowColumnMinLength;
				bool expanded = !((bool)Settings.Default[mIsCollapsedSettingName]);
				// Set before the Expanded and Collapsed handlers are attached below, so restoring
				// the state does not run them; layoutGrid applies the matching layout instead.
				mExpander.IsExpanded = expanded;
			}

			// A loaded grid with zero actual size skips the immediate layout and leaves it to the
			// binding's change callback.
			if (mGrid.IsLoaded)
			{
				bool doLayout = false;
				if (mIsRows)
				{
					doLayout = (mGrid.ActualHeight > 0);
					if (!doLayout)
						BindingOperations.SetBinding(this, GridLengthProperty, new Binding("ActualHeight")
						                                                       	{
						                                                       		Source = mGrid
						                                                       	});
				}
				else
				{
					doLayout = (mGrid.ActualWidth > 0);
					if (!doLayout)
						BindingOperations.SetBinding(this, GridLengthProperty, new Binding("ActualWidth")
						                                                       	{
						                                                       		Source = mGrid
						                                                       	});
				}
				if (doLayout)
				{
					layoutGrid();
				}
			}
			else
			{
				// Until the grid loads, its actual sizes cannot be used, so layout waits for
				// Loaded.
				mGrid.Loaded += mGrid_Loaded;
			}

			if (mExpander != null)
			{
				mExpander.Expanded += mExpander_Expanded;
				mExpander.Collapsed += mExpander_Collapsed;
			}
		}

		private GridLength ExpanderRowColumnLength
		{
			get
			{
				return mIsRows ? ExpanderRow.Height : ExpanderColumn.Width;
			}
			set
			{
				if (mIsRows)
				{
					ExpanderRow.Height = value;
				}
				else
				{
					ExpanderColumn.Width = value;
				}
			}
		}

		private GridLength RemainderRowColumnLength
		{
			get
			{
				return mIsRows ? RemainderRow.Height : RemainderColumn.Width;
			}
			set
			{
				if (mIsRows)
				{
					RemainderRow.Height = value;
				}
				else
				{
					RemainderColumn.Width = value;
				}
			}
		}

		private double ExpanderRowColumnMinLength
		{
			get
			{
				return mIsRows ? ExpanderRow.MinHeight : ExpanderColumn.MinWidth;
			}
			set
			{
				if (mIsRows)
				{
					ExpanderRow.MinHeight = value;
				}
				else
				{
					ExpanderColumn.MinWidth = value;
				}
			}
		}

		private RowDefinition ExpanderRow
		{
			get
			{
				// The cast throws if the definitions are columns; callers choose between the row
				// and column accessors by mIsRows.
				return (RowDefinition)mExpanderRowColumn;
			}
		}

		private ColumnDefinition ExpanderColumn
		{
			get
			{
				return (ColumnDefinition)mExpanderRowColumn;
			}
		}

		private RowDefinition RemainderRow
		{
			get
			{
				return (RowDefinition)mRemainderRowColumn;
			}
		}

		private ColumnDefinition RemainderColumn
		{
			get
			{
				return (ColumnDefinition)mRemainderRowColumn;
			}
		}

		public void SaveSettings()
		{
			// Before the grid has loaded, no layout has been applied, so nothing is written.
			if (mGrid.IsLoaded)
			{
				if (mExpander != null)
				{
					Settings.Default[mIsCollapsedSettingName] = !mExpander.IsExpanded;
				}

				// A positive star length is the current size. While collapsed the length is Auto
				// 0, so the value remembered at collapse is written instead; if neither is
				// positive the setting is left unchanged.
				if ((ExpanderRowColumnLength.Value > 0) && ExpanderRowColumnLength.IsStar)
				{
					Settings.Default[mLengthSettingName] = ExpanderRowColumnLength.Value;
				}
				else if (mSavedExpanderRowColumnLength > 0)
				{
					Settings.Default[mLengthSettingName] = mSavedExpanderRowColumnLength;
				}
			}
		}

		private void mGrid_Loaded(object sender, RoutedEventArgs e)
		{
			((Grid)sender).Loaded -= mGrid_Loaded;
			layoutGrid();
		}

		private static void OnGridLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Clearing the binding before layout makes the callback run at most once; later size
			// changes leave the layout alone.
			BindingOperations.ClearBinding(d, GridLengthProperty);
			((GridExpanderManager)d).layoutGrid();
		}

		private void layoutGrid()
		{
			// Without an expander the target is always laid out as expanded.
			if ((mExpander == null) || mExpander.IsExpanded)
			{
				double gridLength;
				double otherLengths = 0;
				if (mIsRows)
				{
					gridLength = mGrid.ActualHeight;
					foreach (RowDefinition row in mGrid.RowDefinitions)
					{
						if ((row != mExpanderRowColumn) && (row != mRemainderRowColumn))
						{
							otherLengths += row.ActualHeight;
						}
					}
				}
				else
				{
					gridLength = mGrid.ActualWidth;
					foreach (ColumnDefinition column in mGrid.ColumnDefinitions)
					{
						if ((column != mExpanderRowColumn) && (column != mRemainderRowColumn))
						{
							otherLengths += column.ActualWidth;
						}
					}
				}
				// Keeps at least 10 pixels for the remainder. Example: a 500-pixel grid with 100
				// in other definitions and a saved 150 gives stars 150 and 250 over 400 pixels, so
				// the target gets exactly 150. A 200-pixel grid instead gives a total of 260 and
				// stars 150 and 10 over the 100 pixels that are available.
				gridLength = Math.Max(gridLength, otherLengths + mSavedExpanderRowColumnLength + 10.0);
				if (mExpander != null)
				{
					ExpanderRowColumnMinLength = mSavedExpanderRowColumnMinLength;
				}
				// Both definitions are star-sized, so they keep their proportion as the grid is
				// resized.
				ExpanderRowColumnLength = new GridLength(mSavedExpanderRowColumnLength, GridUnitType.Star);
				RemainderRowColumnLength = new GridLength(gridLength - otherLengths - mSavedExpanderRowColumnLength, GridUnitType.Star);
			}
			else
			{
				// Auto with no minimum lets the definition shrink to the collapsed Expander's
				// header.
				mSavedExpanderRowColumnMinLength = ExpanderRowColumnMinLength;
				ExpanderRowColumnMinLength = 0;
				ExpanderRowColumnLength = new GridLength(0, GridUnitType.Auto);
			}
		}

		private void mExpander_Collapsed(object sender, RoutedEventArgs e)
		{
			// Only a positive star length is remembered, so collapsing while already Auto keeps
			// the earlier saved length.
			if ((ExpanderRowColumnLength.Value > 0) && ExpanderRowColumnLength.IsStar)
			{
				mSavedExpanderRowColumnLength = ExpanderRowColumnLength.Value;
			}
			mSavedExpanderRowColumnMinLength = ExpanderRowColumnMinLength;
			ExpanderRowColumnMinLength = 0;
			ExpanderRowColumnLength = new GridLength(0, GridUnitType.Auto);
			// Marks the bubbling routed event handled so ancestor elements do not process it.
			e.Handled = true;
		}

		private void mExpander_Expanded(object sender, RoutedEventArgs e)
		{
			// With no positive saved length the definition stays Auto after expanding.
			if (mSavedExpanderRowColumnLength > 0)
			{
				layoutGrid();
				ExpanderRowColumnMinLength = mSavedExpanderRowColumnMinLength;
				e.Handled = true;
			}
		}
	}
}
