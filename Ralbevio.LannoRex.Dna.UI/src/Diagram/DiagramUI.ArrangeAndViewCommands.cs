/*
 * Implements the editing commands of the diagram view: evenly spacing selected parts, giving them
 * one size, toggling grid display and the two snap modes, and grouping shapes. Each can method
 * checks Enabled and the current selection. Each execute method opens a ModelTransaction named
 * after the command, changes the model data, and commits it. Distributing and same-size commit
 * only when something actually changed, while the toggles and grouping always commit. Distributing
 * and same-size measure parts through getPartRect, which gives every shape, group or line a
 * bounding rectangle in model coordinates. The toggles also copy the new choice into the project
 * settings for flowcharts or for mockups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using Northwoods.GoXam;
using Ralbevio.LannoRex.Dna.Diagram;
using Northwoods.GoXam.Model;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal partial class DiagramUI : NotifyPropertyChanged, IInterfaceScope, System.Windows.IWeakEventListener
	{
		#region Alignment Commands

		/// <summary>
		/// Grows or shrinks a part by point.X and point.Y. The movedParts set is created on first
		/// use and passed by ref, so one set carries across calls and each part is resized at most
		/// once per operation.
		/// </summary>
		private void resizePartRelative(object part, Point point, ref HashSet<object> movedParts)
		{
			if (movedParts == null)
			{
				movedParts = new HashSet<object>();
			}

			// A part already in the set is skipped, so reaching it again by another path does not
			// resize it twice.
			if (movedParts.Contains(part))
			{
				return;
			}
			movedParts.Add(part);

			DiagramItem item = part as DiagramItem;
			if (item != null)
			{
				// Groups are left untouched here; getPartRect derives their bounds from their
				// subitems.
				if (!(item is DiagramGroup))
				{
					// A direction in which the item does not allow sizing has its delta zeroed, so
					// only the permitted axes change.
					if (!item.AllowHorizontalSizing)
					{
						point.X = 0;
					}
					if (!item.AllowVerticalSizing)
					{
						point.Y = 0;
					}
					if (point.X != 0)
					{
						// The new size is clamped to the range 1 to 1e6. For example, width 30
						// with delta -50 becomes 1, not -20.
						item.Width = Math.Min(DiagramControl.MaximumSize, Math.Max(1, item.Width + point.X));
					}
					if (point.Y != 0)
					{
						item.Height = Math.Min(DiagramControl.MaximumSize, Math.Max(1, item.Height + point.Y));
					}
				}
			}
			else
			{
				DiagramLine line = part as DiagramLine;
				if (line != null)
				{
					PointList points = line.Points;
					// Finds the bounding box of the line's points, starting from extreme values so
					// the first point sets both corners.
					Point min = new Point(double.MaxValue, double.MaxValue);
					Point max = new Point(double.MinValue, double.MinValue);
					foreach (Point p in points)
					{
						if (p.X < min.X)
						{
							min.X = p.X;
						}
						if (p.Y < min.Y)
						{
							min.Y = p.Y;
						}
						if (p.X > max.X)
						{
							max.X = p.X;
						}
						if (p.Y > max.Y)
						{
							max.Y = p.Y;
						}
					}
					double width = max.X - min.X;
					double height = max.Y - min.Y;
					// Line extents may shrink to 0, unlike item sizes, which stop at 1.
					double newWidth = Math.Min(DiagramControl.MaximumSize, Math.Max(0, width + point.X));
					double newHeight = Math.Min(DiagramControl.MaximumSize, Math.Max(0, height + point.Y));
					Point[] newPoints = new Point[points.Count];
					for (int i = 0; i < newPoints.Length; i++)
					{
						Point oldPoint = points[i];
						// Each point keeps its fraction of the old extent, and the extent grows
						// from the min corner. For example, points at x 10 and 30 with delta +20
						// have width 20 and fractions 0 and 1, so they move to 10 and 50. A zero
						// extent gives fraction 0, so those points stay at the min value on that
						// axis.
						double relativeX = (width == 0 ? 0 : (oldPoint.X - min.X) / width);
						double relativeY = (height == 0 ? 0 : (points[i].Y - min.Y) / height);
						newPoints[i] = new Point(min.X + relativeX * newWidth, min.Y + relativeY * newHeight);
					}
					line.Points = new PointList(newPoints);
				}
			}
		}

		/// <summary>
		/// Returns a function giving the offset that moves rect into line with baseRect on one
		/// axis, or null for any other command. For AlignRights with a base right of 200 and a rect
		/// right of 150, the offset is (50, 0).
		/// </summary>
		private Func<Rect, Rect, Point> getAlignmentOffsetter(ICommand command)
		{
			if (command == DiagramCommands.AlignLefts)
			{
				return (baseRect, rect) => new Point(baseRect.X - rect.X, 0);
			}
			else if (command == DiagramCommands.AlignRights)
			{
				return (baseRect, rect) => new Point(baseRect.Right - rect.Right, 0);
			}
			else if (command == DiagramCommands.AlignCenters)
			{
				// Centers are matched. A base at X 100 with width 40 has its center at 120; a rect
				// at X 0 with width 20 has its center at 10; so the offset is (110, 0).
				return (baseRect, rect) => new Point(baseRect.X + baseRect.Width/2 - rect.X - rect.Width/2, 0);
			}
			else if (command == DiagramCommands.AlignTops)
			{
				return (baseRect, rect) => new Point(0, baseRect.Y - rect.Y);
			}
			else if (command == DiagramCommands.AlignBottoms)
			{
				return (baseRect, rect) => new Point(0, baseRect.Bottom - rect.Bottom);
			}
			else if (command == DiagramCommands.AlignMiddles)
			{
				return (baseRect, rect) => new Point(0, baseRect.Y + baseRect.Height/2 - rect.Y - rect.Height/2);
			}
			return null;
		}

		/// <summary>
		/// Returns a predicate telling whether rect already lines up with baseRect for the command,
		/// or null. It uses exact double equality, so a difference of a fraction of a unit counts
		/// as unaligned.
		/// </summary>
		private Func<Rect, Rect, bool> getAlignmentComparison(ICommand command)
		{
			if (command == DiagramCommands.AlignLefts)
			{
				return (baseRect, rect) => rect.X == baseRect.X;
			}
			else if (command == DiagramCommands.AlignRights)
			{
				return (baseRect, rect) => rect.Right == baseRect.Right;
			}
			else if (command == DiagramCommands.AlignCenters)
			{
				return (baseRect, rect) => rect.X + rect.Width/2 == baseRect.X + baseRect.Width/2;
			}
			else if (command == DiagramCommands.AlignTops)
			{
				return (baseRect, rect) => rect.Y == baseRect.Y;
			}
			else if (command == DiagramCommands.AlignBottoms)
			{
				return (baseRect, rect) => rect.Bottom == baseRect.Bottom;
			}
			else if (command == DiagramCommands.AlignMiddles)
			{
				return (baseRect, rect) => rect.Y + rect.Height/2 == baseRect.Y + baseRect.Height/2;
			}
			return null;
		}

		
		/// <summary>
		/// Gives the part's bounding rectangle in model coordinates. It returns an empty Rect for
		/// data that is neither an item nor a line, and for a line whose Points is null.
		/// </summary>
		private Rect getPartRect(object part)
		{
			DiagramItem item = part as DiagramItem;
			if (item != null)
			{
				if (item is DiagramGroup)
				{
					double left = double.MaxValue;
					double top = double.MaxValue;
					double right = double.MinValue;
					double bottom = double.MinValue;
					foreach (long subitemId in item.SubitemIds)
					{
						// Recurses into each subitem looked up by id, so nested groups give the
						// union of all their leaf items.
						Rect rect = getPartRect(Diagram.Items.GetById(subitemId));
						if (rect.Left < left)
						{
							left = rect.Left;
						}
						if (rect.Right > right)
						{
							right = rect.Right;
						}
						if (rect.Top < top)
						{
							top = rect.Top;
						}
						if (rect.Bottom > bottom)
						{
							bottom = rect.Bottom;
						}
					}
					return new Rect(left, top, right - left, bottom - top);
				}
				else
				{
					Node node = mDiagramControl.PartManager.FindNodeForData(item, mDiagramControl.Model);
					Rect measured = (node == null ? new Rect() : VisualTreeHelper.GetDescendantBounds(node.SelectionElement));
					// Location is one corner, and a negative Width or Height reaches left or up
					// from it. The four branches turn that into a rectangle with positive size.
					// For example, Location (100, 50), Width -30 and Height 20 give Rect(70, 50,
					// 30, 20).
					if (item.Width >= 0)
					{
						if (item.Height >= 0)
						{
							return new Rect(item.Location.X, item.Location.Y, item.Width, item.Height);
						}
						else
						{
							return new Rect(item.Location.X, item.Location.Y + item.Height, item.Width, -item.Height);
						}
					}
					else
					{
						if (item.Height >= 0)
						{
							return new Rect(item.Location.X + item.Width, item.Location.Y, -item.Width, item.Height);
						}
						else
						{
							return new Rect(item.Location.X + item.Width, item.Location.Y + item.Height, -item.Width, -item.Height);
						}
					}
				}
			}
			else
			{
				DiagramLine line = part as DiagramLine;
				if (line != null && line.Points != null)
				{
					double left = double.MaxValue;
					double top = double.MaxValue;
					double right = double.MinValue;
					double bottom = double.MinValue;
					// A line's bounds are the extremes of its points, whatever their order along
					// the line.
					foreach (Point p in line.Points)
					{
						if (p.X < left)
						{
							left = p.X;
						}
						if (p.X > right)
						{
							right = p.X;
						}
						if (p.Y < top)
						{
							top = p.Y;
						}
						if (p.Y > bottom)
						{
							bottom = p.Y;
						}
					}
					return new Rect(left, top, right - left, bottom - top);
				}
			}
			return new Rect();
		}

		#endregion

		#region MakeSame Commands
		
		/// <summary>
		/// Spacing needs at least two selected parts.
		/// </summary>
		private bool canDistributeHorizontally(ICommand command, object parameter)
		{
			return Enabled && mDiagramControl.SelectedParts.Count > 1;
		}

		/// <summary>
		/// Spaces the selected parts so the gaps between neighbours are equal. The first and last
		/// parts by left edge keep their positions.
		/// </summary>
		private bool executeDistributeHorizontally(ICommand command, object parameter)
		{
			if (Enabled && mDiagramControl.SelectedParts.Count > 1)
			{
				using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					bool anyMoved = false;

					List<KeyValuePair<Rect, Part>> parts = new List<KeyValuePair<Rect, Part>>(mDiagramControl.SelectedParts.Count);
					double minX = double.MaxValue;
					double maxRight = double.MinValue;
					double totalWidth = 0;
					// Gathers every part's rectangle together with the overall span and the sum of
					// the widths.
					foreach (Part part in mDiagramControl.SelectedParts)
					{
						Rect rect = getPartRect(part.Data);
						if (rect.X < minX)
						{
							minX = rect.X;
						}
						if (rect.Right > maxRight)
						{
							maxRight = rect.Right;
						}
						totalWidth += rect.Width;
						parts.Add(new KeyValuePair<Rect,Part>(rect, part));
					}
					// The parts are sorted by left edge, so the leftmost keeps its place and each
					// later part is placed after the one before it.
					parts.Sort((x, y) => x.Key.X.CompareTo(y.Key.X));
					
					// The gap is the free space shared among the n-1 gaps, and it is negative when
					// parts overlap. For example, rects spanning 0 to 10, 20 to 40 and 90 to 100
					// give a span of 100 and a total width of 40, so the gap is 30. The middle
					// rect moves +20 to x 40, which leaves 30 before the last rect at 90.
					double gap = (maxRight - minX - totalWidth)/(parts.Count - 1);
					double lastRight = double.NaN;
					HashSet<object> movedItems = null;  // note: created only if needed
					// The last sorted part is never visited, so it stays where it is.
					for (int i = 0; i < parts.Count - 1; i++)
					{
						KeyValuePair<Rect, Part> thePart = parts[i];
						// NaN marks the first part, which only seeds lastRight and is never moved.
						if (!double.IsNaN(lastRight))
						{
							double newX = lastRight + gap;
							if (thePart.Key.X != newX)
							{
								// Passes only the horizontal offset, together with the shared
								// movedItems set.
								movePartRelative(thePart.Value.Data, new Point(newX - thePart.Key.X, 0), ref movedItems);
								anyMoved = true;
							}
							// The right edge after the move comes from the measured rectangle plus
							// the applied offset, so the part is not measured again.
							lastRight = thePart.Key.Right + (newX - thePart.Key.X);
						}
						else
						{
							lastRight = thePart.Key.Right;
						}
					}

					// When no part needed moving, the transaction is disposed without being
					// committed.
					if (anyMoved)
					{
						transaction.Commit();
					}
				}
				// Returns true whenever the command could run, even if nothing moved.
				return true;
			}
			return false;
		}
		
		private bool canDistributeVertically(ICommand command, object parameter)
		{
			return Enabled && mDiagramControl.SelectedParts.Count > 1;
		}

		/// <summary>
		/// The vertical counterpart of horizontal spacing: it sorts by top edge and spreads the
		/// free height evenly, keeping the top and bottom parts by sort order in place.
		/// </summary>
		private bool executeDistributeVertically(ICommand command, object parameter)
		{
			if (Enabled && mDiagramControl.SelectedParts.Count > 1)
			{
				using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					bool anyMoved = false;

					List<KeyValuePair<Rect, Part>> parts = new List<KeyValuePair<Rect, Part>>(mDiagramControl.SelectedParts.Count);
					double minY = double.MaxValue;
					double maxBottom = double.MinValue;
					double totalHeight = 0;
					foreach (Part part in mDiagramControl.SelectedParts)
					{
						Rect rect = getPartRect(part.Data);
						if (rect.Y < minY)
						{
							minY = rect.Y;
						}
						if (rect.Bottom > maxBottom)
						{
							maxBottom = rect.Bottom;
						}
						totalHeight += rect.Height;
						parts.Add(new KeyValuePair<Rect, Part>(rect, part));
					}
					parts.Sort((x, y) => x.Key.Y.CompareTo(y.Key.Y));

					// The same formula on heights. Tops at 0 and 50 and 100, with heights of 10
					// each, give a span of 110, a total of 30 and a gap of 40, so the middle part
					// moves to y 50.
					double gap = (maxBottom - minY - totalHeight) / (parts.Count - 1);
					double lastBottom = double.NaN;
					HashSet<object> movedItems = null;  // note: created only if needed
					for (int i = 0; i < parts.Count - 1; i++)
					{
						KeyValuePair<Rect, Part> thePart = parts[i];
						if (!double.IsNaN(lastBottom))
						{
							double newY = lastBottom + gap;
							if (thePart.Key.Y != newY)
							{
								movePartRelative(thePart.Value.Data, new Point(0, newY - thePart.Key.Y), ref movedItems);
								anyMoved = true;
							}
							lastBottom = thePart.Key.Bottom + (newY - thePart.Key.Y);
						}
						else
						{
							lastBottom = thePart.Key.Bottom;
						}
					}

					if (anyMoved)
					{
						transaction.Commit();
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Enabled only when, besides the first selected part, some other selected part is not a
		/// group. The first part in SelectedParts order is the size source, and it may itself be a
		/// group.
		/// </summary>
		private bool canMakeSameSize(ICommand command, object parameter)
		{
			if (Enabled && mDiagramControl.SelectedPart != null)
			{
				Part first = null;
				foreach (Part part in mDiagramControl.SelectedParts)
				{
					if (first == null)
					{
						first = part;
					}
					else if (part != first && !(part.Data is DiagramGroup))
					{
						return true;
					}
				}
			}
			return false;
		}

		private bool executeMakeSameSize(ICommand command, object parameter)
		{
			if (Enabled)
			{
				// MakeSameSize sets both flags, while MakeSameWidth and MakeSameHeight set one
				// each.
				bool sameWidth = command == DiagramCommands.MakeSameWidth || command == DiagramCommands.MakeSameSize;
				bool sameHeight = command == DiagramCommands.MakeSameHeight || command == DiagramCommands.MakeSameSize;

				IUndoManager undoManager = mDiagramControl.Model.UndoManager;
				using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					Part basePart = null;
					Rect baseRect = new Rect();
					bool anyMoved = false;
					foreach (Part part in mDiagramControl.SelectedParts)
					{
						if (basePart == null)
						{
							// The first enumerated part is the base, and every other part copies
							// its measured width or height.
							basePart = part;
							baseRect = getPartRect(basePart.Data);
						}
						else if (part != basePart && !(part.Data is DiagramGroup))
						{
							Rect rect = getPartRect(part.Data);
							// A part whose rectangle already equals the base is skipped entirely.
							if (rect != baseRect)
							{
								DiagramItem diagramItem = part.Data as DiagramItem;
								if (diagramItem != null)
								{
									if (sameWidth && rect.Width != baseRect.Width)
									{
										// An item takes the base's normalized width, which is
										// never negative because getPartRect flips negative sizes.
										diagramItem.Width = baseRect.Width;
										anyMoved = true;
									}
									if (sameHeight && rect.Height != baseRect.Height)
									{
										diagramItem.Height = baseRect.Height;
										anyMoved = true;
									}
								}
								else
								{
									DiagramLine line = part.Data as DiagramLine;
									// Only lines with both FromItemId and ToItemId equal to 0 are
									// rescaled; other lines are left as they are.
									if (line != null && line.FromItemId == 0 && line.ToItemId == 0)
									{
										Point[] points = new Point[line.Points.Count];
										for (int i = 0; i < points.Length; i++)
										{
											double x = line.Points[i].X;
											double y = line.Points[i].Y;
											if (sameWidth && rect.Width != 0)
											{
												// Points are scaled about the line's left or top
												// edge. For example, with rect X 10, width 20 and
												// base width 40, a point at x 30 goes to 20/20*40+10
												// = 50. A zero extent is skipped to avoid dividing
												// by zero.
												x = (x - rect.X)/rect.Width*baseRect.Width + rect.X;
											}
											if (sameHeight && rect.Height != 0)
											{
												y = (y - rect.Y)/rect.Height*baseRect.Height + rect.Y;
											}
											points[i] = new Point(x, y);
										}
										line.Points = new PointList(points);
										// Such a line counts as changed even if its size on the
										// requested axis already matched.
										anyMoved = true;
									}
								}
							}
						}
					}
					if (anyMoved)
					{
						transaction.Commit();
					}
				}
				return true;
			}
			return false;
		}

		#endregion

		#region View Commands

		/// <summary>
		/// Shows the ribbon toggle as checked exactly when the grid is shown, and marks the
		/// parameter handled.
		/// </summary>
		private bool canToggleGridlines(ICommand command, object parameter)
		{
			if (Enabled)
			{
				ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter param = parameter as ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter;
				if (param != null)
				{
					param.IsChecked = Diagram.ShowGrid;
					param.Handled = true;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Flips ShowGrid inside a transaction and updates the ribbon check state. It then stores
		/// the choice as the project default: flowchart settings for Flowchart diagrams, and mockup
		/// settings for every other diagram type.
		/// </summary>
		private bool executeToggleGridlines(ICommand command, object parameter)
		{
			if (Enabled)
			{
				using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					bool newValue = !Diagram.ShowGrid;
					Diagram.ShowGrid = newValue;
					ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter param = parameter as ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter;
					if (param != null)
					{
						param.IsChecked = newValue;
						param.Handled = true;
					}
          if (this.Diagram.DiagramType == DiagramType.Flowchart) 
          {
            mContext.ProjectSettings.FlowchartSettings.ShowGrid = newValue;
          } 
          else
          {
            mContext.ProjectSettings.MockupSettings.ShowGrid = newValue;
          }
					transaction.Commit();
					return true;
				}
			}
			return false;
		}

		private bool canToggleSnapToGrid(ICommand command, object parameter)
		{
			if (Enabled)
			{
				ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter param = parameter as ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter;
				if (param != null)
				{
					// Checked only when the snap mode is Grid, so it shows unchecked while
					// snaplines are active.
					param.IsChecked = (Diagram.SnapMode == DiagramSnapMode.SnapToGrid);
					param.Handled = true;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Grid snapping and snaplines share the single SnapMode value. Turning on grid snapping
		/// from Part mode replaces snaplines, and turning it off leaves None.
		/// </summary>
		private bool executeToggleSnapToGrid(ICommand command, object parameter)
		{
			if (Enabled)
			{
				using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					bool? newValue;
					if (Diagram.SnapMode == DiagramSnapMode.SnapToGrid)
					{
						Diagram.SnapMode = DiagramSnapMode.None;
						newValue = false;
					}
					else
					{
						Diagram.SnapMode = DiagramSnapMode.SnapToGrid;
						newValue = true;
					}
					ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter param = parameter as ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter;
					if (param != null)
					{
						param.IsChecked = newValue;
						param.Handled = true;
					}

          if (this.Diagram.DiagramType == DiagramType.Flowchart)
          {
            // Stores the snap mode read back from the diagram after the change, so the settings
            // match what was applied.
            mContext.ProjectSettings.FlowchartSettings.SnapMode = this.Diagram.SnapMode;
          }
          else
          {
            mContext.ProjectSettings.MockupSettings.SnapMode = this.Diagram.SnapMode;
          }
					transaction.Commit();
					return true;
				}
			}
			return false;
		}
		
		private bool canToggleSnaplines(ICommand command, object parameter)
		{
			if (Enabled)
			{
				ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter param = parameter as ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter;
				if (param != null)
				{
					param.IsChecked = (Diagram.SnapMode == DiagramSnapMode.Part);
					param.Handled = true;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Switches between Part and None. From Grid mode it switches to Part, which turns grid
		/// snapping off.
		/// </summary>
		private bool executeToggleSnaplines(ICommand command, object parameter)
		{
			if (Enabled)
			{
				using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					bool? newValue;
					if (Diagram.SnapMode == DiagramSnapMode.Part)
					{
						Diagram.SnapMode = DiagramSnapMode.None;
						newValue = false;
					}
					else
					{
						Diagram.SnapMode = DiagramSnapMode.Part;
						newValue = true;
					}
					ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter param = parameter as ActiproSoftware.Windows.Controls.Ribbon.Input.ICheckableCommandParameter;
					if (param != null)
					{
						param.IsChecked = newValue;
						param.Handled = true;
					}
          if (this.Diagram.DiagramType == DiagramType.Flowchart)
          {
            mContext.ProjectSettings.FlowchartSettings.SnapMode = this.Diagram.SnapMode;
          }
          else
          {
            mContext.ProjectSettings.MockupSettings.SnapMode = this.Diagram.SnapMode;
          }
					transaction.Commit();
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Group Commands

		/// <summary>
		/// Grouping needs at least two selected diagram items; lines and other parts do not count.
		/// </summary>
		private bool canGroup(ICommand command, object parameter)
		{
			if (Enabled)
			{
				int diagramItemParts = 0;
				foreach (Part part in mDiagramControl.SelectedParts)
				{
					if (part.Data is DiagramItem)
					{
						diagramItemParts++;
						if (diagramItemParts > 1)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Groups the selected items under a new group. It finds the nearest parent group shared by
		/// all of them, nests the new group there, moves the items into it, and then dissolves
		/// ancestor groups left with at most one member.
		/// </summary>
		private bool executeGroup(ICommand command, object parameter)
		{
			if (Enabled)
			{
				HashSet<DiagramItem> commonAncestors = new HashSet<DiagramItem>();  // note: this is a logical ancestor group, like from sub-diagram
				List<long> commonParents = new List<long>();  // note: this is the parent for the views, is a physical parent group
				List<DiagramItem> selectedItems = new List<DiagramItem>(mDiagramControl.SelectedParts.Count);
				foreach (Part part in mDiagramControl.SelectedParts)
				{
					DiagramItem diagramItem = part.Data as DiagramItem;
					if (diagramItem != null)
					{
						DiagramItem testItem = diagramItem;
						List<long> testParents = new List<long>();
						long parentGroupId;
						// Walks up the parent chain, collecting ids from nearest to farthest. For
						// example, an item in group 7, which is inside group 3, yields [7, 3].
						while ((parentGroupId = testItem.ParentGroupId) != 0)
						{
							testParents.Add(parentGroupId);
							testItem = Diagram.Items.GetById(parentGroupId);
							if (testItem is DiagramGroup)
							{
								commonAncestors.Add(testItem);
							}
						}
						// Any top-level item empties the shared parents, so the new group is
						// placed at top level.
						if (testParents.Count == 0)
						{
							commonParents.Clear();
						}
						else
						{
							if (selectedItems.Count == 0)
							{
								// The first item with parents seeds the candidate list with its
								// whole chain.
								commonParents.AddRange(testParents);
							}
							else
							{
								// Drops candidates from the front until the front is also an
								// ancestor of this item. Because the lists run nearest first, the
								// front ends up as the nearest shared parent. For example, [7, 3]
								// meeting [5, 3] becomes [3]. An emptied list stays empty for all
								// later items.
								while (commonParents.Count > 0 && !testParents.Contains(commonParents[0]))
								{
									commonParents.RemoveAt(0);
								}
							}
						}
						selectedItems.Add(diagramItem);
					}
				}

				// Even a single selected item gets a new group; only canGroup demands two.
				if (selectedItems.Count > 0)
				{
					using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
					{
						DiagramGroup group = new DiagramGroup(Diagram);
						ISubGraphModel model = (ISubGraphModel)mDiagramControl.Model;
						// The group is added to the model before anything is nested in it or under
						// it.
						model.AddNode(group);
						if (commonParents.Count > 0)
						{
							setGroup(model, group, Diagram.Items.GetById(commonParents[0]));
						}
						foreach (DiagramItem diagramItem in selectedItems)
						{
							setGroup(model, diagramItem, group);
						}

						List<KeyValuePair<DiagramItem, int>> sortedGroups = new List<KeyValuePair<DiagramItem, int>>();
						foreach (DiagramItem diagramItem in commonAncestors)
						{
							getItemDepth(diagramItem);
							sortedGroups.Add(new KeyValuePair<DiagramItem, int>(diagramItem, getItemDepth(diagramItem)));
						}
						// Ancestor groups are ordered by depth, deepest first, so inner groups are
						// handled before the groups that contain them.
						sortedGroups.Sort((x, y) => -x.Value.CompareTo(y.Value));
						foreach (KeyValuePair<DiagramItem, int> pair in sortedGroups)
						{
							DiagramItem diagramItem = pair.Key;
							// An ancestor left with one member has that member moved to the
							// ancestor's own parent, where a parent id of 0 means top level. An
							// ancestor left with no members is simply removed.
							if (diagramItem is DiagramGroup && diagramItem.SubitemIds.Count <= 1)
							{
								if (diagramItem.SubitemIds.Count == 1)
								{
									DiagramItem parentGroup = (diagramItem.ParentGroupId == 0 ? null : Diagram.Items.GetById(diagramItem.ParentGroupId));
									setGroup(model, Diagram.Items.GetById(diagramItem.SubitemIds[0]), parentGroup);
								}
								model.RemoveNode(diagramItem);
							}
						}

						PartManager partManager = mDiagramControl.PartManager;
						// The node for the new group is looked up through the part manager. When
						// it exists, it becomes the only selected part.
						Part groupPart = partManager.AddNodeForData(group, mDiagramControl.Model);
						if (groupPart != null)
						{
							mDiagramControl.SelectedParts.Clear();
							mDiagramControl.SelectedPart = groupPart;
						}
						transaction.Commit();
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Counts the parent hops up to top level; a top-level item has depth 0.
		/// </summary>
		private int getItemDepth(DiagramItem item)
		{
			int depth = 0;
			while (item.ParentGroupId != 0)
			{
				item = Diagram.Items.GetById(item.ParentGroupId);
				depth++;
			}
			return depth;
		}

		private void setGroup(ISubGraphModel model, DiagramItem item, DiagramItem group)
		{
			model.SetGroupNode(item, group);
		}

		/// <summary>
		/// Enabled when at least one selected part is a group.
		/// </summary>
		private bool canUngroup(ICommand command, object parameter)
		{
			if (Enabled)
			{
				foreach (Part part in mDiagramControl.SelectedParts)
				{
					if (part.Data is DiagramGroup)
					{
						return true;
					}
				}
			}
			return false;
		}
		
		#endregion
	}
}
