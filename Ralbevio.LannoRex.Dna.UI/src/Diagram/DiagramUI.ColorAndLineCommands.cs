/*
 * Implements the ribbon handlers that read and change how the selected diagram parts look: text,
 * fill and outline colour, line weight and line style. Each property has a can-execute handler and
 * an execute handler. The can-execute handler asks getValueFromSelectedItems or
 * getValueFromSelectedParts for the selection's current value and, for value-bearing ribbon
 * controls, writes it back into the command parameter. The execute handler opens a transaction,
 * pushes one value through setValueForSelectedItems or setValueForSelectedParts, and commits only
 * when that call returns true. The same getter overloads for shapes and connectors feed both
 * paths, so one accessor decides both which parts take part and what value they report.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
    #region Using Directives

    using System;

    using System.Windows;
    using System.Windows.Input;

    using ActiproSoftware.Windows.Controls.Ribbon.Input;

    using Ralbevio.LannoRex.Dna.Diagram;

    using Northwoods.GoXam;

    using System.Windows.Media;
    using Ralbevio.LannoRex.Dna.UI.Controls;

    #endregion


    internal partial class DiagramUI : NotifyPropertyChanged, IInterfaceScope, System.Windows.IWeakEventListener
    {
        /// <summary>
        /// Seeds a colour picker with the selection's text colour, then applies the chosen colour
        /// to every selected part that supports it. getTextColor is passed once for shapes and once
        /// for connectors. Returns true whenever Enabled is set, including after a cancelled
        /// dialog; false only when the diagram is disabled.
        /// </summary>
        private bool executeChooseTextColor(System.Windows.Input.ICommand command, object parameter)
        {
            if (this.Enabled)
            {
                ColorPickerDialog dialog = new ColorPickerDialog();
                Color? color;
                // The boolean result is ignored here; only the out colour is used to seed the
                // dialog.
                this.getValueFromSelectedParts(getTextColor, getTextColor, false, out color);
                // Example: if the selection yields null, the dialog opens at opaque black (alpha
                // 0xff, RGB 0, 0, 0); if the selection's text is red, it opens at red.
                dialog.Color = color ?? Color.FromArgb(0xff, 0, 0, 0);
                dialog.InitialColor = dialog.Color;
                dialog.ShowTransparency = true;
                // ShowDialog yields a nullable bool, so both false and null count as cancel, and
                // then nothing is changed or recorded.
                if (this.ShowDialog(dialog) == true)
                {
                    // The using block disposes the transaction on every path, including when the
                    // setter throws; it is committed only if the setter returns true.
                    using (ModelTransaction transaction = this.mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
                    {
                        bool commit = this.setValueForSelectedParts(
                            getTextColor,
                            (item, value) =>
                                {
                                    // Bitwise flag test: an item whose TextSupport includes
                                    // ContentText among other flags still qualifies, while items
                                    // without it are left unchanged. Connectors are handled by the
                                    // separate line setter.
                                    if ((item.TextSupport & Ralbevio.LannoRex.Dna.Diagram.TextSupportModes.ContentColor) == Ralbevio.LannoRex.Dna.Diagram.TextSupportModes.ContentColor)
                                        item.ContentColor = value.Value;
                                }, getTextColor, (line, value) => { line.TextColor = value.Value; }, false, dialog.Color);
                        // The chosen colour becomes the ribbon's current text brush and joins the
                        // recent list, so the button can reapply it later. This step runs even
                        // when the setter returned false.
                        SolidColorBrush brush = new SolidColorBrush(dialog.Color);
                        if (DiagramCommands.SetCurrentTextColor.CurrentBrush != brush)
                        {
                            DiagramCommands.SetCurrentTextColor.CurrentBrush = brush;
                            DiagramCommands.SetCurrentTextColor.AddRecentBrush(brush);
                        }
                        // When commit is false, the using block disposes the transaction without
                        // committing it.
                        if (commit)
                            transaction.Commit();
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Fill is read from shapes only; there is no connector overload of getFillColor, so
        /// connectors never count toward enabling this command.
        /// </summary>
        private bool canSetCurrentFillColor(ICommand command, object parameter)
        {
            if (this.Enabled)
            {
                Color? color;
                return this.getValueFromSelectedItems(getFillColor, false, out color);
            }
            return false;
        }
        /// <summary>
        /// Reapplies the ribbon's remembered fill brush without a dialog. A null CurrentBrush
        /// returns false before any transaction is opened.
        /// </summary>
        private bool executeSetCurrentFillColor(ICommand command, object parameter)
        {
            SolidColorBrush brush = DiagramCommands.SetCurrentFillColor.CurrentBrush;
            if (this.Enabled && brush != null)
            {
                using (ModelTransaction transaction = this.mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
                {
                    bool commit = this.setValueForSelectedItems(
                        getFillColor,
                        (item, value) =>
                        {
                            // Items that do not implement IBackgroundColorItem are skipped,
                            // matching getFillColor, which returns null for them.
                            var setItem = item as IBackgroundColorItem;
                            if (setItem != null)
                            {
                                setItem.BackgroundColor = value.Value;
                            }
                        }, false, brush.Color);
                    if (commit)
                        transaction.Commit();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Besides enabling the command, this reports the selection's current fill back through a
        /// BrushValueCommandParameter so the ribbon control can display it. Other parameter types
        /// only get the enable result.
        /// </summary>
        private bool canSetSpecificFillColor(ICommand command, object parameter)
        {
            Color? color;
            if (this.Enabled && this.getValueFromSelectedItems(getFillColor, false, out color))
            {
                BrushValueCommandParameter colorParameter = parameter as BrushValueCommandParameter;
                if (colorParameter != null)
                {
                    // A colour is wrapped in a new SolidColorBrush; a null colour is passed on as
                    // a null UpdatedValue, so the control shows no brush.
                    if (color != null)
                    {
                        colorParameter.UpdatedValue = new SolidColorBrush(color.Value);
                    }
                    else
                        colorParameter.UpdatedValue = null;
                    // Handled marks the parameter as answered by this handler.
                    colorParameter.Handled = true;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the background colour of items that implement IBackgroundColorItem, and null for
        /// every other item.
        /// </summary>
        private Color? getFillColor(DiagramItem item)
        {
            var itemWithBackground = item as IBackgroundColorItem;
            if (itemWithBackground != null)
            {
                return itemWithBackground.BackgroundColor;
            }
            return null;
        }
        /// <summary>
        /// Applies a brush picked directly in the ribbon. Only the Execute action changes the
        /// diagram; any other action returns false and touches nothing.
        /// </summary>
        private bool executeSetSpecificFillColor(ICommand command, object parameter)
        {
            BrushValueCommandParameter colorParameter = parameter as BrushValueCommandParameter;
            if (this.Enabled && colorParameter != null
                && colorParameter.Action == ValueCommandParameterAction.Commit)
            {
                // Only a SolidColorBrush carries the single colour that is stored. Any other brush
                // type returns false before a transaction is opened.
                SolidColorBrush brush = colorParameter.Value as SolidColorBrush;
                if (brush == null)
                    return false;
                using (ModelTransaction transaction = this.mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
                {
                    bool commit = this.setValueForSelectedItems(
                        getFillColor,
                        (item, value) =>
                        {
                            var setItem = item as IBackgroundColorItem;
                            if (setItem != null)
                            {
                                setItem.BackgroundColor = value.Value;
                            }
                        }, false, brush.Color);
                    // Handled is set whether or not the setter reports a change.
                    colorParameter.Handled = true;
                    // The picked brush becomes the current fill so the main button repeats it.
                    // Unlike the dialog path, it is not added to the recent list.
                    if (DiagramCommands.SetCurrentFillColor.CurrentBrush != brush)
                        DiagramCommands.SetCurrentFillColor.CurrentBrush = brush;
                    if (commit)
                        transaction.Commit();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same test as canSetCurrentFillColor, so the dialog command is available exactly
        /// when the other fill commands are.
        /// </summary>
        private bool canChooseFillColor(ICommand command, object parameter)
        {
            if (this.Enabled)
            {
                Color? color;
                return this.getValueFromSelectedItems(getFillColor, false, out color);
            }
            return false;
        }
        /// <summary>
        /// Same flow as executeChooseTextColor, but it reads and writes fill on shapes only,
        /// through getFillColor and IBackgroundColorItem.
        /// </summary>
        private bool executeChooseFillColor(ICommand command, object parameter)
        {
            if (this.Enabled)
            {
                ColorPickerDialog dialog = new ColorPickerDialog();
                Color? color;
                // The result is ignored; a null colour falls back to opaque black on the next
                // line.
                this.getValueFromSelectedItems(getFillColor, false, out color);
                dialog.Color = color ?? Color.FromArgb(0xff, 0, 0, 0);
                dialog.InitialColor = dialog.Color;
                dialog.ShowTransparency =true;
                if (this.ShowDialog(dialog) == true)
                {
                    using (ModelTransaction transaction = this.mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
                    {
                        bool commit = this.setValueForSelectedItems(
                            getFillColor,
                            (item, value) =>
                            {
                                var setItem = item as IBackgroundColorItem;
                                if (setItem != null)
                                {
                                    setItem.BackgroundColor = value.Value;
                                }
                            }, false, dialog.Color);
                        // This updates the current fill brush and the recent list after the setter
                        // has run, but before the commit.
                        SolidColorBrush brush = new SolidColorBrush(dialog.Color);
                        if (DiagramCommands.SetCurrentFillColor.CurrentBrush != brush)
                        {
                            DiagramCommands.SetCurrentFillColor.CurrentBrush = brush;
                            DiagramCommands.SetCurrentFillColor.AddRecentBrush(brush);
                        }
                        if (commit)
                            transaction.Commit();
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Outline colour is read from both shapes and connectors, so a selection made only of
        /// connectors still enables this command.
        /// </summary>
        private bool canSetCurrentOutlineColor(ICommand command, object parameter)
        {
            if (this.Enabled)
            {
                Color? color;
                return this.getValueFromSelectedParts(getOutlineColor, getOutlineColor, false, out color);
            }
            return false;
        }
        /// <summary>
        /// Reapplies the remembered outline brush. A null CurrentBrush returns false without
        /// opening a transaction.
        /// </summary>
        private bool executeSetCurrentOutlineColor(ICommand command, object parameter)
        {
            SolidColorBrush brush = DiagramCommands.SetCurrentOutlineColor.CurrentBrush;
            if (this.Enabled && brush != null)
            {
                using (ModelTransaction transaction = this.mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
                {
                    // Shapes take the colour through IBorderColorItem and connectors through
                    // line.Color, so a mixed selection gets the same colour on both.
                    bool commit = this.setValueForSelectedParts(
                        getOutlineColor,
                        (item, value) =>
                        {
                            var bordered = item as IBorderColorItem;
                            if (bordered != null)
                                bordered.BorderColor = value.Value;
                        }, getOutlineColor, (line, value) => { line.Color = value.Value; }, false, brush.Color);
                    if (commit)
                        transaction.Commit();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reports the selection's outline colour to the ribbon control in the same way
        /// canSetSpecificFillColor does for fill, but connectors are consulted too.
        /// </summary>
        private bool canSetSpecificOutlineColor(ICommand command, object parameter)
        {
            Color? color;
            if (this.Enabled && this.getValueFromSelectedParts(getOutlineColor, getOutlineColor, false, out color))
            {
                BrushValueCommandParameter colorParameter = parameter as BrushValueCommandParameter;
                if (colorParameter != null)
                {
                    if (color != null)
                    {
                        colorParameter.UpdatedValue = new SolidColorBrush(color.Value);
                    }
                    else
                        colorParameter.UpdatedValue = null;
                    colorParameter.Handled = true;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null for shapes that do not implement IBorderColorItem.
        /// </summary>
        private Color? getOutlineColor(DiagramItem item)
        {
            var itemWithBorder = item as IBorderColorItem;
            if (itemWithBorder != null)
            {
                return itemWithBorder.BorderColor;
            }
            return null;
        }

        /// <summary>
        /// The connector overload reads line.Color directly, with no type test.
        /// </summary>
        private Color? getOutlineColor(DiagramLine line)
        {
            return line.Color;
        }

        /// <summary>
        /// Applies an outline brush picked in the ribbon to shapes and connectors. Non-Execute
        /// actions and non-solid brushes return false without change.
        /// </summary>
        private bool executeSetSpecificOutlineColor(ICommand command, object parameter)
        {
            BrushValueCommandParameter colorParameter = parameter as BrushValueCommandParameter;
            if (this.Enabled && colorParameter != null
                && colorParameter.Action == ValueCommandParameterAction.Commit)
            {
                SolidColorBrush brush = colorParameter.Value as SolidColorBrush;
                if (brush == null)
                    return false;
                using (ModelTransaction transaction = this.mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
                {
                    bool commit = this.setValueForSelectedParts(
                        getOutlineColor,
                        (item, value) =>
                        {
                            var bordered = item as IBorderColorItem;
                            if (bordered != null)
                                bordered.BorderColor = value.Value;
                        }, getOutlineColor, (line, value) => { line.Color = value.Value; }, false, brush.Color);
                    colorParameter.Handled = true;
                    // Only CurrentBrush is updated here; the recent list is left as it is.
                    if (DiagramCommands.SetCurrentOutlineColor.CurrentBrush != brush)
                        DiagramCommands.SetCurrentOutlineColor.CurrentBrush = brush;
                    if (commit)
                        transaction.Commit();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same test as canSetCurrentOutlineColor.
        /// </summary>
        private bool canChooseOutlineColor(ICommand command, object parameter)
        {
            if (this.Enabled)
            {
                Color? color;
                return this.getValueFromSelectedParts(getOutlineColor, getOutlineColor, false, out color);
            }
            return false;
        }
        /// <summary>
        /// Dialog flow for outline colour: it is seeded from shapes and connectors, applied to
        /// both, and the result is recorded as the current and recent outline brush.
        /// </summary>
        private bool executeChooseOutlineColor(ICommand command, object parameter)
        {
            if (this.Enabled)
            {
                ColorPickerDialog dialog = new ColorPickerDialog();
                Color? color;
                // The result is ignored; a null colour makes the dialog start at opaque black.
                this.getValueFromSelectedParts(getOutlineColor, getOutlineColor, false, out color);
                dialog.Color = color ?? Color.FromArgb(0xff, 0, 0, 0);
                dialog.InitialColor = dialog.Color;
                dialog.ShowTransparency = true;
                if (this.ShowDialog(dialog) == true)
                {
                    using (ModelTransaction transaction = this.mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
                    {
                        bool commit = this.setValueForSelectedParts(
                            getOutlineColor,
                            (item, value) =>
                            {
                                var bordered = item as IBorderColorItem;
                                if (bordered != null)
                                    bordered.BorderColor = value.Value;
                            }, getOutlineColor, (line, value) => { line.Color = value.Value; }, false, dialog.Color);
                        SolidColorBrush brush = new SolidColorBrush(dialog.Color);
                        if (DiagramCommands.SetCurrentOutlineColor.CurrentBrush != brush)
                        {
                            DiagramCommands.SetCurrentOutlineColor.CurrentBrush = brush;
                            DiagramCommands.SetCurrentOutlineColor.AddRecentBrush(brush);
                        }
                        if (commit)
                            transaction.Commit();
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enables the weight control and reports the selection's weight through an
        /// ObjectValueCommandParameter as a boxed double, or null.
        /// </summary>
        private bool canSetLineWeight(ICommand command, object parameter)
        {
            double? weight;
            if (this.Enabled && this.getValueFromSelectedParts(getLineWeight, getLineWeight, false, out weight))
            {
                var weightParameter = parameter as ObjectValueCommandParameter;
                if (weightParameter != null)
                {
                    if (weight != null)
                    {
                        // The double is boxed into UpdatedValue, which is why the execute handler
                        // below tests for a double.
                        weightParameter.UpdatedValue = weight.Value;
                    }
                    else
                        weightParameter.UpdatedValue = null;
                    weightParameter.Handled = true;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shape eligibility here depends on the DiagramBorderedItem class, a different test from
        /// the IBorderColorItem interface used for outline colour, so the two commands can accept
        /// different shapes.
        /// </summary>
        private double? getLineWeight(DiagramItem item)
        {
            var itemWithBorder = item as DiagramBorderedItem;
            if (itemWithBorder != null)
            {
                return itemWithBorder.BorderThickness;
            }
            return null;
        }

        /// <summary>
        /// The connector overload reads line.Thickness directly.
        /// </summary>
        private double? getLineWeight(DiagramLine line)
        {
            return line.Thickness;
        }

        private bool executeSetLineWeight(ICommand command, object parameter)
        {
            ObjectValueCommandParameter weightParameter = parameter as ObjectValueCommandParameter;
            // The is-double test guards the unboxing cast below. A boxed 2 (int) fails it and the
            // command returns false, while 2.0 passes and is applied.
            if (this.Enabled && weightParameter != null
                && weightParameter.Action == ValueCommandParameterAction.Commit
                && weightParameter.Value is double)
            {
                {
                    double weight = (double)weightParameter.Value;
                    using (ModelTransaction transaction = this.mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
                    {
                        // Shapes receive the weight as BorderThickness and connectors as
                        // Thickness; shapes that are not DiagramBorderedItem are skipped.
                        bool commit = this.setValueForSelectedParts(
                            getLineWeight,
                            (item, value) =>
                            {
                                var bordered = item as DiagramBorderedItem;
                                if (bordered != null)
                                    bordered.BorderThickness = value.Value;
                            }, getLineWeight, (line, value) => { line.Thickness = value.Value; }, false, weight);
                        // Handled is set before the commit check, so it holds even when nothing
                        // changed.
                        weightParameter.Handled = true;
                        if (commit)
                            transaction.Commit();
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enables the line style control and reports the selection's LineStyle, boxed, or null,
        /// back through the parameter.
        /// </summary>
        private bool canSetLineStyle(ICommand command, object parameter)
        {
            LineStyle? style;
            if (this.Enabled && this.getValueFromSelectedParts(getLineStyle, getLineStyle, false, out style))
            {
                var styleParameter = parameter as ObjectValueCommandParameter;
                if (styleParameter != null)
                {
                    if (style != null)
                    {
                        styleParameter.UpdatedValue = style.Value;
                    }
                    else
                        styleParameter.UpdatedValue = null;
                    styleParameter.Handled = true;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Like getLineWeight, this uses the DiagramBorderedItem test, so weight and style always
        /// apply to the same set of shapes.
        /// </summary>
        private LineStyle? getLineStyle(DiagramItem item)
        {
            var itemWithBorder = item as DiagramBorderedItem;
            if (itemWithBorder != null)
            {
                return itemWithBorder.BorderStyle;
            }
            return null;
        }

        /// <summary>
        /// The connector overload reads line.Style directly.
        /// </summary>
        private LineStyle? getLineStyle(DiagramLine line)
        {
            return line.Style;
        }

        /// <summary>
        /// Applies a LineStyle from the ribbon to bordered shapes and connectors in one
        /// transaction.
        /// </summary>
        private bool executeSetLineStyle(ICommand command, object parameter)
        {
            // styleParameter carries the line style. The Value-is-LineStyle
            // test guards the unboxing cast, and a value of any other type returns false.
            ObjectValueCommandParameter styleParameter = parameter as ObjectValueCommandParameter;
            if (this.Enabled && styleParameter != null
                && styleParameter.Action == ValueCommandParameterAction.Commit
                && styleParameter.Value is LineStyle)
            {
                {
                    LineStyle style = (LineStyle)styleParameter.Value;
                    using (ModelTransaction transaction = this.mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
                    {
                        // Shapes receive the style as BorderStyle and connectors as Style; other
                        // shapes are skipped.
                        bool commit = this.setValueForSelectedParts(
                            getLineStyle,
                            (item, value) =>
                            {
                                var bordered = item as DiagramBorderedItem;
                                if (bordered != null)
                                    bordered.BorderStyle = value.Value;
                            }, getLineStyle, (line, value) => { line.Style = value.Value; }, false, style);
                        // Handled is set whether or not the setter reports a change, and the
                        // commit follows only when it does.
                        styleParameter.Handled = true;
                        if (commit)
                            transaction.Commit();
                    }
                }
                return true;
            }
            return false;
        }
    }
}
