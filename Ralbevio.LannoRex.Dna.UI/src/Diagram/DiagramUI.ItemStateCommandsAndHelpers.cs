/*
 * Ribbon command handlers here read and write one property across the diagram control's selected
 * parts. Each "can" handler works out the value the selection shares through
 * getValueFromSelectedItems and copies it into the ribbon's command parameter. Each "execute"
 * handler writes a value through setValueForSelectedItems inside a model transaction, which is
 * committed only when some item actually differed. The secondary-colour commands also keep
 * DiagramCommands.SetCurrentSecondaryColor.CurrentBrush in step with the colour last applied. The
 * static helpers at the end build a diagram's bounding box from rotated items, drop-down heights
 * and line points, add a margin, and scale the result to a DPI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Ralbevio.LannoRex.Dna.Diagram;
using Ralbevio.LannoRex.Dna.UI;
using Northwoods.GoXam;
using Northwoods.GoXam.Model;
using Northwoods.GoXam.Tool;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal partial class DiagramUI : NotifyPropertyChanged, IInterfaceScope, System.Windows.IWeakEventListener
	{
		#region Command helpers

		/// <summary>
		/// Returns true only when the control is enabled, the parameter is a
		/// NullableDoubleValueCommandParameter and its Value is non-null. Group items are excluded
		/// because the call passes false for includeGroups.
		/// </summary>
		private bool executeSetValue(ICommand command, object parameter)
		{
			if (Enabled)
			{
				NullableDoubleValueCommandParameter valueCommandParameter = parameter as NullableDoubleValueCommandParameter;
				if (valueCommandParameter != null)
				{
					if (valueCommandParameter.Value != null)
					{
						using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
						{
							// If no selected item held a different value, the transaction is
							// disposed without Commit.
							if (this.setValueForSelectedItems<double?>(x => getValue(x), (x, value) => setValue(x, value), false, valueCommandParameter.Value))
								transaction.Commit();
						}

						// Runs whether or not anything changed, so the parameter always reports
						// the value that was requested.
						valueCommandParameter.UpdatedValue = valueCommandParameter.Value;
						valueCommandParameter.Handled = true;

						return true;
					}
				}
			}

			return false;
		}

		private bool canSetCurrentSecondaryColor(ICommand command, object parameter)
		{
			Color? color;

			// True when at least one selected non-group item has a non-null secondary colour, even
			// if the colours differ. Differing colours still return true with a null value.
			return Enabled && getValueFromSelectedItems<Color?>(x => getSecondaryColor(x), false, out color);
		}

		private bool executeSetCurrentSecondaryColor(System.Windows.Input.ICommand command, object parameter)
		{
			// CurrentBrush is shared state on the command object, written by the specific-colour
			// and picker handlers below. When it is non-null this handler returns true even if no
			// item changed.
			var currentBrush = DiagramCommands.SetCurrentSecondaryColor.CurrentBrush;
			if (Enabled && currentBrush != null)
			{
				using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					// Items without ISecondaryColorItem read as null, which never equals the brush
					// colour, so the setter is called for them; its cast then skips them.
					bool setSuccessful = this.setValueForSelectedItems<Color?>(x => getSecondaryColor(x), (x, value) =>
					{
						var item = x as ISecondaryColorItem;
						if (item != null)
							item.SecondaryColor = value.Value;
					}, false, currentBrush.Color);
					if (setSuccessful)
						transaction.Commit();
				}

				return true;
			}

			return false;
		}

		private bool canSetSpecificSecondaryColor(ICommand command, object parameter)
		{
			Color? color;

			if (Enabled && this.getValueFromSelectedItems<Color?>(x => getSecondaryColor(x), false, out color))
			{
				// HACK: The ribbon should automatically preserve unhandled properties in command parameters, but due to
				//       caching and serialization issues it does not. The workaround is implement this
				//       logic when the command is being checked, instead of putting it in ApplyCommand.
				var valueCommandParameter = parameter as BrushValueCommandParameter;
				if (valueCommandParameter != null)
				{
					// A mixed selection yields a null colour. For example, one red and one blue
					// shape clear UpdatedValue instead of showing either colour.
					if (color != null)
						valueCommandParameter.UpdatedValue = new System.Windows.Media.SolidColorBrush(color.Value);
					else
						valueCommandParameter.UpdatedValue = null;
					valueCommandParameter.Handled = true;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Returning null makes getValueFromSelectedItems treat items without a secondary colour as
		/// having no value, so they neither set nor break a shared colour.
		/// </summary>
		private Color? getSecondaryColor(DiagramItem item)
		{
			var colorItem = item as ISecondaryColorItem;
			if (colorItem != null)
				return colorItem.SecondaryColor;
			return null;
		}

		private bool executeSetSpecificSecondaryColor(ICommand command, object parameter)
		{
			BrushValueCommandParameter valueCommandParameter = parameter as BrushValueCommandParameter;
			// Only the Apply action writes to the model; any other action falls through and
			// returns false.
			if (Enabled && valueCommandParameter != null && valueCommandParameter.Action == ValueCommandParameterAction.Commit)
			{
				var brush = valueCommandParameter.Value as System.Windows.Media.SolidColorBrush;
				// Only a SolidColorBrush has a single Color to apply, so any other brush returns
				// false before a transaction is opened.
				if (brush == null)
					return false;

				using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					bool setSuccessful = this.setValueForSelectedItems<Color?>(x => getSecondaryColor(x), (x, value) =>
					{
						var item = x as ISecondaryColorItem;
						if (item != null)
							item.SecondaryColor = value.Value;
					}, false, brush.Color);
					// Marked handled inside the transaction whether or not any item changed.
					valueCommandParameter.Handled = true;

					// This compares references, so a different brush instance with the same colour
					// is still assigned as the current brush.
					if (DiagramCommands.SetCurrentSecondaryColor.CurrentBrush != brush)
						DiagramCommands.SetCurrentSecondaryColor.CurrentBrush = brush;

					if (setSuccessful)
						transaction.Commit();
				}

				return true;
			}

			return false;
		}

		private bool canChooseSecondaryColor(ICommand command, object parameter)
		{
			Color? color;
			return Enabled && getValueFromSelectedItems<Color?>(x => getSecondaryColor(x), false, out color);
		}

		private bool executeChooseSecondaryColor(ICommand command, object parameter)
		{
			if (Enabled)
			{
				ColorPickerDialog colorPickerDialog = new ColorPickerDialog();
				Color? color;
				// The result flag is ignored. The colour is null when no selected item has a
				// colour or the colours differ, and the dialog then opens on
				// DiagramUIElement.DefaultSecondaryColor.
				getValueFromSelectedItems<Color?>(x => getSecondaryColor(x), false, out color);
				colorPickerDialog.Color = color ?? DiagramUIElement.DefaultSecondaryColor;
				colorPickerDialog.InitialColor = colorPickerDialog.Color;
				colorPickerDialog.ShowTransparency = true;
				// Only an explicit true result applies the colour. A cancelled or null result
				// still returns true with no transaction.
				bool? result = ShowDialog(colorPickerDialog);
				if (result == true)
				{
					using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
					{
						bool setSuccessful = this.setValueForSelectedItems<Color?>(x => getSecondaryColor(x), (x, value) =>
						{
							var item = x as ISecondaryColorItem;
							if (item != null)
								item.SecondaryColor = value.Value;
						}, false, colorPickerDialog.Color);
						var brush = new SolidColorBrush(colorPickerDialog.Color);
						// The brush was created just above, so this reference comparison is always
						// true and the colour is always set as current and added to the recent
						// brushes.
						if (DiagramCommands.SetCurrentSecondaryColor.CurrentBrush != brush)
						{
							DiagramCommands.SetCurrentSecondaryColor.CurrentBrush = brush;
							DiagramCommands.SetCurrentSecondaryColor.AddRecentBrush(brush);
						}
						if (setSuccessful)
							transaction.Commit();
					}
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// False is a real value here and only null is skipped. For example, A selected true and B
		/// false give a mixed result: IsChecked becomes null and the method returns true. If no
		/// selected item is an ISelectableItem, the box is unchecked and the command is disabled.
		/// </summary>
		private bool canToggleSelected(ICommand command, object parameter)
		{
			if (Enabled)
			{
				bool? value;
				if (this.getValueFromSelectedItems<bool?>(x => getSelected(x), false, out value))
				{
					var valueCommandParameter = parameter as ICheckableCommandParameter;
					if (valueCommandParameter != null)
					{
						valueCommandParameter.IsChecked = value;
						valueCommandParameter.Handled = true;
					}

					return true;
				}
				else
				{
					var valueCommandParameter = parameter as ICheckableCommandParameter;
					if (valueCommandParameter != null)
					{
						valueCommandParameter.IsChecked = false;
						valueCommandParameter.Handled = true;
					}
				}
			}

			return false;
		}

		private bool? getSelected(DiagramItem item)
		{
			var child = item as ISelectableItem;
			if (child != null)
				return child.IsSelected;
			return null;
		}

		/// <summary>
		/// A null value leaves the item untouched, so only a definite true or false is written.
		/// </summary>
		private void setSelected(DiagramItem item, bool? value)
		{
			var child = item as ISelectableItem;
			if (child != null && value != null)
				child.IsSelected = value.Value;
		}

		private bool executeToggleSelected(ICommand command, object parameter)
		{
			if (Enabled)
			{
				ICheckableCommandParameter valueCommandParameter = parameter as ICheckableCommandParameter;
				if (valueCommandParameter != null)
				{
					// A true check box becomes false, while false or null (a mixed selection)
					// becomes true. Clicking a mixed selection therefore sets every item to true.
					bool newValue = !(valueCommandParameter.IsChecked ?? false);

					using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
					{
						if (this.setValueForSelectedItems<bool?>(x => getSelected(x), (x, value) => setSelected(x, value), false, newValue))
							transaction.Commit();
					}

					// Written after the transaction closes, whether or not it committed.
					valueCommandParameter.IsChecked = newValue;
					valueCommandParameter.Handled = true;
				}

				// Returns true even when the parameter isn't checkable, in which case nothing is
				// changed.
				return true;
			}

			return false;
		}

		/// <summary>
		/// Same pattern as canToggleSelected, reading ICanEnableItem.IsEnabled instead.
		/// </summary>
		private bool canToggleEnabled(ICommand command, object parameter)
		{
			if (Enabled)
			{
				bool? value;
				if (this.getValueFromSelectedItems<bool?>(x => getEnabled(x), false, out value))
				{
					var valueCommandParameter = parameter as ICheckableCommandParameter;
					if (valueCommandParameter != null)
					{
						valueCommandParameter.IsChecked = value;
						valueCommandParameter.Handled = true;
					}

					return true;
				}
				else
				{
					var valueCommandParameter = parameter as ICheckableCommandParameter;
					if (valueCommandParameter != null)
					{
						valueCommandParameter.IsChecked = false;
						valueCommandParameter.Handled = true;
					}
				}
			}

			return false;
		}

		private bool? getEnabled(DiagramItem item)
		{
			var child = item as ICanEnableItem;
			if (child != null)
				return child.IsEnabled;
			return null;
		}

		private void setEnabled(DiagramItem item, bool? value)
		{
			var child = item as ICanEnableItem;
			if (child != null && value != null)
				child.IsEnabled = value.Value;
		}

		/// <summary>
		/// Same toggle rule as executeToggleSelected: null or false becomes true, and true becomes
		/// false.
		/// </summary>
		private bool executeToggleEnabled(ICommand command, object parameter)
		{
			if (Enabled)
			{
				ICheckableCommandParameter valueCommandParameter = parameter as ICheckableCommandParameter;
				if (valueCommandParameter != null)
				{
					bool newValue = !(valueCommandParameter.IsChecked ?? false);

					using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
					{
						if (this.setValueForSelectedItems<bool?>(x => getEnabled(x), (x, value) => setEnabled(x, value), false, newValue))
							transaction.Commit();
					}

					valueCommandParameter.IsChecked = newValue;
					valueCommandParameter.Handled = true;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Same pattern as canToggleSelected, reading IAutoSizeItem.AutoSize.
		/// </summary>
		private bool canToggleAutoSize(ICommand command, object parameter)
		{
			if (Enabled)
			{
				bool? value;
				if (this.getValueFromSelectedItems<bool?>(x => getAutoSize(x), false, out value))
				{
					var valueCommandParameter = parameter as ICheckableCommandParameter;
					if (valueCommandParameter != null)
					{
						valueCommandParameter.IsChecked = value;
						valueCommandParameter.Handled = true;
					}

					return true;
				}
				else
				{
					var valueCommandParameter = parameter as ICheckableCommandParameter;
					if (valueCommandParameter != null)
					{
						valueCommandParameter.IsChecked = false;
						valueCommandParameter.Handled = true;
					}
				}
			}

			return false;
		}

		private bool? getAutoSize(DiagramItem item)
		{
			var child = item as IAutoSizeItem;
			if (child != null)
				return child.AutoSize;
			return null;
		}

		private void setAutoSize(DiagramItem item, bool? value)
		{
			var child = item as IAutoSizeItem;
			if (child != null && value != null)
				child.AutoSize = value.Value;
		}

		/// <summary>
		/// Same toggle rule as executeToggleSelected, applied to AutoSize.
		/// </summary>
		private bool executeToggleAutoSize(ICommand command, object parameter)
		{
			if (Enabled)
			{
				ICheckableCommandParameter valueCommandParameter = parameter as ICheckableCommandParameter;
				if (valueCommandParameter != null)
				{
					bool newValue = !(valueCommandParameter.IsChecked ?? false);

					using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
					{
						if (this.setValueForSelectedItems<bool?>(x => getAutoSize(x), (x, value) => setAutoSize(x, value), false, newValue))
							transaction.Commit();
					}

					valueCommandParameter.IsChecked = newValue;
					valueCommandParameter.Handled = true;
				}

				return true;
			}

			return false;
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Any value equal to default(T) counts as "no value", so T should be nullable; with a
		/// plain bool, false would be indistinguishable from unsupported. The first non-default
		/// value is kept, and the first value that differs from it resets the result to default and
		/// stops the scan. The return tells whether any value was found. For example, red, null,
		/// red gives (true, red); red, blue gives (true, null); an empty selection gives (false,
		/// null).
		/// </summary>
		private bool getValueFromSelectedItems<T>(Func<DiagramItem, T> retriever, bool includeGroups, out T value)
		{
			value = default(T);
			bool hasValue = false;
			foreach (Part part in mDiagramControl.SelectedParts)
			{
				var item = part.Data as DiagramItem;
				if (item != null)
				{
					if (includeGroups || !(item is DiagramGroup))
					{
						T newValue = retriever(item);
						if (!EqualityComparer<T>.Default.Equals(newValue, default(T)))
						{
							if (!hasValue)
							{
								value = newValue;
								hasValue = true;
							}
							else if (!EqualityComparer<T>.Default.Equals(value, newValue))
							{
								value = default(T);
								break;
							}
						}
					}
				}
			}

			return hasValue;
		}

		/// <summary>
		/// The same scan as getValueFromSelectedItems, over selected parts whose data is a
		/// DiagramLine, with no group filter.
		/// </summary>
		private bool getValueFromSelectedLines<T>(Func<DiagramLine, T> retriever, out T value)
		{
			value = default(T);
			bool hasValue = false;
			foreach (Part part in mDiagramControl.SelectedParts)
			{
				var item = part.Data as DiagramLine;
				if (item != null)
				{
					T newValue = retriever(item);
					if (!EqualityComparer<T>.Default.Equals(newValue, default(T)))
					{
						if (!hasValue)
						{
							value = newValue;
							hasValue = true;
						}
						else if (!EqualityComparer<T>.Default.Equals(value, newValue))
						{
							value = default(T);
							break;
						}
					}
				}
			}

			return hasValue;
		}

		/// <summary>
		/// Both scans always run. A value present only among items or only among lines wins, and
		/// values that differ between the two give default with true. For example, items all red
		/// and lines blue give (true, null).
		/// </summary>
		private bool getValueFromSelectedParts<T>(Func<DiagramItem, T> itemRetriever, Func<DiagramLine, T> lineRetriever, bool includeGroups, out T value)
		{
			bool hasItemValue = getValueFromSelectedItems<T>(itemRetriever, includeGroups, out value);
			T lineValue;
			bool hasLineValue = getValueFromSelectedLines<T>(lineRetriever, out lineValue);

			if (!hasItemValue)
			{
				if (hasLineValue)
				{
					value = lineValue;
					return true;
				}
				else
					return false;
			}
			else
			{
				if (!hasLineValue)
					return true;

				if (!EqualityComparer<T>.Default.Equals(value, lineValue))
				{
					value = default(T);
					return true;
				}
				else
					return true;
			}
		}

		/// <summary>
		/// Calls the setter only where the current value differs from newValue. The return value is
		/// what callers use to decide whether to commit the transaction.
		/// </summary>
		private bool setValueForSelectedItems<T>(Func<DiagramItem, T> retriever, Action<DiagramItem, T> setter, bool includeGroups, T newValue)
		{
			bool somethingChanged = false;
			foreach (Part part in mDiagramControl.SelectedParts)
			{
				var item = part.Data as DiagramItem;
				if (item != null)
				{
					if (includeGroups || !(item is DiagramGroup))
					{
						if (!EqualityComparer<T>.Default.Equals(retriever(item), newValue))
						{
							setter(item, newValue);
							somethingChanged = true;
						}
					}
				}
			}

			return somethingChanged;
		}

		private bool setValueForSelectedLines<T>(Func<DiagramLine, T> retriever, Action<DiagramLine, T> setter, T newValue)
		{
			bool somethingChanged = false;
			foreach (Part part in mDiagramControl.SelectedParts)
			{
				var item = part.Data as DiagramLine;
				if (item != null)
				{
					if (!EqualityComparer<T>.Default.Equals(retriever(item), newValue))
					{
						setter(item, newValue);
						somethingChanged = true;
					}
				}
			}

			return somethingChanged;
		}

		private bool setValueForSelectedParts<T>(Func<DiagramItem, T> itemRetriever, Action<DiagramItem, T> itemSetter, Func<DiagramLine, T> lineRetriever, Action<DiagramLine, T> lineSetter, bool includeGroups, T newValue)
		{
			// The non-short-circuit | makes sure lines are updated even when the item pass already
			// reported a change.
			return setValueForSelectedItems<T>(itemRetriever, itemSetter, includeGroups, newValue) | setValueForSelectedLines<T>(lineRetriever, lineSetter, newValue);
		}

		/// <summary>
		/// Gets the adjusted extent of the diagram including margins but not including the border.
		/// </summary>
		/// <param name="diagram">The diagram.</param>
		/// <param name="l">The left value.</param>
		/// <param name="t">The top value.</param>
		/// <param name="r">The right value.</param>
		/// <param name="b">The bottom value.</param>
		private static void getDiagramExtentWithMargins(DiagramInfo diagram, out double l, out double t, out double r, out double b)
		{
			// The extremes start inverted, so the first coordinate compared replaces each of them.
			t = double.MaxValue;
			l = double.MaxValue;
			r = double.MinValue;
			b = double.MinValue;

			if (diagram.Items.Count == 0 && diagram.Lines.Count == 0)
			{
				// When empty, use a default size that is similar to the one you would get from the minimum
				// for non-empty diagrams.
				l = 0;
				t = 0;
				r = 100;
				b = 100;
				// Returns before the margin is added, so an empty diagram measures exactly 100 by
				// 100 units.
				return;
			}

			// Created only when a drop-down needs measuring. It is keyed by font family and size
			// and lives only for this call.
			Dictionary<FontHeightKey, double> fontHeightCache = null;
			foreach (DiagramItem item in diagram.Items)
			{
				double ctop = item.Location.Y;
				double cleft = item.Location.X;
				double cright = cleft + item.Width;
				double cbottom = ctop + item.Height;

				var combobox = item as DiagramComboBox;
				if (combobox != null && combobox.ShowDropDown)
				{
					// The count is one less than the number of text parts; for example, four parts
					// give three drop-down rows.
					int dropDownCount = DiagramTextHelper.CountMultitextParts(combobox.Text) - 1;
					if (dropDownCount > 0)
					{
						if (fontHeightCache == null)
							fontHeightCache = new Dictionary<FontHeightKey, double>();

						FontHeightKey key = new FontHeightKey(combobox.FontFamily, combobox.FontSize);
						double heightPerDropDown;
						if (!fontHeightCache.TryGetValue(key, out heightPerDropDown))
						{
							var textBlock = new System.Windows.Controls.TextBlock();
							if (!string.IsNullOrEmpty(combobox.FontFamily))
								textBlock.FontFamily = new System.Windows.Media.FontFamily(combobox.FontFamily);

							textBlock.FontSize = combobox.FontSize;

							// No text is set on the block, so the height taken is its layout
							// height for this font family and size alone.
							textBlock.Measure(new Size(0, 0));
							textBlock.Arrange(new Rect(0, 0, 0, 0));

							textBlock.UpdateLayout();

							// Two units are added per row. For example, a measured height of 16
							// with three rows adds 18 × 3 + 2 = 56 to the bottom.
							heightPerDropDown = textBlock.ActualHeight + 2;
							fontHeightCache.Add(key, heightPerDropDown);
						}

						cbottom += (heightPerDropDown * dropDownCount) + 2;
					}
					else
					{
						// An open drop-down with no rows still extends the bottom by 3 units.
						cbottom += 3;
					}
				}

				// Replaces the item box, drop-down included, with the bounding box of its rotated
				// shape, so the extent covers rotated corners.
				Rect rect = getAngleAdjustedRect(cleft, ctop, cright, cbottom, item.Angle);
				cleft = rect.Left;
				ctop = rect.Top;
				cright = rect.Left + rect.Width;
				cbottom = rect.Top + rect.Height;

				if (ctop < t)
					t = ctop;
				if (ctop > b)
					b = ctop;

				if (cbottom < t)
					t = cbottom;
				if (cbottom > b)
					b = cbottom;

				if (cleft < l)
					l = cleft;
				if (cleft > r)
					r = cleft;

				if (cright < l)
					l = cright;
				if (cright > r)
					r = cright;
			}

			// Lines contribute only their points.
			foreach (DiagramLine line in diagram.Lines)
			{
				foreach (Point point in line.Points)
				{
					if (point.Y < t)
						t = point.Y;
					if (point.Y > b)
						b = point.Y;

					if (point.X < l)
						l = point.X;
					if (point.X > r)
						r = point.X;
				}
			}

			// The margin is applied on every side, so both width and height grow by twice
			// DiagramImageMargin.
			t -= DiagramImageMargin;
			l -= DiagramImageMargin;
			r += DiagramImageMargin;
			b += DiagramImageMargin;
		}

		/// <summary>
		/// Returns the axis-aligned bounding box of the rectangle rotated about its centre. The
		/// angle is first turned into 360 minus the angle and folded into 0 to 360; for example, 30
		/// becomes 330 and 400 becomes 320.
		/// </summary>
		private static Rect getAngleAdjustedRect(double left, double top, double right, double bottom, double angle)
		{
			angle = 360 - angle;
			if (angle < 0)
				angle = 360 - ((-angle) % 360);
			else
				angle = angle % 360;

			double width = right - left;
			double height = bottom - top;

			// At 0 or 180 degrees the box is unchanged; at 90 or 270 its width and height swap
			// about the centre. For example, 100 by 40 at the origin turned 90 degrees gives
			// Rect(30, -30, 40, 100).
			if (angle == 0 || angle == 180)
				return new Rect(left, top, width, height);

			double rw = width / 2;
			double rh = height / 2;
			Point originalCenter = new Point(left + rw, top + rh);

			if (angle == 90 || angle == 270)
				return new Rect(originalCenter.X - rh, originalCenter.Y - rw, height, width);

			// The angle of the half-diagonal from the centre to a corner, in degrees; for 100 by
			// 40 it is atan2(20, 50), about 21.8.
			double originalAngle = Math.Atan2(rh, rw) / Math.PI * 180;

			double actualAngle = (originalAngle + angle) % 360;
			double a = (actualAngle / 180) * Math.PI;
			double originalRadius = Math.Sqrt(rw * rw + rh * rh);
			// Y is subtracted because the angle is measured with y pointing up. This point is the
			// top-right corner rotated by angle, and corner two below is the bottom-right corner
			// at minus originalAngle.
			Point angledCornerOne = new Point(originalCenter.X + (Math.Cos(a) * originalRadius), originalCenter.Y - (Math.Sin(a) * originalRadius));

			actualAngle = (-originalAngle + angle);
			if (actualAngle < 0)
				actualAngle = 360 - ((-actualAngle) % 360);
			else
				actualAngle = actualAngle % 360;
			a = (actualAngle / 180) * Math.PI;
			Point angledCornerTwo = new Point(originalCenter.X + (Math.Cos(a) * originalRadius), originalCenter.Y - (Math.Sin(a) * originalRadius));


			double l, t, r, b;
			// In each quadrant two edges come straight from the rotated corners, and the opposite
			// two are mirrored through the centre, since (left + left) + width − x equals 2 ×
			// centreX − x. For example, 100 by 40 at the origin with angle 30 gives corner one ≈
			// (83.3, −22.3) and corner two ≈ (103.3, 12.3), so the box is (−3.3, −22.3) to (103.3,
			// 62.3), or 106.6 by 84.6.
			if (angle <= 180)
				if (angle <= 90)
				{
					t = angledCornerOne.Y;
					l = (left + left) + width - angledCornerTwo.X;
					b = (top + top) + height - angledCornerOne.Y;
					r = angledCornerTwo.X;
				}
				else
				{
					t = angledCornerTwo.Y;
					l = angledCornerOne.X;
					b = (top + top) + height - angledCornerTwo.Y;
					r = (left + left) + width - angledCornerOne.X;
				}
			else
				if (angle <= 270)
				{
					t = (top + top) + height - angledCornerOne.Y;
					l = angledCornerTwo.X;
					b = angledCornerOne.Y;
					r = (left + left) + width - angledCornerTwo.X;
				}
				else
				{
					t = (top + top) + height - angledCornerTwo.Y;
					l = (left + left) + width - angledCornerOne.X;
					b = angledCornerTwo.Y;
					r = angledCornerOne.X;
				}
			return new Rect(l, t, r - l, b - t);
		}

		/// <summary>
		/// A NaN dpi falls back to DefaultDpi. The extent is rounded up to whole units, scaled by
		/// dpi / DefaultDpi and rounded up again. For example, an extent 250.3 wide becomes 251,
		/// and at twice DefaultDpi the image is 502 wide.
		/// </summary>
		internal static Size GetDiagramImageSize(DiagramInfo diagram, double dpi)
		{
			double l;
			double t;
			double r;
			double b;
			getDiagramExtentWithMargins(diagram, out l, out t, out r, out b);

			if (double.IsNaN(dpi))
				dpi = DefaultDpi;

			double w = (int)Math.Ceiling(r - l);
			double h = (int)Math.Ceiling(b - t);
			const double factor = 1.0;
			return new Size(
				(int)Math.Ceiling(w * factor * dpi / DefaultDpi),
				(int)Math.Ceiling(h * factor * dpi / DefaultDpi)
			);
		}
		#endregion
	}
}
