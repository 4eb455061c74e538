/*
 * Pairs of handlers back the diagram ribbon: each can-handler reads the current value from the
 * selected lines, items or parts, writes it into the control's command parameter as UpdatedValue
 * or IsChecked, and returns whether the command is enabled. Each execute-handler takes the chosen
 * value from the parameter and writes it to every selected element it applies to. Small
 * per-property getters and setters are passed as delegates to shared selection helpers, so both
 * halves of a command look at the same elements. Every write runs inside a ModelTransaction named
 * with the command text, committed only when something changed, and every handler returns false
 * while Enabled is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Northwoods.GoXam;
using Ralbevio.LannoRex.Dna.Diagram;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Northwoods.GoXam.Layout;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows;


namespace Ralbevio.LannoRex.Dna.UI.Diagram {
    /// <summary>
    /// This class supports the diagram ribbon controls.
    /// </summary>
    partial class DiagramUI : NotifyPropertyChanged, IInterfaceScope, System.Windows.IWeakEventListener {
        #region CanSetLineArrowheads

        /// <summary>
        /// Enables the arrowhead control when the selection helper accepts the selected lines, and
        /// reports their arrowhead setup so the gallery can show the current choice; when the
        /// helper yields no setup, null is reported and no choice is shown.
        /// </summary>
        private bool canSetLineArrowheads(ICommand command, object parameter) {
            ArrowheadSetup? setup;

            if (Enabled && getValueFromSelectedLines(getLineArrowheads, out setup)) {
                ObjectValueCommandParameter valueParameter = parameter as ObjectValueCommandParameter;

                if (valueParameter != null) {
                    if (setup.HasValue) {
                        valueParameter.UpdatedValue = setup.Value;
                    }
                    else {
                        valueParameter.UpdatedValue = null;
                    }

                    valueParameter.Handled = true;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Bundles the four arrowhead properties of a line into one ArrowheadSetup so the helpers
        /// can read and apply them as a single value.
        /// </summary>
        private ArrowheadSetup? getLineArrowheads(DiagramLine line) {
            return new ArrowheadSetup(line.FromArrowhead, line.ToArrowhead, line.FromArrowDirection, line.ToArrowDirection);
        }

        #endregion
        #region ExecuteSetLineArrowheads
        /// <summary>
        /// Applies the chosen ArrowheadSetup to the selected lines in one transaction; an action
        /// other than SetValue, or a value that is not an ArrowheadSetup, falls through and returns
        /// false.
        /// </summary>
        private bool executeSetLineArrowheads(ICommand command, object parameter) {
            ObjectValueCommandParameter valueParameter = parameter as ObjectValueCommandParameter;

            if (Enabled && valueParameter != null) {
                if (valueParameter.Action == ValueCommandParameterAction.Commit && valueParameter.Value is ArrowheadSetup) {
                    ArrowheadSetup setup = (ArrowheadSetup) valueParameter.Value;

                    using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command))) {
                        // The setter copies all four fields, so both ends of every affected line
                        // take the chosen setup; the cast assumes the helper hands back the
                        // non-null setup given as its last argument.
                        bool changed = setValueForSelectedLines<ArrowheadSetup?>(getLineArrowheads, delegate(DiagramLine line, ArrowheadSetup? value) {
                            ArrowheadSetup newSetup = (ArrowheadSetup) value;

                            line.FromArrowhead = newSetup.FromArrowhead;
                            line.ToArrowhead = newSetup.ToArrowhead;
                            line.FromArrowDirection = newSetup.FromDirection;
                            line.ToArrowDirection = newSetup.ToDirection;
                        }, setup);

                        // Handled is set whether or not any line actually changed, so the ribbon
                        // treats the command as processed either way.
                        valueParameter.Handled = true;

                        // Commit only when at least one line changed; otherwise the using block
                        // disposes the transaction without a commit.
                        if (changed) {
                            transaction.Commit();
                        }
                    }

                    return true;
                }
            }
            return false;
        }
        #endregion
        #region CanSetLineCurvature

        /// <summary>
        /// Same pattern as the arrowhead check, but for LineType: enabled when the helper accepts
        /// the selected lines, with their line type reported, or null when none comes back.
        /// </summary>
        private bool canSetLineCurvature(ICommand command, object parameter) {
            LineType? lineType;

            if (Enabled && getValueFromSelectedLines(getLineType, out lineType)) {
                ObjectValueCommandParameter valueParameter = parameter as ObjectValueCommandParameter;

                if (valueParameter != null) {
                    if (lineType.HasValue) {
                        valueParameter.UpdatedValue = lineType.Value;
                    }
                    else {
                        valueParameter.UpdatedValue = null;
                    }
                    valueParameter.Handled = true;
                }
                return true;
            }

            return false;
        }

        private LineType? getLineType(DiagramLine line) {
            return line.LineType;
        }

        #endregion
        #region ExecuteSetLineCurvature

        /// <summary>
        /// Curvature walks SelectedParts directly instead of using setValueForSelectedLines,
        /// because each line's Link must also be reached to flag its route.
        /// </summary>
        private bool executeSetLineCurvature(ICommand command, object parameter) {
            ObjectValueCommandParameter valueParameter = parameter as ObjectValueCommandParameter;

            if (Enabled && valueParameter != null) {
                if (valueParameter.Action == ValueCommandParameterAction.Commit && valueParameter.Value is LineType) {
                    LineType lineType = (LineType) valueParameter.Value;

                    using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command))) {
                        bool changed = false;

                        // The chosen type is stored on the diagram control before any line is
                        // checked, so it is stored even when every selected line already has this
                        // type.
                        mDiagramControl.LastSelectedLineType = lineType;

                        foreach (Part part in mDiagramControl.SelectedParts) {
                            Link link = part as Link;
                            DiagramLine data = link != null ? link.Data as DiagramLine : null;

                            // Skips non-link parts, links whose data is not a DiagramLine, and
                            // lines already of this type. For example, with two selected lines,
                            // one of type A and one of type B, choosing B changes and flags only
                            // the first.
                            if (link != null && data != null && data.LineType != lineType) {
                                data.LineType = lineType;

                                // Only a route that is a CustomRoute is flagged with NeedsReset; a
                                // line with another route type gets its new LineType without the
                                // flag.
                                CustomRoute route = link.Route as CustomRoute;

                                if (route != null) {
                                    route.NeedsReset = true;
                                }

                                changed = true;
                            }
                        }

                        valueParameter.Handled = true;

                        if (changed) {
                            transaction.Commit();
                        }
                    }

                    return true;
                }
            }
            return false;
        }
        #endregion
        #region CanSetShape

        /// <summary>
        /// Enables the shape gallery when the helper accepts the selected items, and maps the
        /// shared Shape back to its ShapePaletteItemInfo so the gallery can highlight that entry.
        /// </summary>
        private bool canSetShape(ICommand command, object parameter) {
            Shape? shape;

            if (Enabled && getValueFromSelectedItems(getShape, false, out shape)) {
                ShapePaletteItemInfoCommandParameter shapeParameter = parameter as ShapePaletteItemInfoCommandParameter;

                if (shapeParameter != null) {
                    if (shape.HasValue) {
                        ShapePaletteItemInfo shapeInfo = null;

                        // Linear search for the first palette entry with this Shape; if no entry
                        // uses it, shapeInfo stays null and nothing is highlighted.
                        foreach (ShapePaletteItemInfo info in DiagramWindow.PaletteShapes) {
                            if (info.Shape == shape.Value) {
                                shapeInfo = info;
                                break;
                            }
                        }

                        shapeParameter.UpdatedValue = shapeInfo;
                    }
                    else {
                        shapeParameter.UpdatedValue = null;
                    }

                    shapeParameter.Handled = true;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Items that are not DiagramShape yield null, so only shapes contribute a Shape value to
        /// the helper.
        /// </summary>
        private Shape? getShape(DiagramItem item) {
            DiagramShape shape = item as DiagramShape;

            if (shape != null) {
                return shape.Shape;
            }
            else {
                return null;
            }
        }

        #endregion
        #region ExecuteSetShape

        /// <summary>
        /// Sets the chosen palette shape on every selected DiagramShape and then refreshes links
        /// attached to them; a null palette entry or an action other than SetValue returns false
        /// without a transaction.
        /// </summary>
        private bool executeSetShape(ICommand command, object parameter) {
            ShapePaletteItemInfoCommandParameter shapeParameter = parameter as ShapePaletteItemInfoCommandParameter;

            if (Enabled && shapeParameter != null) {
                if (shapeParameter.Action == ValueCommandParameterAction.Commit && shapeParameter.Value != null) {
                    Shape shape = shapeParameter.Value.Shape;

                    using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command))) {
                        // Ids of the shapes the setter touched, gathered so the link pass below
                        // can find lines whose ends sit on them.
                        HashSet<long> changedIds = new HashSet<long>();

                        // The setter ignores its value argument and uses the captured shape, the
                        // same value passed as the last argument.
                        bool changed = setValueForSelectedItems(getShape, delegate(DiagramItem item, Shape? value) {
                            DiagramShape diagramShape = item as DiagramShape;

                            if (diagramShape != null) {
                                diagramShape.Shape = shape;
                                changedIds.Add(diagramShape.Id);
                            }
                        }, false, shape);

                        shapeParameter.Handled = true;

                        if (changed) {
                            // Every link in the diagram is checked, not just selected ones, since
                            // an unselected line can still end at a reshaped node; such a link
                            // gets InvalidateRelationships so GoXam re-evaluates its connection to
                            // the changed node.
                            foreach (Link link in mDiagramControl.Links) {
                                DiagramLine data = link.Data as DiagramLine;

                                if (data != null) {
                                    if (changedIds.Contains(data.FromItemId) || changedIds.Contains(data.ToItemId)) {
                                        link.InvalidateRelationships();
                                    }
                                }
                            }

                            // The link refresh runs before Commit, so it falls inside the same
                            // transaction as the shape change.
                            transaction.Commit();
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        #endregion
        #region CanSetImage

        /// <summary>
        /// Enables picture commands in two ways: when the helper accepts the selected items, the
        /// gallery is told their picture; otherwise the command stays enabled as long as any
        /// selected part's data is an IImageItem.
        /// </summary>
        private bool canSetImage(ICommand command, object parameter) {
            if (Enabled) {
                ImageSource image;

                if (getValueFromSelectedItems(getImage, false, out image)) {
                    ImageSourceCommandParameter imageParameter = parameter as ImageSourceCommandParameter;

                    if (imageParameter != null) {
                        // Only pictures known to ImageLibrary are reported; a picture without a
                        // library name, such as one loaded from a file, leaves the gallery with no
                        // selection.
                        if (image != null && ImageLibrary.GetLibraryName(image) != null) {
                            imageParameter.UpdatedValue = image;
                        }
                        else {
                            imageParameter.UpdatedValue = null;
                        }

                        imageParameter.Handled = true;
                    }

                    return true;
                }
                else {
                    // Fallback for when the helper declines, so a selection that still holds a
                    // picture-capable item keeps the command available.
                    foreach (Part part in mDiagramControl.SelectedParts) {
                        if (part.Data is IImageItem) {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private ImageSource getImage(DiagramItem item) {
            IImageItem imageItem = item as IImageItem;

            if (imageItem != null) {
                return imageItem.Image;
            }
            else {
                return null;
            }
        }

        #endregion
        #region ExecuteSetImage

        /// <summary>
        /// Writes the parameter's picture to every selected IImageItem; only the action is checked,
        /// so a null Value is not rejected here and is written as it is.
        /// </summary>
        private bool executeSetImage(ICommand command, object parameter) {
            if (Enabled) {
                ImageSourceCommandParameter imageParameter = parameter as ImageSourceCommandParameter;

                if (imageParameter != null) {
                    if (imageParameter.Action == ValueCommandParameterAction.Commit) {
                        ImageSource image = imageParameter.Value;

                        using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command))) {
                            bool changed = setValueForSelectedItems(getImage, delegate(DiagramItem item, ImageSource value) {
                                IImageItem imageItem = item as IImageItem;

                                if (imageItem != null) {
                                    imageItem.Image = image;
                                }
                            }, false, image);

                            imageParameter.Handled = true;

                            if (changed) {
                                transaction.Commit();
                            }
                        }

                        return true;
                    }
                }
            }
            return false;
        }

        #endregion
        #region CanChooseImage

        /// <summary>
        /// Enabled as soon as one selected part's data is an IImageItem, without consulting the
        /// selection helper.
        /// </summary>
        private bool canChooseImage(ICommand command, object parameter) {
            if (Enabled) {
                foreach (Part part in mDiagramControl.SelectedParts) {
                    if (part.Data is IImageItem) {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
        #region ExecuteChooseImage

        /// <summary>
        /// Lets the user pick a picture file, decodes its first frame and applies it to the
        /// selected IImageItem items in one transaction; while Enabled it returns true even when
        /// the dialog is cancelled or the file fails to load.
        /// </summary>
        private bool executeChooseImage(ICommand command, object parameter) {
            if (Enabled) {
                OpenFileDialog filePicker = new OpenFileDialog();

                // Two filter entries, the listed picture extensions and all files; with the second
                // any file can be chosen, so decoding can fail and is caught below.
                filePicker.Filter = "Image files (*.bmp;*.gif;*.ico;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.wmp)|*.bmp;*.gif;*.ico;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.wmp|All files (*.*)|*.*";

                // ShowDialog returns a nullable bool, so only an explicit true goes on; false or
                // null skips loading.
                if (ShowDialog(filePicker) == true) {
                    try {
                        using (Stream imageStream = File.Open(filePicker.FileName, FileMode.Open, FileAccess.Read)) {
                            // BitmapCacheOption.OnLoad makes WPF read the whole picture during
                            // decoding, so the frame stays usable after the using block closes the
                            // file stream.
                            BitmapDecoder imageDecoder = BitmapDecoder.Create(imageStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);

                            // Only the first frame is used, so a multi-frame file such as an
                            // animated GIF or a multi-page TIFF contributes just its first image.
                            if (imageDecoder != null && imageDecoder.Frames != null && imageDecoder.Frames.Count > 0 && imageDecoder.Frames[0] != null) {
                                ImageSource image = imageDecoder.Frames[0];

                                using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command))) {
                                    // Unlike executeSetImage, this setter writes its value
                                    // argument, which is the decoded frame passed as the last
                                    // argument.
                                    if (setValueForSelectedItems(getImage, delegate(DiagramItem item, ImageSource value) {
                                        IImageItem imageItem = item as IImageItem;

                                        if (imageItem != null) {
                                            imageItem.Image = value;
                                        }
                                    }, false, image)) {
                                        transaction.Commit();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception) {
                        // Any exception from opening, decoding or applying the picture ends here
                        // and is shown as the invalid-image message instead of propagating.
                        MessageBox(Properties.Resources.DocumentEditor_InvalidImage, Properties.Resources.DialogTitle, MessageBoxButton.OK);
                    }
                }

                return true;
            }

            return false;
        }
        #endregion

        #region CanSizeToImage

        /// <summary>
        /// Decides from the first selected DiagramImage only: enabled when its picture exists, has
        /// nonzero, non-NaN width and height, and is not one of the ImageLibrary pictures; later
        /// DiagramImage parts are never examined.
        /// </summary>
        private bool canSizeToImage(ICommand command, object parameter) {
            if (Enabled) {
                foreach (Part part in mDiagramControl.SelectedParts) {
                    DiagramImage image = part.Data as DiagramImage;

                    if (image != null) {
                        // Zero and NaN dimensions are rejected so the item is never given an empty
                        // or undefined size.
                        return image.Image != null && image.Image.Width != 0.0 && !Double.IsNaN(image.Image.Width) && image.Image.Height != 0.0 && !Double.IsNaN(image.Image.Height) && !ImageLibrary.Images.Contains(image.Image);
                    }
                }
            }

            return false;
        }

        #endregion
        #region ExecuteSizeToImage

        /// <summary>
        /// Resizes every selected DiagramImage that passes the same picture test, each in its own
        /// transaction. The size is the picture's WPF Width and Height in device-independent units,
        /// so a 240 by 160 pixel bitmap at 192 dpi makes the item 120 by 80.
        /// </summary>
        private bool executeSizeToImage(ICommand command, object parameter) {
            if (Enabled) {
                foreach (Part part in mDiagramControl.SelectedParts) {
                    DiagramImage image = part.Data as DiagramImage;

                    if (image != null) {
                        if (image.Image != null && image.Image.Width != 0.0 && !Double.IsNaN(image.Image.Width) && image.Image.Height != 0.0 && !Double.IsNaN(image.Image.Height) && !ImageLibrary.Images.Contains(image.Image)) {
                            using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command))) {
                                image.Width = image.Image.Width;
                                image.Height = image.Image.Height;

                                transaction.Commit();
                            }
                        }
                    }
                }

                return true;
            }
            return false;
        }
        #endregion

        #region CanSetOpacity

        /// <summary>
        /// Reports the shared opacity of the selected items and lines to the numeric control and
        /// returns the helper's result as the enabled state; UpdatedValue and Handled are set even
        /// when the helper returns false.
        /// </summary>
        private bool canSetOpacity(ICommand command, object parameter) {
            if (Enabled) {
                NullableDoubleValueCommandParameter opacityParameter = parameter as NullableDoubleValueCommandParameter;

                if (opacityParameter != null) {
                    double? opacity = null;
                    // Both getOpacity overloads are passed, and the compiler picks the DiagramItem
                    // or the DiagramLine overload by the delegate type each argument position
                    // expects.
                    bool result = getValueFromSelectedParts(getOpacity, getOpacity, false, out opacity);

                    opacityParameter.UpdatedValue = opacity;
                    opacityParameter.Handled = true;

                    return result;
                }
            }
            return false;
        }

        private double? getOpacity(DiagramItem item) {
            return item.Opacity;
        }

        private double? getOpacity(DiagramLine line) {
            return line.Opacity;
        }

        /// <summary>
        /// A null opacity leaves the element unchanged; both setters write only when a value is
        /// present.
        /// </summary>
        private void setOpacity(DiagramItem item, double? opacity) {
            if (opacity.HasValue) {
                item.Opacity = opacity.Value;
            }
        }

        private void setOpacity(DiagramLine line, double? opacity) {
            if (opacity.HasValue) {
                line.Opacity = opacity.Value;
            }
        }

        #endregion
        #region ExecuteSetOpacity

        /// <summary>
        /// Applies the entered opacity to the selected items and lines; an empty entry returns
        /// false with nothing changed and the parameter not marked handled.
        /// </summary>
        private bool executeSetOpacity(ICommand command, object parameter) {
            if (Enabled) {
                NullableDoubleValueCommandParameter opacityParameter = parameter as NullableDoubleValueCommandParameter;

                if (opacityParameter != null) {
                    if (opacityParameter.Value.HasValue) {
                        using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command))) {
                            if (setValueForSelectedParts(getOpacity, setOpacity, getOpacity, setOpacity, false, opacityParameter.Value)) {
                                transaction.Commit();
                            }
                        }

                        // Echoing the value back lets the control show what was applied, even when
                        // every element already had it and nothing was committed.
                        opacityParameter.UpdatedValue = opacityParameter.Value;
                        opacityParameter.Handled = true;

                        return true;
                    }
                }
            }
            return false;
        }

        #endregion
        #region CanSetImageSize

        /// <summary>
        /// Enables the size buttons when the helper accepts the selected items; each button carries
        /// its size as an int Tag and is checked when the selection's size equals it.
        /// </summary>
        private bool canSetImageSize(ICommand command, object parameter) {
            if (Enabled) {
                int? imageSize;

                if (getValueFromSelectedItems(getImageSize, false, out imageSize)) {
                    ICheckableCommandParameter sizeParameter = parameter as ICheckableCommandParameter;

                    if (sizeParameter != null && sizeParameter.Tag is int) {
                        int size = (int) sizeParameter.Tag;

                        // Lifted nullable equality is already false when imageSize is null; for
                        // example, a size of 32 from the helper checks the button whose Tag is 32,
                        // while a null size leaves every size button unchecked.
                        sizeParameter.IsChecked = (imageSize == size && imageSize.HasValue);
                        sizeParameter.Handled = true;
                    }

                    return true;
                }
            }

            return false;
        }

        private int? getImageSize(DiagramItem item) {
            IImageSizeItem sizeItem = item as IImageSizeItem;

            if (sizeItem != null) {
                return sizeItem.ImageSize;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Items that are not IImageSizeItem, and a null value, are left untouched.
        /// </summary>
        private void setImageSize(DiagramItem item, int? value) {
            IImageSizeItem sizeItem = item as IImageSizeItem;

            if (sizeItem != null && value.HasValue) {
                sizeItem.ImageSize = value.Value;
            }
        }

        #endregion
        #region ExecuteSetImageSize

        /// <summary>
        /// The size comes from the pressed button's Tag, so a parameter without an int Tag returns
        /// false and changes nothing.
        /// </summary>
        private bool executeSetImageSize(ICommand command, object parameter) {
            if (Enabled) {
                ICheckableCommandParameter sizeParameter = parameter as ICheckableCommandParameter;

                if (sizeParameter != null && sizeParameter.Tag is int) {
                    int size = (int) sizeParameter.Tag;

                    using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command))) {
                        // The int size converts implicitly to int? to match the generic helper's
                        // type argument.
                        if (setValueForSelectedItems<int?>(getImageSize, setImageSize, false, size)) {
                            transaction.Commit();
                        }
                    }

                    sizeParameter.Handled = true;

                    return true;
                }
            }
            return false;
        }

        #endregion
        #region CanSetImageAlignment

        /// <summary>
        /// Walks the selection directly, skipping DiagramGroup data, to find out whether all
        /// remaining IImageAlignmentItem items share one alignment.
        /// </summary>
        private bool canSetImageAlignment(ICommand command, object parameter) {
            if (Enabled) {
                ImageAlignment? lastAlignment = null;
                bool hasValue = false;
                bool hasHAlignment = false;
                bool hasVAlignment = false;

                foreach (Part part in mDiagramControl.SelectedParts) {
                    IImageAlignmentItem alignmentItem = part.Data as IImageAlignmentItem;

                    if (alignmentItem != null && !(alignmentItem is DiagramGroup)) {
                        // Horizontal and vertical support are read from the first qualifying item
                        // only; later items are compared on alignment alone.
                        if (!hasValue) {
                            hasValue = true;
                            if (alignmentItem.SupportsHorizontalImageAlignments) {
                                hasHAlignment = true;
                            }
                            if (alignmentItem.SupportsVerticalImageAlignments) {
                                hasVAlignment = true;
                            }
                            lastAlignment = alignmentItem.ImageAlignment;
                        }
                        else {
                            // The first item set lastAlignment, so .Value is present here; a
                            // mismatch clears it and stops the loop. For example, if the first
                            // item is Left and the second Right, lastAlignment becomes null and no
                            // alignment button is checked.
                            if (alignmentItem.ImageAlignment != lastAlignment.Value) {
                                lastAlignment = null;
                                break;
                            }
                        }
                    }
                }

                if (hasValue) {
                    ICheckableCommandParameter alignmentParameter = parameter as ICheckableCommandParameter;

                    if (alignmentParameter != null && alignmentParameter.Tag is ImageAlignment) {
                        ImageAlignment alignment = (ImageAlignment) alignmentParameter.Tag;

                        alignmentParameter.IsChecked = (lastAlignment.HasValue && lastAlignment.Value == alignment);
                        alignmentParameter.Handled = true;

                        // Left and Right buttons are enabled by the first item's horizontal
                        // support, and every other alignment by its vertical support.
                        if (alignment == ImageAlignment.Left || alignment == ImageAlignment.Right) {
                            return hasHAlignment;
                        }
                        else {
                            return hasVAlignment;
                        }
                    }

                    // A parameter without an ImageAlignment Tag still gets an enabled command
                    // whenever a qualifying item exists.
                    return true;
                }
            }

            return false;
        }

        private ImageAlignment? getImageAlignment(DiagramItem item) {
            IImageAlignmentItem alignmentItem = item as IImageAlignmentItem;

            if (alignmentItem != null) {
                return alignmentItem.ImageAlignment;
            }

            return null;
        }

        /// <summary>
        /// Writes the alignment only if the item supports its axis: Left and Right need horizontal
        /// support and other values need vertical support, so pressing Left on a mixed selection
        /// changes only the horizontally capable items.
        /// </summary>
        private void setImageAlignment(DiagramItem item, ImageAlignment? value) {
            IImageAlignmentItem alignmentItem = item as IImageAlignmentItem;

            if (alignmentItem != null && value.HasValue) {
                bool shouldSet;

                if (value.Value == ImageAlignment.Left || value.Value == ImageAlignment.Right) {
                    shouldSet = alignmentItem.SupportsHorizontalImageAlignments;
                }
                else {
                    shouldSet = alignmentItem.SupportsVerticalImageAlignments;
                }
                if (shouldSet) {
                    alignmentItem.ImageAlignment = value.Value;
                }
            }
        }

        #endregion
        #region ExecuteSetImageAlignment

        /// <summary>
        /// Applies the pressed button's alignment through setImageAlignment, so each item that
        /// lacks support for that axis is skipped on its own.
        /// </summary>
        private bool executeSetImageAlignment(ICommand command, object parameter) {
            if (Enabled) {
                ICheckableCommandParameter alignmentParameter = parameter as ICheckableCommandParameter;

                if (alignmentParameter != null && alignmentParameter.Tag is ImageAlignment) {
                    ImageAlignment alignment = (ImageAlignment) alignmentParameter.Tag;

                    using (ModelTransaction transaction = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command))) {
                        if (setValueForSelectedItems<ImageAlignment?>(getImageAlignment, setImageAlignment, false, alignment)) {
                            transaction.Commit();
                        }
                    }

                    alignmentParameter.Handled = true;

                    return true;
                }
            }
            return false;
        }
        #endregion

        #region CanSetValue

        /// <summary>
        /// Reports the shared numeric Value of the selected IValueItem items; like canSetOpacity,
        /// it sets UpdatedValue and Handled even when the helper returns false.
        /// </summary>
        private bool canSetValue(ICommand command, object parameter) {
            if (Enabled) {
                NullableDoubleValueCommandParameter valueParameter = parameter as NullableDoubleValueCommandParameter;

                if (valueParameter != null) {
                    double? value = null;
                    bool result = getValueFromSelectedItems(getValue, false, out value);

                    valueParameter.UpdatedValue = value;
                    valueParameter.Handled = true;

                    return result;
                }
            }
            return false;
        }

        private double? getValue(DiagramItem item) {
            IValueItem valueItem = item as IValueItem;

            if (valueItem != null) {
                return valueItem.Value;
            }

            return null;
        }

        /// <summary>
        /// Items that are not IValueItem, and a null value, are ignored.
        /// </summary>
        private void setValue(DiagramItem item, double? value) {
            IValueItem valueItem = item as IValueItem;

            if (valueItem != null && value.HasValue) {
                valueItem.Value = value.Value;
            }
        }

        #endregion
    }
}
