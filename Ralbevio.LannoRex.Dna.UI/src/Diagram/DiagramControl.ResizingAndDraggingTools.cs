/*
 * Extends the GoXam diagram with three tools: a resizing tool, a node dragging tool and a
 * line-label dragging tool. A SnaplineManager is passed to the resize and drag tools when they are
 * constructed. The resizing tool turns each mouse point into new bounds in stages: optional grid
 * rounding, optional projection along the original drag line, clamping in the node's unrotated
 * frame, and a second pass that adds the nearest snapline offset. A tool starts the snapline
 * manager with StartSnaplines when it activates, queries it with UpdateAndGetSnapOffset during the
 * gesture, and tears it down with StopSnaplines on deactivation. The label tool stores a label's
 * offset from the route midpoint inside one transaction and restores the saved offset on cancel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Ink;
using System.Collections;
using Northwoods.GoXam;
using Northwoods.GoXam.Model;
using Northwoods.GoXam.Layout;
using Northwoods.GoXam.Tool;
using Ralbevio.LannoRex.Dna.Diagram;

namespace  Ralbevio.LannoRex.Dna.UI.Diagram {
	public partial class DiagramControl : Northwoods.GoXam.Diagram, IWeakEventListener {
		
        /// <summary>
        /// Resizes nodes whose data is a DiagramItem, with grid snapping, Shift and Ctrl modifiers,
        /// and snaplines; for any other node, ComputeResize falls back to the base ResizingTool
        /// result.
        /// </summary>
        private class CustomResizingTool : ResizingTool {
            /// <summary>
            /// Supplied by the constructor; snaplines are started on it when the tool activates and
            /// stopped on it when the tool deactivates.
            /// </summary>
            private SnaplineManager mSnaplineManager;
            
            public CustomResizingTool(SnaplineManager snaplineManager) {
                mSnaplineManager = snaplineManager;
            }
            public override void DoActivate() {
                // Finds the node that owns the resize handle under the first mouse point, so
                // BlockAngle can be set on it before base activation runs.
                FrameworkElement handle = FindAdornedElement(FindToolHandleAt(Diagram.FirstMousePointInModel, "Resize"));
                CustomNode node = (handle != null)? TreeUtility.FindAncestor<CustomNode>(handle): null;
                try {
                    if (node != null) {
                        // BlockAngle stays true only while base.DoActivate runs; the finally block
                        // clears it even if activation throws.
                        node.BlockAngle = true;
                    }
                    base.DoActivate();
                }
                finally {
                    if (node != null) {
                        node.BlockAngle = false;
                    }
                }
                
                // Snaplines start only after base activation, because initializeSnaplines reads
                // AdornedNode.
                this.initializeSnaplines();
            }
            public override void DoDeactivate() {
                base.DoDeactivate();
                this.destroySnaplines();
            }
            /// <summary>
            /// Starts snaplines only in Snapline mode, and only when the adorned node's visual
            /// element opts in through GetSupportsSnaplines and its data is a DiagramItem. Every
            /// other snapline-capable node becomes a target.
            /// </summary>
            private void initializeSnaplines() {
                DiagramControl diagram = (DiagramControl) Diagram;
                if (mSnaplineManager.CanSnap(diagram)) {
                    bool show = false;
                    if (this.AdornedNode != null && this.AdornedNode.VisualElement != null && DiagramControl.GetSupportsSnaplines(this.AdornedNode.VisualElement)) {
                        if (this.AdornedNode.Data is DiagramItem) {
                            show = true;
                        }
                    }
                    else {
                        show = false;
                    }
                    if (show) {
                        mSnaplineManager.StartSnaplines(diagram, new[] { this.AdornedNode }, (node) => node != this.AdornedNode);
                    }
                }
            }

            private void destroySnaplines() {
                mSnaplineManager.StopSnaplines();
            }
            
            /// <summary>
            /// Returns the new bounds for one resize step. Shift skips all snapping and projects
            /// the point onto the original drag line. Ctrl also suspends snapping, and on a corner
            /// handle it projects using a direction built from the handle's unit multipliers. With
            /// no modifier, the point is rounded to the grid in Cell mode or shifted by the nearest
            /// snapline offset in Snapline mode.
            /// </summary>
            protected override Rect ComputeResize(Point newPoint, Spot spot, Size min, Size max, bool reshape) {
                DiagramItem item = this.AdornedNode.Data as DiagramItem;
                DiagramControl diagram = (DiagramControl) Diagram;
                if (item != null && diagram != null) {
                    // The modifier keys are read on every resize step, so pressing or releasing
                    // them mid-gesture changes the very next result.
                    bool skipSnapping = IsShiftKeyDown();
                    bool freeResize = IsControlKeyDown();
                    bool snappingSuspended = skipSnapping || freeResize;
                                        
                    // cell snapping only when snapping is able
                    if (!snappingSuspended && diagram.DiagramInfo != null && diagram.DiagramInfo.SnapMode == DiagramSnapMode.Cell) {
                        // Rounds each coordinate to the nearest multiple of GridSize, with halves
                        // rounding up. With size 10, X 27 has offset 7, which is at least 5, so X
                        // becomes 30; X 23 becomes 20.
                        int size = diagram.DiagramInfo.GridSize;
                        Point offset = new Point(newPoint.X % size, newPoint.Y % size);
                        
                        if (offset.X != 0) {
                            if (offset.X >= size / 2d) {
                                newPoint = new Point(newPoint.X - offset.X + size, newPoint.Y);
                            }
                            else {
                                newPoint = new Point(newPoint.X - offset.X, newPoint.Y);
                            }
                        }
                        
                        if (offset.Y != 0) {
                            if (offset.Y >= size / 2d) {
                                newPoint = new Point(newPoint.X, newPoint.Y - offset.Y + size);
                            }
                            else {
                                newPoint = new Point(newPoint.X, newPoint.Y - offset.Y);
                            }
                        }
                    }
                     
                    // project point along original drag line
                    double multiplierX = (spot.X - 0.5) * 2;
                    // Maps the spot to -1, 0 or 1 per axis: a left or top handle (0) gives -1, a
                    // middle handle (0.5) gives 0, and a right or bottom handle (1) gives 1. These
                    // signs decide which edges move in getAdjustedResizeRect and which snaplines
                    // are allowed.
                    double multiplierY = (spot.Y - 0.5) * 2;
                    // Because && binds tighter than ||, this branch runs whenever Shift is held,
                    // but with Ctrl only on a corner handle, where both multipliers are ±1.
                    if (skipSnapping || freeResize && Math.Abs(multiplierX) == 1 && Math.Abs(multiplierY) == 1) {
                        // Builds the point on OriginalBounds opposite the dragged handle; for a
                        // bottom-right spot (1, 1) this is the top-left corner. It anchors the
                        // line that the mouse point is projected onto.
                        Point adornedPoint = new Point(OriginalBounds.Right - OriginalBounds.Width * spot.X, OriginalBounds.Bottom - OriginalBounds.Height * spot.Y);
                        double originalAngle;
                        if (freeResize) {
                            originalAngle = computeAngle(multiplierX, multiplierY);
                        }
                        else {
                            originalAngle = computeAngle(OriginalBounds.Width * multiplierX, OriginalBounds.Height * multiplierY);
                        }
                        double currentAngle = item.Angle;
                        // Turns a negative angle into its positive equivalent (-90 becomes 270)
                        // and reduces other angles modulo 360. getAdjustedResizeRect and
                        // getSupportedSnaplines repeat the same normalization.
                        if (currentAngle < 0) {
                            currentAngle = 360 - -currentAngle % 360;
                        }
                        else {
                            currentAngle %= 360;
                        }

                        if (currentAngle != 0) {
                            // For a rotated item, the anchor is rotated about the original center
                            // by the item angle, and the projection angle is offset by the same
                            // amount, so the projection follows the rotated shape.
                            Point center = new Point(OriginalBounds.Right - OriginalBounds.Width / 2, OriginalBounds.Bottom - OriginalBounds.Height / 2);
                            Point newSize = new Point(adornedPoint.X - center.X, adornedPoint.Y - center.Y);
                            double radius = Math.Sqrt(newSize.X * newSize.X + newSize.Y * newSize.Y);
                            double newDragAngle;
                            if (freeResize) {
                                newDragAngle = -computeAngle(OriginalBounds.Width * multiplierX, OriginalBounds.Height * multiplierY) + 180;
                            }
                            else {
                                newDragAngle = -originalAngle + 180;
                            }
                            double newDragRadian = (newDragAngle - currentAngle) / 180 * Math.PI;
                            adornedPoint = new Point(center.X + radius * Math.Cos(newDragRadian), center.Y - radius * Math.Sin(newDragRadian));
                            originalAngle += currentAngle;
                        }
                        
                        // projectPointToLine receives the anchor, the line angle and the mouse
                        // point; its result replaces newPoint before the bounds are computed.
                        newPoint = projectPointToLine(adornedPoint, originalAngle, newPoint);
                    }
                    
                    // snapping only when snapping is able
                    Rect newBounds;
                    Point locationOffset;
                    Point sizeOffset;
                    // While snapping, this first pass uses a zero minimum size. min is passed to the
                    // recomputation below.
                    if (!snappingSuspended && mSnaplineManager.IsSnapping) {
                        newBounds = this.getAdjustedResizeRect(item, newPoint, multiplierX, multiplierY, new Size(0, 0), max, out locationOffset, out sizeOffset);
                    }
                    else {
                        newBounds = this.getAdjustedResizeRect(item, newPoint, multiplierX, multiplierY, min, max, out locationOffset, out sizeOffset);
                    }
                    // The out offsets come back relative to OriginalBounds; these lines re-express
                    // them relative to the item's current location and size before they go to
                    // UpdateAndGetSnapOffset.
                    locationOffset.X -= item.Location.X - OriginalBounds.X;
                    locationOffset.Y -= item.Location.Y - OriginalBounds.Y;
                    sizeOffset.X -= item.Width - OriginalBounds.Width;
                    sizeOffset.Y -= item.Height - OriginalBounds.Height;

                    if (!snappingSuspended && mSnaplineManager.IsSnapping) {
                        // Limits which sides of the source may snap, based on the handle and the
                        // item's rotation.
                        SupportedSnaplines limits = getSupportedSnaplines(multiplierX, multiplierY, item.Angle);
                        Point snapOffset = mSnaplineManager.UpdateAndGetSnapOffset(locationOffset, sizeOffset, limits, false, null);
                        // Zeroes the source offsets right after the query, so the source entity
                        // carries no offset into the next mouse move.
                        mSnaplineManager.ResetOffset();
                        
                        // Adds the snap offset, if any, to the mouse point and recomputes the
                        // bounds, this time with the real minimum size.
                        newBounds = this.getAdjustedResizeRect(item, new Point(newPoint.X + snapOffset.X, newPoint.Y + snapOffset.Y), multiplierX, multiplierY, min, max, out locationOffset, out sizeOffset);
                    }
                        
                    return newBounds;
                }
                return base.ComputeResize(newPoint, spot, min, max, reshape);
            }
            
            /// <summary>
            /// Turns a mouse point into bounds relative to OriginalBounds and returns the applied
            /// location shift and size change through the out parameters. For a rotated item, the
            /// point is first rotated into the item's unrotated frame and the edge moves are
            /// clamped there. The location is then corrected for the rotation.
            /// </summary>
            private Rect getAdjustedResizeRect(DiagramItem item, Point newPoint, double spotMultiplierX, double spotMultiplierY, Size min, Size max, out Point offsetLocation, out Point offsetSize) {
                double angle = item.Angle;
                if (angle < 0) {
                    angle = 360 - -angle % 360;
                }
                else {
                    angle %= 360;
                }
                
                if (angle != 0) {
                    // Takes the point relative to the original center, rotates it by minus the
                    // item angle (computeAngle's result is used as degrees), and converts it back
                    // to absolute coordinates.
                    Point center = new Point(newPoint.X - OriginalBounds.Left - OriginalBounds.Width / 2, newPoint.Y - OriginalBounds.Top - OriginalBounds.Height / 2);
                    double centerAngle = Ralbevio.LannoRex.Dna.UI.Diagram.DiagramControl.computeAngle(center.X, center.Y);
                    centerAngle -= item.Angle;
                    double centerRadius = Math.Sqrt(center.X * center.X + center.Y * center.Y);
                    center = new Point(centerRadius * Math.Cos(centerAngle / 180 * Math.PI), centerRadius * Math.Sin(centerAngle / 180 * Math.PI));
                    newPoint = new Point(OriginalBounds.Left + OriginalBounds.Width / 2 + center.X, OriginalBounds.Top + OriginalBounds.Height / 2 + center.Y);
                }

                offsetLocation = new Point();
                offsetSize = new Point();

                // Each axis moves only the edge named by its multiplier, clamped between min and
                // max size. Example: OriginalBounds X 100, width 50, min width 10, left handle. A
                // point at X 120 gives offsetLocation.X 20 and width 30; a point at X 145 is
                // capped at offsetLocation.X 40 and width 10.
                if (spotMultiplierX < 0) {
                    double minLeft = Math.Max(newPoint.X - OriginalBounds.X, OriginalBounds.Right - max.Width - OriginalBounds.X);
                    offsetLocation.X = Math.Min(minLeft, OriginalBounds.Right - min.Width - OriginalBounds.X);
                    offsetSize.X = -offsetLocation.X;
                }
                else if (spotMultiplierX > 0) {
                    // For a right handle the right edge follows the point: with X 100 and width
                    // 50, a point at X 170 gives offsetSize.X 20. That value is bounded above by
                    // max.Width minus 50 and below by min.Width minus 50.
                    double minRight = Math.Max(newPoint.X - OriginalBounds.X - OriginalBounds.Width, min.Width + OriginalBounds.X - OriginalBounds.Right);
                    offsetSize.X = Math.Min(minRight, max.Width + OriginalBounds.X - OriginalBounds.Right);
                }
                // Applies the same clamping to the vertical axis, using the top and bottom edges.
                if (spotMultiplierY < 0) {
                    double minTop = Math.Max(newPoint.Y - OriginalBounds.Y, OriginalBounds.Bottom - max.Height - OriginalBounds.Y);
                    offsetLocation.Y = Math.Min(minTop, OriginalBounds.Bottom - min.Height - OriginalBounds.Y);
                    offsetSize.Y = -offsetLocation.Y;
                }
                else if (spotMultiplierY > 0) {
                    double minBottom = Math.Max(newPoint.Y - OriginalBounds.Y - OriginalBounds.Height, min.Height + OriginalBounds.Y - OriginalBounds.Bottom);
                    offsetSize.Y = Math.Min(minBottom, max.Height + OriginalBounds.Y - OriginalBounds.Bottom);
                }
                    
                // The edge moves shift the rect center by offsetLocation plus half of offsetSize
                // in the unrotated frame. The location is moved by the difference between that
                // shift rotated by the item angle and the unrotated shift, so the center moves
                // along the rotated direction.
                if (angle != 0) {
                    Point center = new Point(offsetLocation.X + offsetSize.X / 2, offsetLocation.Y + offsetSize.Y / 2);
                    double centerAngle = Ralbevio.LannoRex.Dna.UI.Diagram.DiagramControl.computeAngle(center.X, center.Y);
                    double centerRadius = Math.Sqrt(center.X * center.X + center.Y * center.Y);
                    double centerRadian = (centerAngle + angle) / 180 * Math.PI;
                    Point adjustedCenter = new Point(centerRadius * Math.Cos(centerRadian), centerRadius * Math.Sin(centerRadian));
                    offsetLocation.X += adjustedCenter.X - center.X;
                    offsetLocation.Y += adjustedCenter.Y - center.Y;
                }
                
                // Width and height are floored at zero.
                return new Rect(
                    OriginalBounds.X + offsetLocation.X,
                    OriginalBounds.Y + offsetLocation.Y,
                    Math.Max(0, OriginalBounds.Width + offsetSize.X),
                    Math.Max(0, OriginalBounds.Height + offsetSize.Y)
                );
            }
            
            /// <summary>
            /// getSupportedSnaplines indexes this table with handle position plus rotation step.
            /// Entries run clockwise from Top, two per quarter turn; the odd entries cover angles
            /// between quarter turns.
            /// </summary>
            private static SupportedSnaplines[] mSupportedEdgeSnaplines = new SupportedSnaplines[] {
                SupportedSnaplines.Top,
                SupportedSnaplines.Top | SupportedSnaplines.Right,
                SupportedSnaplines.Right,
                SupportedSnaplines.Right | SupportedSnaplines.Bottom,
                SupportedSnaplines.Bottom,
                SupportedSnaplines.Left | SupportedSnaplines.Bottom,
                SupportedSnaplines.Left,
                SupportedSnaplines.Left | SupportedSnaplines.Top
            };
            /// <summary>
            /// Corner handles use this table. Even entries list the two sides meeting at a corner;
            /// odd entries, used at in-between angles, list three sides.
            /// </summary>
            private static SupportedSnaplines[] mSupportedCornerSnaplines = new SupportedSnaplines[] {
                SupportedSnaplines.Top | SupportedSnaplines.Right,
                SupportedSnaplines.Top | SupportedSnaplines.Right | SupportedSnaplines.Bottom,
                SupportedSnaplines.Right | SupportedSnaplines.Bottom,
                SupportedSnaplines.Left | SupportedSnaplines.Right | SupportedSnaplines.Bottom,
                SupportedSnaplines.Left | SupportedSnaplines.Bottom,
                SupportedSnaplines.Left | SupportedSnaplines.Top | SupportedSnaplines.Bottom,
                SupportedSnaplines.Left | SupportedSnaplines.Top,
                SupportedSnaplines.Left | SupportedSnaplines.Top | SupportedSnaplines.Right,
            };
            
            /// <summary>
            /// Picks the handle's base index from its multipliers, adds an angle step of 2 per
            /// quarter turn (odd for angles in between), and wraps around the table. A top-right
            /// corner (1, -1) has index 0; at 90 degrees the step is 2, giving Right | Bottom. A
            /// right edge handle at 45 degrees gives 2 + 1 = 3, which is Right | Bottom.
            /// </summary>
            private static SupportedSnaplines getSupportedSnaplines(double multiplierX, double multiplierY, double angle) {
                if (angle < 0) {
                    angle = 360 - -angle % 360;
                }
                else {
                    angle %= 360;
                }

                SupportedSnaplines[] supported;
                int snaplineIndex;
                // Both multipliers nonzero means a corner handle; otherwise it is an edge handle,
                // and X 0 with any Y other than -1 falls to the bottom index.
                if (multiplierX != 0 && multiplierY != 0) {
                    supported = mSupportedCornerSnaplines;
                    if (multiplierX == 1) {
                        if (multiplierY == -1) {
                            snaplineIndex = 0;
                        }
                        else {
                            snaplineIndex = 2;
                        }
                    }
                    else if (multiplierY == 1) {
                        snaplineIndex = 4;
                    }
                    else {
                        snaplineIndex = 6;
                    }
                }
                else {
                    supported = mSupportedEdgeSnaplines;
                    if (multiplierX == 0) {
                        if (multiplierY == -1) {
                            snaplineIndex = 0;
                        }
                        else {
                            snaplineIndex = 4;
                        }
                    }
                    else if (multiplierX == 1) {
                        snaplineIndex = 2;
                    }
                    else {
                        snaplineIndex = 6;
                    }
                }
                
                int angleIndex;
                if (angle < 180) {
                    if (angle < 90) {
                        if (angle == 0) {
                            angleIndex = 0;
                        }
                        else {
                            angleIndex = 1;
                        }
                    }
                    else if (angle == 90) {
                        angleIndex = 2;
                    }
                    else {
                        angleIndex = 3;
                    }
                }
                else if (angle < 270) {
                    if (angle == 180) {
                        angleIndex = 4;
                    }
                    else {
                        angleIndex = 5;
                    }
                }
                else if (angle == 270) {
                    angleIndex = 6;
                }
                else {
                    angleIndex = 7;
                }

                return supported[(snaplineIndex + angleIndex) % supported.Length];
            }
            
            /// <summary>
            /// Tool transaction names pass through TranslateToolTransaction both when the
            /// transaction opens and when its result is recorded.
            /// </summary>
            protected override bool StartTransaction(string tname) {
                return base.StartTransaction(DiagramControl.TranslateToolTransaction(tname));
            }

            protected override bool StopTransaction() {
                base.TransactionResult = DiagramControl.TranslateToolTransaction(base.TransactionResult);
                return base.StopTransaction();
            }
        }
        
        private partial class LineLabelDraggingTool : DiagramTool {
            /// <summary>
            /// The label being dragged; set in DoActivate and cleared in DoStop.
            /// </summary>
            private FrameworkElement mLabel;
            /// <summary>
            /// The label's offset at activation, written back by DoCancel.
            /// </summary>
            private Point mOriginalOffset;
            /// <summary>
            /// A label found by a CanStart call, kept so that the next CanStart call and DoActivate
            /// reuse it instead of searching again.
            /// </summary>
            private FrameworkElement mFoundLabel;
            /// <summary>
            /// Each call takes the cached label and clears the field, so a label stays cached only
            /// while calls keep reaching the search step. Starting requires the left button,
            /// movement past the drag size, a found label inside a Link, and a DiagramLine with
            /// non-empty Text.
            /// </summary>
            public override bool CanStart() {
                var label = mFoundLabel;
                mFoundLabel = null;
                if (!base.CanStart()) {
                    return false;
                }
                Northwoods.GoXam.Diagram diagram = this.Diagram;
                if (diagram == null) {
                    return false;
                }
                if (!this.IsLeftButtonDown()) {
                    return false;
                }
                
                // The label is cached before the drag-size check, so a label found while the mouse
                // is still within the drag size is reused on later calls.
                mFoundLabel = label ?? findLabel();

                if (!this.IsBeyondDragSize()) {
                    return false;
                }
                if (mFoundLabel == null) {
                    return false;
                }
                Northwoods.GoXam.Link link = TreeUtility.FindAncestor<Northwoods.GoXam.Link>(mFoundLabel);
                if (link == null) {
                    return false;
                }
                DiagramLine data = link.Data as DiagramLine;
                if (data == null || string.IsNullOrEmpty(data.Text)) {
                    return false;
                }
                return true;
            }
            public override void DoActivate() {
                // The transaction opens before the offset is read, so every offset change made
                // until DoDeactivate falls inside it.
                this.StartTransaction(Ralbevio.LannoRex.Dna.UI.Properties.Resources.Diagram_Edit_MoveLineLabel);
                mLabel = mFoundLabel ?? (findLabel());
                mFoundLabel = null;
                if (mLabel != null) {
                    mOriginalOffset = LinkPanel.GetOffset(mLabel);
                }
                base.DoActivate();
            }
            /// <summary>
            /// Stopping the transaction here pairs it with the start in DoActivate, whether the
            /// tool ends by mouse up or by cancel.
            /// </summary>
            public override void DoDeactivate() {
                base.DoDeactivate();
                this.StopTransaction();
            }
            public override void DoStop() {
                this.mLabel = null;
                base.DoStop();
            }
            /// <summary>
            /// Puts the saved offset back before base cancellation runs.
            /// </summary>
            public override void DoCancel() {
                if (mLabel != null) {
                    LinkPanel.SetOffset(mLabel, mOriginalOffset);
                }
                base.DoCancel();
            }
            public override void DoMouseMove() {
                if (!this.Active) {
                    return;
                }
                updateLinkPanelProperties();
            }
            public override void DoMouseUp() {
                if (!this.Active) {
                    return;
                }
                updateLinkPanelProperties();
                // TransactionResult is set only on mouse up, before StopTool leads to DoDeactivate
                // stopping the transaction; cancel leaves it unset.
                base.TransactionResult = Ralbevio.LannoRex.Dna.UI.Properties.Resources.Diagram_Edit_MoveLineLabel;
                this.StopTool();
            }
            
            /// <summary>
            /// Stores the mouse position as an offset from the route's midpoint, rotated by minus
            /// the route's mid angle into the link's own frame. Example: midpoint (100, 100), mouse
            /// (100, 120), mid angle 90; the offset (0, 20) rotated by -90 becomes (20, 0).
            /// </summary>
            private void updateLinkPanelProperties() {
                if (mLabel == null) {
                    return;
                }
                Northwoods.GoXam.Link link = Part.FindAncestor<Northwoods.GoXam.Link>(mLabel);
                if (link == null) {
                    return;
                }
                Point lastMousePointInModel = Diagram.LastMousePointInModel;
                Point routeMidPoint = link.Route.MidPoint;
                Point offsetPoint = new Point(lastMousePointInModel.X - routeMidPoint.X, lastMousePointInModel.Y - routeMidPoint.Y);
                LinkPanel.SetOffset(mLabel, rotatePoint(offsetPoint, -link.Route.MidAngle));
            }
            
            /// <summary>
            /// Rotates p about the origin by angle degrees with the standard rotation matrix; a
            /// zero angle or a zero point returns p unchanged.
            /// </summary>
            private static Point rotatePoint(Point p, double angle) {
                if (angle == 0 || (p.X == 0 && p.Y == 0)) {
                    return p;
                }
                double radians = (angle * Math.PI) / 180;
                double cosValue = Math.Cos(radians);
                double sinValue = Math.Sin(radians);
                return new Point(cosValue * p.X - sinValue * p.Y, sinValue * p.X + cosValue * p.Y);
            }
        }
        
        private partial class CustomDraggingTool : DraggingTool {
            private bool mIsDraggingLine;
            private bool mIsDragging;
            private SnaplineManager mSnaplineManager;
            /// <summary>
            /// Grid-snap source used in Cell mode; created in startSnap and disposed in stopSnap.
            /// </summary>
            private SnapSourceEntity mGridSnapSource;
            private Point? mRestoredLocation;
            
            public CustomDraggingTool(SnaplineManager snaplineManager) : base() {
                mSnaplineManager = snaplineManager;
            }
            
            public override bool CanStart() {
                return base.CanStart();
            }
            public override void DoActivate() {
                base.DoActivate();
                this.startSnap();
            }
            /// <summary>
            /// Snapping is stopped before the base tool handles Ctrl and started again afterwards,
            /// so startSnap rebuilds from whichever of CopiedParts or DraggedParts the base
            /// handling leaves in place.
            /// </summary>
            public override void DoKeyDown(KeyEventArgs e) {
                bool stopped = false;
                if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl) {
                    // 如果复制启动，那么Ctrl按下不动作
                    if (this.CopiedParts == null) {
                        this.stopSnap();
                        stopped = true;
                    }
                }
                base.DoKeyDown(e);
                if (stopped) {
                    this.startSnap();
                }
            }
            /// <summary>
            /// Releasing Ctrl always rebuilds snapping the same way, whether or not copying was
            /// active.
            /// </summary>
            public override void DoKeyUp(KeyEventArgs e) {
                bool stopped = false;
                if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl) {
                    this.stopSnap();
                    stopped = true;
                }
                base.DoKeyUp(e);
                if (stopped) {
                    this.startSnap();
                }
            }
            
            /// <summary>
            /// Collects the dragged nodes that support snaplines and hold a DiagramItem, preferring
            /// CopiedParts over DraggedParts. Snapline mode starts the manager with every other
            /// snapline node as a target; Cell mode instead creates a grid snap source; any other
            /// mode sets up nothing.
            /// </summary>
            private void startSnap() {
                DiagramControl diagramControl = (DiagramControl) Diagram;
                bool isValid = false;
                List<Node> selectedNodes = new List<Node>();
                System.Collections.Generic.Dictionary<Part, DraggingTool.Info> source;
                if (CopiedParts != null) {
                    source = CopiedParts;
                }
                else if (DraggedParts != null) {
                    source = DraggedParts;
                }
                else {
                    source = null;
                }
                if (source != null) {
                    foreach (Part part in source.Keys) {
                        Node node = part as Node;
                        if (node != null && node.VisualElement != null && DiagramControl.GetSupportsSnaplines(node.VisualElement) && node.Data is DiagramItem) {
                            selectedNodes.Add(node);
                            isValid = true;
                        }
                    }
                }
                else {
                    isValid = false;
                }
                
                if (isValid) {
                    if (mSnaplineManager.CanSnap(diagramControl)) {
                        // The validator excludes every dragged node, so the selection never snaps
                        // to itself.
                        mSnaplineManager.StartSnaplines(diagramControl, selectedNodes, (node) => !selectedNodes.Contains(node));
                    }
                    else if (diagramControl.DiagramInfo != null && diagramControl.DiagramInfo.SnapMode == DiagramSnapMode.Cell) {
                        mGridSnapSource = new SnapSourceEntity(diagramControl, selectedNodes);
                    }
                }
            }
            
            public override void DoDeactivate() {
                base.DoDeactivate();
                this.stopSnap();
            }
            
            /// <summary>
            /// Stops both kinds of snapping; either may be absent, and a second call has nothing
            /// left to stop.
            /// </summary>
            private void stopSnap() {
                mSnaplineManager.StopSnaplines();
                if (mGridSnapSource != null) {
                    mGridSnapSource.Dispose();
                    mGridSnapSource = null;
                }
            }
        }
        
        /// <summary>
        /// Holds the snapline state for one gesture: the target entities, the source entity for the
        /// moving nodes, and whether target margins depend on parent groups.
        /// </summary>
        private class SnaplineManager {
            private List<SnapTargetEntity> mSnapTargets;
            private SnapSourceEntity mSourceEntity;
            private DiagramControl mDiagram;
            /// <summary>
            /// True when all sources share one parent group; this lets UpdateAndGetSnapOffset
            /// recompute target margins for a new parent.
            /// </summary>
            private bool mFilterTargetLinesByRelationships;
            
            /// <summary>
            /// True from a StartSnaplines call that found targets until the next StopSnaplines.
            /// </summary>
            public bool IsSnapping {
                get { return mSnapTargets != null; }
            }
            
            /// <summary>
            /// Snaplines apply only in Snapline mode; Cell mode is handled by grid rounding
            /// instead.
            /// </summary>
            public bool CanSnap(DiagramControl diagram) {
                return diagram != null && diagram.DiagramInfo != null && diagram.DiagramInfo.SnapMode == DiagramSnapMode.Snaplines;
            }
            
            /// <summary>
            /// Does nothing and returns false if snaplines are already running or no node qualifies
            /// as a target. Otherwise it builds the targets and the source entity and returns true.
            /// </summary>
            public bool StartSnaplines(DiagramControl diagram, IList<Node> sourceNodes, Func<Node, bool> targetValidator) {
                if (mSnapTargets == null) {
                    mDiagram = diagram;
                    List<SnapTargetEntity> targets = new List<SnapTargetEntity>();
                    
                    // Checks whether every DiagramItem source has the same ParentGroupId. The
                    // first id differing from -1 sets sourceParentId and the flag; any later
                    // different id clears the flag and ends the scan.
                    long sourceParentId = -1;
                    bool sourceNodesSameParents = false;
                    foreach (Node sourceNode in sourceNodes) {
                        DiagramItem data = sourceNode.Data as DiagramItem;
                        if (data != null && data.ParentGroupId != sourceParentId) {
                            if (sourceParentId == -1) {
                                sourceParentId = data.ParentGroupId;
                                sourceNodesSameParents = true;
                            }
                            else {
                                sourceNodesSameParents = false;
                                break;
                            }
                        }
                    }
                    
                    foreach (Node node in mDiagram.Nodes) {
                        if (node.VisualElement != null && DiagramControl.GetSupportsSnaplines(node.VisualElement) && targetValidator(node)) {
                            bool enableOuterMargins = true;
                            bool enableInnerMargins = true;
                            // With one shared parent, outer margin lines are enabled only on
                            // siblings in that parent, and inner margin lines only on the parent
                            // group itself. With mixed parents, every target keeps both.
                            if (sourceNodesSameParents) {
                                DiagramItem data = node.Data as DiagramItem;
                                if (data != null) {
                                    enableOuterMargins = data.ParentGroupId == sourceParentId;
                                    enableInnerMargins = data.Id == sourceParentId;
                                }
                            }
                            targets.Add(new SnapTargetEntity(node, diagram, enableOuterMargins, enableInnerMargins));
                        }
                    }
                    
                    if (targets != null && targets.Count > 0) {
                        mSnapTargets = targets;
                        mSourceEntity = new SnapSourceEntity(mDiagram, sourceNodes);
                        mFilterTargetLinesByRelationships = sourceNodesSameParents;
                        return true;
                    }
                }
                return false;
            }
            
            /// <summary>
            /// Updates the source with the given offsets, asks every target for its snap offset
            /// under the limits, and keeps the smallest magnitude per axis. With updateParent and a
            /// shared-parent source, margins are reset per target for newParent, or for parent id 0
            /// when newParent is null.
            /// </summary>
            public Point UpdateAndGetSnapOffset(Point locationOffset, Point sizeOffset, SupportedSnaplines limits, bool updateParent, DiagramItem newParent) {
                if (mSnapTargets != null && mSourceEntity != null) {
                    mSourceEntity.UpdateOffsets(locationOffset, sizeOffset);
                    long parentId;
                    if (newParent != null) {
                        parentId = newParent.Id;
                    }
                    else {
                        parentId = 0;
                    }
                    
                    // Starting at MaxValue means an axis that no target improves stays beyond the
                    // threshold and comes back as 0.
                    Point snapOffset = new Point(double.MaxValue, double.MaxValue);
                    foreach (SnapTargetEntity entity in mSnapTargets) {
                        if (updateParent && mFilterTargetLinesByRelationships) {
                            bool enableOuterMargins = true;
                            bool enableInnerMargins = true;
                            DiagramItem data = entity.Node.Data as DiagramItem;
                            if (data != null) {
                                enableOuterMargins = data.ParentGroupId == parentId;
                                enableInnerMargins = data.Id == parentId;
                            }
                            entity.EnableOuterMarginLines = enableOuterMargins;
                            entity.EnableInnerMarginLines = enableInnerMargins;
                        }
                        
                        Point targetSnapOffset = entity.UpdateSnapOffsets(this.mSourceEntity, limits);
                        if (Math.Abs(targetSnapOffset.X) < Math.Abs(snapOffset.X)) {
                            snapOffset.X = targetSnapOffset.X;
                        }
                        if (Math.Abs(targetSnapOffset.Y) < Math.Abs(snapOffset.Y)) {
                            snapOffset.Y = targetSnapOffset.Y;
                        }
                    }
                    
                    // Drops any axis whose nearest offset exceeds the snap distance. Dividing by
                    // Panel.Scale keeps this threshold fixed on screen: at scale 2 it covers half
                    // as many model units.
                    if (Math.Abs(snapOffset.X) > DiagramControl.SnaplineMinDistance / mDiagram.Panel.Scale) {
                        snapOffset.X = 0;
                    }
                    if (Math.Abs(snapOffset.Y) > DiagramControl.SnaplineMinDistance / mDiagram.Panel.Scale) {
                        snapOffset.Y = 0;
                    }
                    return snapOffset;
                }
                return new Point(0, 0);
            }

            /// <summary>
            /// Zeroes the source offsets, so a later query starts from the unmoved positions.
            /// </summary>
            public void ResetOffset() {
                if (mSourceEntity != null) {
                    mSourceEntity.UpdateOffsets(new Point(), new Point());
                }
            }
            
            /// <summary>
            /// Disposes and clears the targets and the source, which turns IsSnapping false; with
            /// nothing started it does nothing.
            /// </summary>
            public void StopSnaplines() {
                if (mSnapTargets != null) {
                    foreach (SnapTargetEntity entity in mSnapTargets) {
                        entity.Dispose();
                    }
                    mSnapTargets = null;
                }
                if (mSourceEntity != null) {
                    mSourceEntity.Dispose();
                    mSourceEntity = null;
                }
            }
        }
	}
}
