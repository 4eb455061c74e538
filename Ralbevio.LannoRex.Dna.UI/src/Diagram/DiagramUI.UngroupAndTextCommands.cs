/*
 * Handles ribbon commands that act on the diagram selection: ungrouping, aligning content inside
 * shapes, and setting font family, size, bold, italic, underline and text color. Each can* method
 * reports whether its command applies and writes the selection's current state into the command
 * parameter, as a checked state or an updated value. Each execute* method makes its changes inside
 * a ModelTransaction named from the command text and commits only when something changed. Text
 * properties go through paired item and line getter and setter delegates handed to
 * getValueFromSelectedParts and setValueForSelectedParts. Every handler returns false when Enabled
 * is false.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Input;

using Ralbevio.LannoRex.Dna.Diagram;
using Northwoods.GoXam.Model;

using Color = System.Windows.Media.Color;
using DiagramFontStyles = Ralbevio.LannoRex.Dna.Diagram.FontStyles;

namespace Ralbevio.LannoRex.Dna.UI.Diagram {
  internal partial class DiagramUI : NotifyPropertyChanged, IInterfaceScope, IWeakEventListener {
    /// <summary>
    /// Collects every selected DiagramGroup, moves each group's subitems to that group's own
    /// parent, removes the group node, then selects the freed items. Returns true only when at
    /// least one group was found, so a selection with no groups returns false and nothing changes.
    /// </summary>
    private bool executeUngroup(ICommand command, object parameter) {
			if (Enabled)
      {
        List<DiagramGroup> selectedGroups = new List<DiagramGroup>(mDiagramControl.SelectedParts.Count);
				foreach (var part in mDiagramControl.SelectedParts)
				{
					DiagramGroup group = part.Data as DiagramGroup;
					if (group != null)
						selectedGroups.Add(group);
				}
				if (selectedGroups.Count > 0)
				{
					// Kept across all groups so the whole set of freed items can be selected once
					// the transaction has ended.
					List<DiagramItem> ungroupedItems = new List<DiagramItem>();
					using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
					{
						// Both casts assume the control is a GoXam Diagram whose model implements
						// ISubGraphModel; otherwise they throw InvalidCastException.
						ISubGraphModel model = (ISubGraphModel)((Northwoods.GoXam.Diagram)mDiagramControl).Model;
						foreach (DiagramGroup group in selectedGroups)
						{
							DiagramItem parentItem;
							// A ParentGroupId of 0 is treated as having no parent group, so the
							// subitems are moved with a null parent, to the top level.
							if (group.ParentGroupId != 0)
								parentItem = Diagram.Items.GetById(group.ParentGroupId);
							else
								parentItem = null;
							// Walks from the last index down, so the loop still visits every id
							// even if setGroup removes entries from SubitemIds as it reparents
							// them.
							for (int i = group.SubitemIds.Count - 1; i >= 0; i--)
							{
								DiagramItem item = Diagram.Items.GetById(group.SubitemIds[i]);
								setGroup(model, item, parentItem);
								ungroupedItems.Add(item);
							}
							// The group node is removed only after all of its subitems have been
							// moved out of it.
							model.RemoveNode(group);
						}
						transaction.Commit();
					}
					// The selection is rebuilt after the transaction has closed, and freed items
					// for which FindNodeForData returns no node part are skipped.
					mDiagramControl.SelectedParts.Clear();
					foreach (DiagramItem ungroupedItem in ungroupedItems)
					{
						var part = mDiagramControl.PartManager.FindNodeForData(ungroupedItem, ((Northwoods.GoXam.Diagram)mDiagramControl).Model);
						if (part != null)
							mDiagramControl.SelectedParts.Add(part);
					}
					return true;
				}
      }
      return false;
    }

    /// <summary>
    /// Enabled only when the selection holds at least one DiagramItem that is not a group. The
    /// supported alignment mask is taken from the first such item, and the common alignment is kept
    /// only while every such item agrees.
    /// </summary>
    private bool canAlignContent(ICommand command, object parameter) {
      if (Enabled) {
        // For example, two items aligned TopLeft keep TopLeft here, while TopLeft and MiddleCenter
        // set it to null at the first mismatch and end the loop.
        ContentAlignment? commonAlignment = null;
        ContentAlignment alignments = 0;
        bool foundItem = false;
        foreach (var part in mDiagramControl.SelectedParts) {
          DiagramItem item = part.Data as DiagramItem;
          if (item != null && !(item is DiagramGroup))
          {
            if (false == foundItem)
            {
              foundItem = true;
              alignments |= item.SupportedContentAlignments;
              commonAlignment = item.ContentAlignment;
            }
            else if (item.ContentAlignment != commonAlignment.Value)
						{
							commonAlignment = null;
							break;
						}
          }
        }
				if (foundItem)
				{
					// When the parameter is tagged with a ContentAlignment, as for one button per
					// alignment, the button is checked only if it matches the common alignment.
					// Any other parameter simply gets true.
					ICheckableCommandParameter alignmentParameter = parameter as ICheckableCommandParameter;
					if (alignmentParameter != null && alignmentParameter.Tag is System.Drawing.ContentAlignment)
					{
						ContentAlignment alignment = (ContentAlignment)alignmentParameter.Tag;
						alignmentParameter.IsChecked = commonAlignment.HasValue && commonAlignment.Value == alignment;
						alignmentParameter.Handled = true;
						// Each ContentAlignment value is a single bit, so the AND tests membership
						// in the mask. For example, a mask of TopLeft|MiddleCenter with a
						// MiddleCenter tag gives a nonzero result, which enables the button.
						return (alignment & alignments) != 0;
					}
					else
						return true;
				}
      }
      return false;
    }
    /// <summary>
    /// Applies the tagged alignment to every selected non-group item that supports it and does not
    /// already have it. Commits only if at least one item changed; otherwise the transaction is
    /// disposed uncommitted. Returns true whenever Enabled is true, even when the parameter carries
    /// no alignment tag.
    /// </summary>
    private bool executeAlignContent(ICommand command, object parameter) {
			if (Enabled)
			{
				ICheckableCommandParameter alignmentParameter = parameter as ICheckableCommandParameter;
				if (alignmentParameter != null && alignmentParameter.Tag is System.Drawing.ContentAlignment)
				{
					ContentAlignment alignment = (ContentAlignment)alignmentParameter.Tag;
					using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
					{
						bool updated = false;
						foreach (var part in mDiagramControl.SelectedParts)
						{
							DiagramItem item = part.Data as DiagramItem;
							if (item != null && !(item is DiagramGroup) && item.ContentAlignment != alignment && (item.SupportedContentAlignments & alignment) != 0)
							{
								item.ContentAlignment = alignment;
								updated = true;
							}
						}
						if (updated)
							transaction.Commit();
						// The button is marked checked and handled whether or not any item
						// changed.
						alignmentParameter.IsChecked = true;
						alignmentParameter.Handled = true;
					}
				}
				return true;
			}
      return false;
    }







    /// <summary>
    /// Enabled when the selection yields a font family. The picker then shows the typeface that
    /// FontItemsCollection.Instance.Find returns for that name.
    /// </summary>
    private bool canSetFontFamily(ICommand command, object parameter) {
			if (Enabled && getValueFromSelectedParts<string>(getFontFamily, getFontFamily, false, out string fontFamily)) {
				var ValueParameter = parameter as TypefaceValueCommandParameter;
				if (ValueParameter != null) {
					ValueParameter.UpdatedValue = FontItemsCollection.Instance.Find(fontFamily);
					ValueParameter.Handled = true;
				}
				return true;
			}
			return false;
    }
    /// <summary>
    /// Returns null for items whose TextSupport does not include the FontFamily flag.
    /// </summary>
    private string getFontFamily(DiagramItem item) {
      return (item.TextSupport & TextSupportModes.FontFamily) == TextSupportModes.FontFamily
        ? item.FontFamily
        : null;
    }
    private string getFontFamily(DiagramLine line) {
      return line.FontFamily;
    }
    /// <summary>
    /// Acts only on a Commit action with a non-null typeface, so other actions return false and
    /// change nothing. The family is applied by its DisplayName, and items without FontName support
    /// are left alone.
    /// </summary>
    private bool executeSetFontFamily(ICommand command, object parameter) {
			TypefaceValueCommandParameter ValueParameter = parameter as TypefaceValueCommandParameter;
			if (Enabled && ValueParameter != null && ValueParameter.Action == ValueCommandParameterAction.Commit && ValueParameter.Value != null) {
				using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command))) {
          bool updated = setValueForSelectedParts<string>(getFontFamily, (item, value) => {
            if ((item.TextSupport & TextSupportModes.FontFamily) == TextSupportModes.FontFamily)
              item.FontFamily = value;
          }, getFontFamily, (line, value) => {
            line.FontFamily = value;
          }, false, ValueParameter.Value.DisplayName);
					ValueParameter.Handled = true;
					if (updated) {
						// The font is added to the recent list only when at least one item or line
						// actually changed.
						FontItemsCollection.Instance.AddRecentFont(ValueParameter.Value);
						transaction.Commit();
					}
				}
				return true;
			}
			return false;
    }







    /// <summary>
    /// When the gathered size has no value, NaN is passed to the size box instead.
    /// </summary>
    private bool canSetFontSize(ICommand command, object parameter) {
			if (Enabled && getValueFromSelectedParts<double?>(getFontSize, getFontSize, false, out double? fontSize)) {
				var ValueParameter = parameter as DoubleValueCommandParameter;
				if (ValueParameter != null) {
					if (fontSize.HasValue)
						ValueParameter.UpdatedValue = fontSize.Value;
					else
						ValueParameter.UpdatedValue = double.NaN;
					ValueParameter.Handled = true;
				}
				return true;
			}
			return false;
    }
    private double? getFontSize(DiagramItem item) {
      return (item.TextSupport & TextSupportModes.FontFamily) == TextSupportModes.FontFamily
        ? (double?)item.FontSize
        : null;
    }
    private double? getFontSize(DiagramLine line) {
      return line.FontSize;
    }
    /// <summary>
    /// A NaN value is rejected, so a Commit carrying the NaN placeholder from canSetFontSize
    /// changes nothing. The setters' value.Value is safe here because a plain double is passed in.
    /// </summary>
    private bool executeSetFontSize(ICommand command, object parameter) {
			DoubleValueCommandParameter styleParemeter = parameter as DoubleValueCommandParameter;
			if (Enabled && styleParemeter != null && styleParemeter.Action == ValueCommandParameterAction.Commit && !double.IsNaN(styleParemeter.Value)) {
				using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command))) {
          bool updated = setValueForSelectedParts<double?>(getFontSize, (item, value) => {
            if ((item.TextSupport & TextSupportModes.FontFamily) == TextSupportModes.FontFamily)
              item.FontSize = value.Value;
          }, getFontSize, (line, value) => {
            line.FontSize = value.Value;
          }, false, styleParemeter.Value);
					styleParemeter.Handled = true;
					if (updated)
						transaction.Commit();
				}
				return true;
			}
			return false;
    }







    /// <summary>
    /// The bold button's checked state takes the gathered value, which is null whenever that value
    /// has none.
    /// </summary>
    private bool canToggleBold(ICommand command, object parameter) {
			if (Enabled && getValueFromSelectedParts<bool?>(getIsBold, getIsBold, false, out var isSelected)) {
				var toggleParameter = parameter as ICheckableCommandParameter;
				if (toggleParameter != null) {
					toggleParameter.IsChecked = isSelected;
					toggleParameter.Handled = true;
				}
				return true;
			}
			return false;
    }
    /// <summary>
    /// Returns null for items without FontStyles support. Otherwise it reports only the Bold bit,
    /// whatever the other style bits are.
    /// </summary>
    private bool? getIsBold(DiagramItem item) {
      return (item.TextSupport & TextSupportModes.FontStyle) == TextSupportModes.FontStyle
        ? (bool?)((item.FontStyles & DiagramFontStyles.Bold) == DiagramFontStyles.Bold)
        : null;
    }
    private bool? getIsBold(DiagramLine line) {
      return (line.FontStyles & DiagramFontStyles.Bold) == DiagramFontStyles.Bold;
    }
    /// <summary>
    /// The new state inverts the button's checked state, and null counts as unchecked. For example,
    /// a null state gives true, so bold is switched on, and true gives false.
    /// </summary>
    private bool executeToggleBold(ICommand command, object parameter) {
			if (Enabled)
			{
				var toggleParameter = parameter as ICheckableCommandParameter;
				if (toggleParameter != null)
				{
					bool newValue = !(toggleParameter.IsChecked ?? false);
					using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
          {
            if (setValueForSelectedParts<bool?>(getIsBold, (item, value) => {
                if ((item.TextSupport & TextSupportModes.FontStyle) == TextSupportModes.FontStyle)
                {
                  // The value comes from newValue, so it is never null. The null fallback only
                  // satisfies the bool? type.
                  if (value ?? false)
                    item.FontStyles |= DiagramFontStyles.Bold;
                  else
                    item.FontStyles &= ~DiagramFontStyles.Bold;
                }
              }, getIsBold, (line, value) => {
                // Only the Bold bit is set or cleared, so italic and underline on the line stay as
                // they were.
                if (value ?? false)
                  line.FontStyles |= DiagramFontStyles.Bold;
                else
                  line.FontStyles &= ~DiagramFontStyles.Bold;
              }, false, newValue))
              transaction.Commit();
          }
					// The button takes the new state even when no item or line changed.
					toggleParameter.IsChecked = newValue;
					toggleParameter.Handled = true;
				}
				return true;
			}
			return false;
    }







    /// <summary>
    /// Works the same way as canToggleBold, but reads the Italic bit.
    /// </summary>
    private bool canToggleItalic(ICommand command, object parameter) {
			if (Enabled && getValueFromSelectedParts<bool?>(getIsItalic, getIsItalic, false, out var isSelected)) {
				var toggleParameter = parameter as ICheckableCommandParameter;
				if (toggleParameter != null) {
					toggleParameter.IsChecked = isSelected;
					toggleParameter.Handled = true;
				}
				return true;
			}
			return false;
    }
    private bool? getIsItalic(DiagramItem item) {
      return (item.TextSupport & TextSupportModes.FontStyle) == TextSupportModes.FontStyle
        ? (bool?)((item.FontStyles & DiagramFontStyles.Italic) == DiagramFontStyles.Italic)
        : null;
    }
    private bool? getIsItalic(DiagramLine line) {
      return (line.FontStyles & DiagramFontStyles.Italic) == DiagramFontStyles.Italic;
    }
    /// <summary>
    /// Toggles the Italic bit with the same inversion rule as executeToggleBold, where a null
    /// checked state turns italic on.
    /// </summary>
    private bool executeToggleItalic(ICommand command, object parameter) {
			if (Enabled)
			{
				var toggleParameter = parameter as ICheckableCommandParameter;
				if (toggleParameter != null)
				{
					bool newValue = !(toggleParameter.IsChecked ?? false);
					using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
          {
            if (setValueForSelectedParts<bool?>(getIsItalic, (item, value) => {
                if ((item.TextSupport & TextSupportModes.FontStyle) == TextSupportModes.FontStyle)
                {
                  if (value ?? false)
                    item.FontStyles |= DiagramFontStyles.Italic;
                  else
                    item.FontStyles &= ~DiagramFontStyles.Italic;
                }
              }, getIsItalic, (line, value) => {
                if (value ?? false)
                  line.FontStyles |= DiagramFontStyles.Italic;
                else
                  line.FontStyles &= ~DiagramFontStyles.Italic;
              }, false, newValue))
              transaction.Commit();
          }
					toggleParameter.IsChecked = newValue;
					toggleParameter.Handled = true;
				}
				return true;
			}
			return false;
    }







    /// <summary>
    /// Works the same way as canToggleBold, but reads the Underline bit.
    /// </summary>
    private bool canToggleUnderline(ICommand command, object parameter) {
			if (Enabled && getValueFromSelectedParts<bool?>(getIsUnderline, getIsUnderline, false, out var isSelected)) {
				var toggleParameter = parameter as ICheckableCommandParameter;
				if (toggleParameter != null) {
					toggleParameter.IsChecked = isSelected;
					toggleParameter.Handled = true;
				}
				return true;
			}
			return false;
    }
    private bool? getIsUnderline(DiagramItem item) {
      return (item.TextSupport & TextSupportModes.FontStyle) == TextSupportModes.FontStyle
        ? (bool?)((item.FontStyles & DiagramFontStyles.Underline) == DiagramFontStyles.Underline)
        : null;
    }
    private bool? getIsUnderline(DiagramLine line) {
      return (line.FontStyles & DiagramFontStyles.Underline) == DiagramFontStyles.Underline;
    }
    /// <summary>
    /// Toggles the Underline bit with the same inversion rule as executeToggleBold, where a null
    /// checked state turns underline on.
    /// </summary>
    private bool executeToggleUnderline(ICommand command, object parameter) {
			if (Enabled)
			{
				var toggleParameter = parameter as ICheckableCommandParameter;
				if (toggleParameter != null)
				{
					bool newValue = !(toggleParameter.IsChecked ?? false);
					using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
          {
            if (setValueForSelectedParts<bool?>(getIsUnderline, (item, value) => {
                if ((item.TextSupport & TextSupportModes.FontStyle) == TextSupportModes.FontStyle)
                {
                  if (value ?? false)
                    item.FontStyles |= DiagramFontStyles.Underline;
                  else
                    item.FontStyles &= ~DiagramFontStyles.Underline;
                }
              }, getIsUnderline, (line, value) => {
                if (value ?? false)
                  line.FontStyles |= DiagramFontStyles.Underline;
                else
                  line.FontStyles &= ~DiagramFontStyles.Underline;
              }, false, newValue))
              transaction.Commit();
          }
					toggleParameter.IsChecked = newValue;
					toggleParameter.Handled = true;
				}
				return true;
			}
			return false;
    }







    /// <summary>
    /// Reports only whether the command applies. Unlike canSetSpecificTextColor, it writes nothing
    /// into the parameter.
    /// </summary>
    private bool canSetCurrentTextColor(ICommand command, object parameter) {
			return Enabled && getValueFromSelectedParts<Color?>(getTextColor, getTextColor, false, out _);
    }
    /// <summary>
    /// Applies the brush stored on DiagramCommands.SetCurrentTextColor and returns false when none
    /// is set. Items without ContentColor support are skipped, while a line's TextColor is always
    /// set.
    /// </summary>
    private bool executeSetCurrentTextColor(ICommand command, object parameter) {
			SolidColorBrush currentBrush = DiagramCommands.SetCurrentTextColor.CurrentBrush;
			if (Enabled && currentBrush != null) {
				using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command))) {
          bool updated = setValueForSelectedParts<Color?>(getTextColor, (item, value) => {
            if ((item.TextSupport & TextSupportModes.ContentColor) == TextSupportModes.ContentColor)
              item.ContentColor = value.Value;
          }, getTextColor, (line, value) => {
            line.TextColor = value.Value;
          }, false, currentBrush.Color);
					if (updated)
						transaction.Commit();
				}
				return true;
			}
			return false;
    }







    /// <summary>
    /// Shows the gathered color as a new SolidColorBrush, or as null when the gathered value has
    /// none.
    /// </summary>
    private bool canSetSpecificTextColor(ICommand command, object parameter) {
			if (Enabled && getValueFromSelectedParts<Color?>(getTextColor, getTextColor, false, out var color)) {
				var valueParameter = parameter as BrushValueCommandParameter;
				if (valueParameter != null) {
          if (color.HasValue)
            valueParameter.UpdatedValue = new SolidColorBrush(color.Value);
          else
            valueParameter.UpdatedValue = null;
          valueParameter.Handled = true;
        }
				return true;
			}
			return false;
    }
    /// <summary>
    /// Returns null for items whose TextSupport does not include the ContentColor flag.
    /// </summary>
    private Color? getTextColor(DiagramItem item) {
      return (item.TextSupport & TextSupportModes.ContentColor) == TextSupportModes.ContentColor
        ? (Color?)item.ContentColor
        : null;
    }
    private Color? getTextColor(DiagramLine line) {
      return line.TextColor;
    }
    /// <summary>
    /// Only a SolidColorBrush can be applied. Any other brush returns false before a transaction is
    /// opened.
    /// </summary>
    private bool executeSetSpecificTextColor(ICommand command, object parameter) {
			BrushValueCommandParameter brushParemeter = parameter as BrushValueCommandParameter;
			if (Enabled && brushParemeter != null && brushParemeter.Action == ValueCommandParameterAction.Commit)
			{
				SolidColorBrush brush = brushParemeter.Value as SolidColorBrush;
				if (brush == null)	// don't support gradients at he moment, instead a null to prevent gradient fill
					return false;
				using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
        {
          bool updated = setValueForSelectedParts<Color?>(getTextColor, (item, value) => {
            if ((item.TextSupport & TextSupportModes.ContentColor) == TextSupportModes.ContentColor)
              item.ContentColor = value.Value;
          }, getTextColor, (line, value) => {
            line.TextColor = value.Value;
          }, false, brush.Color);
					brushParemeter.Handled = true;
					// Stores the chosen brush as the current text color, so that
					// SetCurrentTextColor applies it next. The reference check avoids reassigning
					// the same instance, and the store happens even when nothing changed.
					if (DiagramCommands.SetCurrentTextColor.CurrentBrush != brush)
						DiagramCommands.SetCurrentTextColor.CurrentBrush = brush;
					if (updated)
						transaction.Commit();
				}
				return true;
			}
			return false;
    }
    /// <summary>
    /// Uses the same availability test as canSetCurrentTextColor.
    /// </summary>
    private bool canChooseTextColor(ICommand command, object parameter) {
			return Enabled && getValueFromSelectedParts<Color?>(getTextColor, getTextColor, false, out _);
    }
	}
}
