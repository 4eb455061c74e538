/*
 * Builds the grid's column header row, giving the "Name" column its own cell type and every other
 * column a draggable one. While another header is dragged over the left half of the Name cell, the
 * drop marker the grid draws there is switched to that cell's right side. The marker is reached
 * through private members of the grid library. Those members are found once by reflection and kept
 * in static fields shared by every cell.
 */
using System;
using System.Linq;
using Xceed.Wpf.DataGrid;
using System.Windows.Media;
using System.Windows.Input;
using System.Reflection;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	/// <summary>
	/// ColumnManagerRow that prevents the category column from being moved
	/// </summary>
	internal class CategorizedColumnManagerRow : ColumnManagerRow
	{
		/// <summary>
		/// Picks the cell type from the column's FieldName; a null column, or any other name, gets
		/// a movable cell.
		/// </summary>
		protected override Xceed.Wpf.DataGrid.Cell CreateCell( Xceed.Wpf.DataGrid.ColumnBase column )
		{
			if( column != null && column.FieldName == "Name" )
			{
				return new NameColumnCell();
			}
			else
			{
				return new MovableColumnCell();
			}
		}

		private class NameColumnCell : Xceed.Wpf.DataGrid.ColumnManagerCell
		{
			/// <summary>
			/// Called when MouseLeftButtonDown event occurs.
			/// </summary>
			/// <param name="e"></param>
			protected override void OnMouseLeftButtonDown( System.Windows.Input.MouseButtonEventArgs e )
			{
				// Marks the press handled before the base runs, so handlers later in the event
				// route don't see it.
				if( e != null )
					e.Handled = true;

				base.OnMouseLeftButtonDown( e );
			}

			/// <summary>
			/// Called when MouseMove event occurs.
			/// </summary>
			/// <param name="e"></param>
			protected override void OnMouseMove( System.Windows.Input.MouseEventArgs e )
			{
				base.OnMouseMove( e );
			}
		}

		private class MovableColumnCell : Xceed.Wpf.DataGrid.ColumnManagerCell
		{
			/// <summary>
			/// Called when MouseMove event occurs.
			/// </summary>
			/// <param name="e"></param>
			protected override void OnMouseMove( System.Windows.Input.MouseEventArgs e )
			{
				if( e == null )
					throw new ArgumentNullException( "e" );
				NameColumnCell nameCell = null;
				// Only while this cell is being dragged: hit-test the grid at the pointer to find
				// what lies under it.
				if( this.IsBeingDragged )
				{
					DataGridControl grid = DataGridControl.GetParentDataGridControl( this );
					IInputElement el = grid.InputHitTest( e.GetPosition( grid ) );
					if( el != null )
					{
						// Walks up the visual tree starting at the hit element itself; the
						// iterator tests each element before stepping to its parent, so the loop
						// stops at the first NameColumnCell or at the root.
						for( DependencyObject parent = el as DependencyObject;
							parent != null && nameCell == null;
							nameCell = parent as NameColumnCell,
							parent = ( System.Windows.Media.VisualTreeHelper.GetParent( parent ) ) )
						{
							// NOOP
						}
						if( nameCell != null )
						{
							Point pos = e.GetPosition( nameCell );
							// Left half of the Name cell, e.g. a 120 by 24 cell gives the
							// rectangle 0,0 to 60,24; a pointer in the right half clears nameCell
							// and leaves the marker alone.
							Rect bounds = new Rect( 0, 0, nameCell.RenderSize.Width / 2, nameCell.RenderSize.Height );
							if( !bounds.Contains( pos ) )
							{
								nameCell = null;
							}
						}
					}
				}

				// The base runs first so it places the marker; the reflected calls below then
				// override its alignment.
				base.OnMouseMove( e );

				object adorner = null;
				if( nameCell != null )
				{
					adorner = getAdorner( nameCell );
				}

				if( adorner != null )
				{
					mAlignmentField.SetValue( adorner, mAlignmentValue );
					mUpdateMethod.Invoke( adorner, null );
				}
			}

			/// <summary>
			/// The first call looks up the private adorner field, its alignment field, its update
			/// method and the alignment enum, and returns the adorner it read. The lookup repeats
			/// until the cell has an adorner; after that, calls only read the field. If any piece is
			/// missing, the cached field is cleared, so every later call returns null.
			/// </summary>
			private static object getAdorner( ColumnManagerCell nameCell )
			{
				if( !mInitialized )
				{
					// Get the m_dropMarkAdorner field
					mAdornerField = typeof( Xceed.Wpf.DataGrid.ColumnManagerCell ).GetField( "m_dropMarkAdorner", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField );

					object results = null;
					if( mAdornerField != null )
					{
						// Extrace the adorner so we can adjust its alignment
						results = mAdornerField.GetValue( nameCell );
						if( results != null )
						{
							// Get the m_alignment field and update method
							mAlignmentField = results.GetType().GetField( "m_alignment", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField );
							mUpdateMethod = results.GetType().GetMethod( "UpdatePosition", BindingFlags.Instance | BindingFlags.NonPublic );

							// Find the DropMarkAlignment enum by looking at the types in the assembly containing the ColumnManagerCell class.
							Type alignmentType = null;
							foreach( Type t in typeof( Xceed.Wpf.DataGrid.ColumnManagerCell ).Assembly.GetTypes() )
							{
								if( t.IsNotPublic &&
									!t.IsNested &&
									t.IsEnum &&
									t.Name == "DropMarkAlignment" &&
									t.Namespace == "Xceed.Wpf.DataGrid" )
								{
									alignmentType = t;
									break;
								}
							}

							// Create a value to put into the field
							if( alignmentType != null )
							{
								mAlignmentValue = Enum.ToObject( alignmentType, 1 ); // DropMarkAlignment.Right == 1 
							}

							// If we couldn't find any of the other information we need, we can't use it.
							if( mAlignmentField == null ||
								mAlignmentValue == null ||
								mUpdateMethod == null )
							{
								results = null;
								mAdornerField = null; // Clear this so we don't save it and don't have to testanything later
							}
						}
					}
					// Set once the lookup has worked or failed for good; while the cell has no
					// adorner yet, the lookup runs again on a later call.
					mInitialized = mAdornerField == null || results != null;
					return results;
				}
				else if( mAdornerField != null )
				{
					return mAdornerField.GetValue( nameCell );
				}
				else
				{
					return null;
				}
			}

			private static object mAlignmentValue;
			private static FieldInfo mAdornerField;
			private static FieldInfo mAlignmentField;
			private static MethodInfo mUpdateMethod;
			private static bool mInitialized;
		}
	}
}
