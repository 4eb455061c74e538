/*
 * Hosts an editable diagram on the GoXam Diagram base. A DiagramInfo set on the control feeds its
 * Items and Lines into the DnaModel, and route points are put back once the first layout
 * completes. Replacement tools for creating, linking, relinking, reshaping, text editing and
 * rotating pass their GoXam transaction names through TranslateToolTransaction, so each undo step
 * gets a localized name. The linking tools mark the LinkingPort elements they touch and share a
 * counter on the control through startLinking and stopLinking. Rotation uses a corner handle that
 * follows the item's angle and the panel scale, and snaps to multiples of 45 degrees.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram {
	using System;
	using System.Windows;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Shapes;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows.Data;
	
	using Northwoods.GoXam;
	using Northwoods.GoXam.Layout;
	using Northwoods.GoXam.Tool;
	using Northwoods.GoXam.Model;		
	using Ralbevio.LannoRex.Dna.Diagram;
	using Ralbevio.LannoRex.Dna.UI.Diagram.Converters;		
		
	public partial class DiagramControl : Diagram, IWeakEventListener {
	
		#region Custom Tool Definitions
		/// <summary>
		/// Behaves as the stock click-creating tool, except that its transaction names are
		/// translated when the transaction opens and again on its result when it closes.
		/// </summary>
		private class CustomClickCreatingTool :  Northwoods.GoXam.Tool.ClickCreatingTool
		{
			protected override bool StartTransaction(string tname)
			{
				return base.StartTransaction(TranslateToolTransaction(tname));
			}

			protected override bool StopTransaction()
			{
				TransactionResult = TranslateToolTransaction(TransactionResult);
				return base.StopTransaction();
			}
		}
		/// <summary>
		/// Behaves as the stock link-reshaping tool, with translated transaction names.
		/// </summary>
		private class CustomLinkReshapingTool :  Northwoods.GoXam.Tool.LinkReshapingTool{
			protected override bool StartTransaction(string tname)
			{
				return base.StartTransaction(TranslateToolTransaction(tname));
			}

			protected override bool StopTransaction()
			{
				TransactionResult = TranslateToolTransaction(TransactionResult);
				return base.StopTransaction();
			}			
			public override void UpdateAdornments(Part part)
			{
				base.UpdateAdornments(part);
				Adornment handles =part.GetAdornment("ReshapeLink");
			}
		}
		
		/// <summary>
		/// Draws new lines. While it runs, the ports it uses are flagged as linking. Each new line
		/// takes the line type last chosen on the control.
		/// </summary>
		private class CustomLinkingTool :  Northwoods.GoXam.Tool.LinkingTool {
			
			/// <summary>
			/// The owning control, which holds the shared linking counter.
			/// </summary>
			private DiagramControl mDiagram;
			/// <summary>
			/// The ports currently flagged IsLinking, kept so the flags can be cleared when the set
			/// changes.
			/// </summary>
			private List<LinkingPort> mLinkingPorts;
			
		    public CustomLinkingTool( DiagramControl diagram ) {
				mDiagram = diagram;
				mLinkingPorts = new List<LinkingPort>();
			
				// GoXam's snapping distance for finding a port near the pointer.
				PortGravity = 16;
			}
			
			/// <summary>
			/// Clears every flag set earlier, then flags the current original and target ports.
			/// TargetPort changes as the pointer moves, so this rebuilds the set instead of adding
			/// to it. Passing false only clears.
			/// </summary>
			private void updateIsLinking(bool addActivePorts) {
				foreach(var port in mLinkingPorts) {
					port.IsLinking = false;
				}
				mLinkingPorts.Clear();
				if (addActivePorts) {
					addLinkingPort(OriginalFromPort);
					addLinkingPort(OriginalToPort);
					addLinkingPort(TargetPort);
				}
			}
			
			/// <summary>
			/// Only LinkingPort elements are flagged. Null or other element types are ignored.
			/// </summary>
			private void addLinkingPort(FrameworkElement port) {
				var linkingPort = port as LinkingPort;
				if (linkingPort != null) {
					mLinkingPorts.Add(linkingPort);
					linkingPort.IsLinking = true;
				}
			}
			
			/// <summary>
			/// The control's counter is raised before the base tool starts, and DoStop lowers it
			/// after the base tool stops, so the two calls always pair up.
			/// </summary>
			public override void DoStart() {	
				mDiagram.startLinking();			
				base.DoStart();
				updateIsLinking(true);
			}
			
			public override void DoStop() {
				base.DoStop();				
				mDiagram.stopLinking();
				updateIsLinking(false);
			}
			
			public override void DoMouseMove() {
				base.DoMouseMove();
				updateIsLinking(true);
			}
			
			/// <summary>
			/// Starts only when the control is editable and linking is allowed, the model exists
			/// and can be changed, the left button is down, and a port lies under the pointer.
			/// </summary>
			public override bool CanStart() {
				var diagram = Diagram as DiagramControl;
				return diagram != null 
						&& !diagram.IsReadOnly 
						&& MouseEnabled
						&& diagram.AllowLink
						&& diagram.Model != null 
						&& diagram.Model.Modifiable 
						&& IsLeftButtonDown() 
						&& FindLinkablePort() != null;
			}
			
			/// <summary>
			/// A release within the drag size counts as a click, so the tool stops without creating
			/// a line. Otherwise the model's OverrideNewLineType holds the last chosen type only
			/// while the base tool creates the link. The finally block clears it so later lines
			/// made some other way don't inherit it.
			/// </summary>
			public override void DoMouseUp() {
				if (IsBeyondDragSize() && Diagram != null) {
					var model = (DiagramControl.DnaModel)Diagram.Model;
					try {
						model.OverrideNewLineType = ((DiagramControl)Diagram).mLastSelectedLineType;			
						base.DoMouseUp();
					} finally {
						model.OverrideNewLineType = null;
					}
				} else {
					StopTool();
				}			
			}
			
		    /// <summary>
		    /// Styles the temporary line so that the preview looks like the line that will be
		    /// created.
		    /// </summary>
		    public override void DoActivate() {
				base.DoActivate();
			
				if (TemporaryLink != null) {
					var diagram = Diagram as DiagramControl;
					var linkData = TemporaryLink.Data as Link;
				
					if (linkData != null) {
						// Applies the chosen type and auto style to the DiagramLine data behind
						// the temporary link, if there is one. When an existing link is being
						// redrawn, the link's Tag gets a clone of its data.
						var itemData = linkData.Data as DiagramLine;						
						if (itemData != null) {
							if (diagram != null) {
								itemData.LineType= diagram.mLastSelectedLineType;
								((DnaModel)Diagram.Model).ApplyAutoStyle(itemData);
							}
							if (OriginalLink != null) {
								var clonable = OriginalLink.Data as ICloneable;
								if (linkData != null && clonable != null) {
									linkData.Tag = clonable.Clone();
								}
							}
						}
						// Without a Tag, the control's shared prototype line is restyled and used
						// as the Tag. Every drag reuses that one instance. An existing Tag is
						// restyled in place instead.
						if(linkData.Tag==null) {
							if (diagram != null) {
								diagram.mPrototypeLinkingLine.LineType= diagram.mLastSelectedLineType;
								((DnaModel)Diagram.Model).ApplyAutoStyle(diagram.mPrototypeLinkingLine);
								linkData.Tag = diagram.mPrototypeLinkingLine;
							}
						} else {
							var dl=linkData.Tag as DiagramLine;
							if (dl!=null) {
								dl.LineType= diagram.mLastSelectedLineType;
								((DnaModel)Diagram.Model).ApplyAutoStyle(dl);
							}							
						}												
					}				
				}
			
				// Flags the ports and runs a move step at once, so the preview and the port
				// highlights match the pointer before the first real mouse move.
				updateIsLinking(true);
				DoMouseMove();
			}
			
			protected override bool StartTransaction(string tname)
			{
				return base.StartTransaction(TranslateToolTransaction(tname));
			}

			protected override bool StopTransaction()
			{
				TransactionResult = TranslateToolTransaction(TransactionResult);
				return base.StopTransaction();
			}
		}
		/// <summary>
		/// Reattaches an end of an existing line. It flags ports and counts linking just like
		/// CustomLinkingTool.
		/// </summary>
		private class CustomRelinkingTool :  Northwoods.GoXam.Tool.RelinkingTool {
			
			private DiagramControl mDiagram;
			private List<LinkingPort> mLinkingPorts;

			public CustomRelinkingTool( DiagramControl diagram ) {
				mDiagram = diagram;
				mLinkingPorts = new List<LinkingPort>();

				PortGravity = 16;
			}
			
			private void updateIsLinking(bool addActivePorts) {
				foreach(var port in mLinkingPorts) {
					port.IsLinking = false;
				}
				mLinkingPorts.Clear();
				if (addActivePorts) {
					addLinkingPort(OriginalFromPort);
					addLinkingPort(OriginalToPort);
					addLinkingPort(TargetPort);
				}
			}
			
			private void addLinkingPort(FrameworkElement port) {
				var linkingPort = port as LinkingPort;
				if (linkingPort != null) {
					mLinkingPorts.Add(linkingPort);
					linkingPort.IsLinking = true;
				}
			}

			public override void DoStart() {
				mDiagram.startLinking();			
				base.DoStart();
				updateIsLinking(true);				
			}
			
			public override void DoStop() {
				base.DoStop();
				mDiagram.stopLinking();
				updateIsLinking(false);
			}
			
			public override void DoMouseMove() {
				base.DoMouseMove();
				updateIsLinking(true);
			}

		    public override void DoActivate() {
				base.DoActivate();

				// The temporary link's Tag gets a clone of the original line's data, so the
				// preview keeps the original styling while the original stays untouched until the
				// drop.
				if (OriginalLink != null && TemporaryLink != null) {
					var newLinkData = TemporaryLink.Data as Link;
					var originalLine = OriginalLink.Data as DiagramLine;

					if (newLinkData != null && originalLine != null) {
						newLinkData.Tag = originalLine.Clone();
					}
				}

				updateIsLinking(true);
			}
			
			protected override bool StartTransaction(string tname)
			{
				return base.StartTransaction(TranslateToolTransaction(tname));
			}

			protected override bool StopTransaction()
			{
				TransactionResult = TranslateToolTransaction(TransactionResult);
				return base.StopTransaction();
			}
		}

		/// <summary>
		/// Edits text in place. The shown text, and optionally a named sibling element, are hidden
		/// while the editor covers them, then restored afterwards.
		/// </summary>
		private class CustomTextEditingTool : TextEditingTool {
			
			/// <summary>
			/// Holds the TextBlock's visibility from before editing. It also acts as the flag that
			/// the TextBlock has already been hidden.
			/// </summary>
			private System.Nullable<Visibility> mOldVisibility;

			/// <summary>
			/// The editor template is drawn for the edit's context: the node, the element the editor
			/// covers, the edited TextBlock and the part.
			/// </summary>
			protected override object MakeEditorContent() {
				return new TextEditorContext(AdornedPart as Node, EditorAdornment.AdornedElement, TextBlock, AdornedPart);
			}

			public override void DoActivate() {
				// Repeated activation while the tool is active is ignored, so the saved
				// visibilities are not overwritten with Hidden.
				if (!this.Active) {
					base.DoActivate();
					var editor = EditorAdornment;
					var node = AdornedPart as Node;
					if (editor != null && node != null) {
						// For ordinary text, the editor is centered on the TextBlock's logical
						// parent, or on the TextBlock itself if it has none, and takes that
						// element's size. Text marked as control text centers the editor on the
						// whole node and keeps the editor's own size.
						if (!GetTreatAsControlText(TextBlock)) {
							FrameworkElement controlElement = LogicalTreeHelper.GetParent(TextBlock) as FrameworkElement ?? TextBlock;
							if (controlElement != null) {
								editor.Location = node.GetElementPoint(controlElement, Spot.Center);
					 			editor.Width = controlElement.ActualWidth;
								editor.Height = controlElement.ActualHeight;
							}
						} else {
							FrameworkElement controlElement = node;			
							if (controlElement != null) {
								editor.Location = node.GetElementPoint(controlElement, Spot.Center);
							}							
						}
					}
					// The visibility is recorded once before hiding. A second element, named by
					// the TextBlock's attached hidden-control name and searched for under the
					// node, is hidden the same way.
					if (TextBlock!= null && !mOldVisibility.HasValue) {
						mOldVisibility=TextBlock.Visibility;
						TextBlock.Visibility=Visibility.Hidden;
						if(mHiddenControl==null && node!=null) {
							string elementName= GetHiddenControlName(TextBlock);
							if (!string.IsNullOrEmpty(elementName)) {
								var element=node.FindDescendant(fe => fe.Name==elementName);
								if (element!=null) {
									mHiddenControl=element;
									mOldHiddenControlVisibility=mHiddenControl.Visibility;
									mHiddenControl.Visibility=Visibility.Hidden;
								}
							}
						}
					}
				}
			}
			/// <summary>
			/// Puts both visibilities back, then resets all saved state, so the next activation
			/// records fresh values. This happens before the base deactivation.
			/// </summary>
			public override void DoDeactivate() {
				if (mOldVisibility != null && TextBlock != null) {
					TextBlock.Visibility = mOldVisibility.Value;
				}
				if (mHiddenControl!= null && mOldHiddenControlVisibility != null) {
					mHiddenControl.Visibility = mOldHiddenControlVisibility.Value;
				}
				mOldVisibility=null;
				mHiddenControl=null;
				mOldHiddenControlVisibility=null;
				base.DoDeactivate();				
			}
			
			protected override bool StartTransaction(string tname)
			{
				return base.StartTransaction(TranslateToolTransaction(tname));
			}

			protected override bool StopTransaction()
			{
				TransactionResult = TranslateToolTransaction(TransactionResult);
				return base.StopTransaction();
			}		
			
			/// <summary>
			/// Visibility of the extra hidden element before editing. Null when nothing was hidden.
			/// </summary>
			private System.Nullable<Visibility> mOldHiddenControlVisibility;
			private UIElement mHiddenControl;
		}

		/// <summary>
		/// Rotates the selected node with a handle at a corner, and snaps to the nearest multiple
		/// of 45 degrees when the angle comes within 5 degrees of it.
		/// </summary>
		private class CustomRotatingTool : RotatingTool {
			private const string ToolCategory = "Rotate"; // used as the category of RotatingTool adornments
			private const double OffsetSize = 6;
			private const double SnapMultiple = 45;
			private const double SnapEpsilon = 5;

			private static readonly ScaleToTransformConverter mScaleConverter = new ScaleToTransformConverter();

			/// <summary>
			/// The angle between the pointer direction the base tool reports and the item's angle.
			/// It depends on where the corner handle sits. See DoActivate.
			/// </summary>
			private double mAngleOffset;

			public CustomRotatingTool() {
				// Turns off the base tool's snapping, because ComputeRotate snaps in item-angle
				// space instead.
				this.SnapAngleMultiple = 0.0;
				this.SnapAngleEpsilon = 0.0;
			}

			/// <summary>
			/// Links never get the handle. Only the diagram's single selected node does, and only
			/// if it can rotate and its selection element is visible. In every other case null is
			/// stored, which clears any earlier handle.
			/// </summary>
			public override void UpdateAdornments(Part part) {
				if (part == null || part is Link) {
					return;
				}
				Adornment adornment = null;
				if (part.IsSelected && this.Diagram.SelectedNode == part) {
					FrameworkElement selelt = part.SelectionElement;
					if (selelt!=null && part.CanRotate()&& Part.IsVisibleElement(selelt)) {
						// The adornment is cached under its category and built once. Its template
						// comes from the part or, failing that, from the diagram default. Its
						// RenderTransform is bound to the ancestor DiagramControl's Panel.Scale
						// through the converter.
						adornment = part.GetAdornment(ToolCategory);
						if (adornment == null) {
							DataTemplate adornmentTemplate = part.RotateAdornmentTemplate;
							if (adornmentTemplate == null) {
								adornmentTemplate = Diagram.FindDefault<DataTemplate>("DefaultRotateAdornmentTemplate");
							}
							adornment = part.MakeAdornment(selelt, adornmentTemplate);
							if (adornment != null) {
								adornment.Category = ToolCategory;
								adornment.LocationSpot = Spot.BottomRight;
								adornment.LocationElementName = "RotateHandle";
								
								var sb=new Binding();
								sb.RelativeSource=new RelativeSource(RelativeSourceMode.FindAncestor,typeof(DiagramControl),1);
								sb.Path=new PropertyPath("Panel.Scale");
								sb.Converter=mScaleConverter;	
								adornment.SetBinding(UIElement.RenderTransformProperty, sb );								
							}
						}
						
						if (adornment != null) {
							// The offsets are computed in screen size and then divided by the
							// panel scale, so the handle's distance from the corner stays constant
							// on screen. A NaN scale counts as 1.
							var addW=0.0;
							var addH=0.0;
							var scale= 1.0;
							if (Diagram!=null && Diagram.Panel!=null && !double.IsNaN(Diagram.Panel.Scale)) {
								scale=Diagram.Panel.Scale;
							}
							if (adornment.ContentTemplate != null) {
								var rotateHandle = adornment.ContentTemplate.FindName(adornment.LocationElementName, adornment) as FrameworkElement;
								if (rotateHandle != null && !double.IsNaN(rotateHandle.Width)) {
									addW=rotateHandle.Width;	
								}
								if (rotateHandle != null && !double.IsNaN(rotateHandle.Height)) {
									addH=rotateHandle.Height;
								}
							}						
							// The spot ratios slide the anchor around the node's edge as the angle
							// grows. From 0 to 90 it runs along the bottom: at 0, tan 45 = 1 gives
							// (1,1), and at 45, tan 0 gives (0.5,1). From 90 to 180 it runs up the
							// left edge, from 180 to 270 along the top, and from 270 to 360 down
							// the right edge.
							var di=part.Data as DiagramItem;
							if (di!=null) {
								var angle = di.Angle % 360;
								double xRatio, yRatio;
								if (angle < 90) {
									xRatio = (Math.Tan((SnapMultiple - angle) / 180 * Math.PI) + 1) / 2;
									yRatio = 1;
								} else if (angle < 180) {
									xRatio = 0;
									yRatio = (Math.Tan((135 - angle) / 180 * Math.PI) + 1) / 2;
								} else if (angle < 270) {
									xRatio = 1- (Math.Tan((225 - angle) / 180 * Math.PI) + 1) / 2;
									yRatio = 0;
								} else {
									xRatio = 1;
									yRatio = 1 - (Math.Tan((315 - angle) / 180 * Math.PI) + 1) / 2;
								}
								// Places the handle outward from the anchor. With a 10x10 handle,
								// distance = sqrt(11² + 11²) ≈ 15.56. At angle 0 and scale 1 the
								// position is (11, 11), and the X offset is 11 − 0.5·10 = 6.
								var distance = Math.Sqrt(Math.Pow(OffsetSize + addW/2, 2) + Math.Pow(OffsetSize + addH/2, 2));
								var position = new Point(Math.Cos((angle+45.0)/ 180 * Math.PI) * distance/scale , Math.Sin((angle+45.0) / 180 * Math.PI) * distance/scale );
								var xFactorRatio=0.0;
								var yFactorRatio=0.0;
								if (scale>1)
								{ xFactorRatio=(1.0-(1.0/scale))*addW;
								  yFactorRatio=(1.0-(1.0/scale))*addH;
								} else if (scale<1) {
								  xFactorRatio=(1.0-(1.0/scale))*addW;
								  yFactorRatio=(1.0-(1.0/scale))*addH;
								} 
								adornment.LocationSpot = new Spot(xRatio, yRatio, position.X - (xRatio-0.5) * addW/scale - xFactorRatio*xRatio, position.Y - (yRatio-0.5) * addH/scale- yFactorRatio*yRatio);
							}
							adornment.Location = part.GetElementPoint(selelt, new Spot(0, 0));
						}
					}
				}
				part.SetAdornment(ToolCategory, adornment);
			}

		    /// <summary>
		    /// The default offset of 135 places the handle at the bottom-right corner of a square.
		    /// For a real node it is 90 plus the angle whose tangent is (halfWidth + 6) /
		    /// (halfHeight + 6). A 100x40 node gives atan(56/26) ≈ 65.1, so the offset is about
		    /// 155.1.
		    /// </summary>
		    public override void DoActivate() {
		        base.DoActivate();

				mAngleOffset = 135;
				var node = TreeUtility.FindAncestor<Node>(this.AdornedElement);
				if (node != null) {
					var handleAngle=computeAngle((node.ActualHeight / 2) + OffsetSize, (node.ActualWidth / 2) + OffsetSize);
					mAngleOffset = 90+handleAngle;
				}
		    }

			/// <summary>
			/// Moves the pointer angle into item-angle space, snaps it there, and moves it back, so
			/// the item itself lands on multiples of 45. 92 → remainder 2 → 90. 133 → remainder 43
			/// → 135. 100 → remainder 10 → unchanged.
			/// </summary>
			protected override double ComputeRotate(Point newPoint) {
				double newangle = base.ComputeRotate(newPoint);
				double actualAngle = newangle + mAngleOffset;

				if (actualAngle % SnapMultiple < SnapEpsilon) {
					actualAngle = (int) (actualAngle/SnapMultiple)*SnapMultiple;
				} else if (actualAngle % SnapMultiple > SnapMultiple-SnapEpsilon) {
					actualAngle = (int) ((actualAngle/SnapMultiple) + 1)*SnapMultiple;
				}
					
				return actualAngle-mAngleOffset;
			}
			/// <summary>
			/// Adds back the offset that ComputeRotate took off, so the item receives its real
			/// angle.
			/// </summary>
			protected override void DoRotate(double newangle) {
				base.DoRotate(newangle+mAngleOffset);
			}
			
			/// <summary>
			/// Calls base.DoRotate directly, so OriginalAngle is applied without the offset that
			/// this class's DoRotate would add.
			/// </summary>
			public override void DoCancel() {
		        base.DoRotate(OriginalAngle);
		        StopTool();
		    }

			protected override bool StartTransaction(string tname)
			{
				return base.StartTransaction(TranslateToolTransaction(tname));
			}

			protected override bool StopTransaction()
			{
				TransactionResult = TranslateToolTransaction(TransactionResult);
				return base.StopTransaction();
			}
		}
		#region Support Classes

		#region Calc functions
		/// <summary>
		/// Returns the angle in degrees of the vector (width, height), with the quadrant taken from
		/// Atan2. Arguments (1, 1) give 45.
		/// </summary>
		private static double computeAngle(double width, double height) {
			return Math.Atan2(height,width) * 180 / Math.PI;
		}
		/// <summary>
		/// Projects a point at right angles onto the line through lineStart at lineAngle degrees,
		/// using y = m·x + b. Example: a line through (0,0) at 45 degrees, with a slope of about 1,
		/// projects (2,0) to x = 2/2 = 1, giving about (1,1). For exactly 90 the result is
		/// lineStart's X with the point's Y, and for exactly 180 the point's X with lineStart's Y.
		/// </summary>
		private static Point projectPointToLine(Point lineStart, double lineAngle, Point point) {
			Point projectedPoint;
		    if (lineAngle != 90 && lineAngle != 180) {
				var lineSlope = Math.Tan(lineAngle / 180 * Math.PI);
				var yIntercept = lineStart.Y - lineSlope * lineStart.X;

				var projectedX = (lineSlope * point.Y + point.X - lineSlope * yIntercept) / (lineSlope * lineSlope + 1);
				var projectedY = lineSlope * projectedX + yIntercept;
				projectedPoint = new Point(projectedX, projectedY);
			} else {
				projectedPoint = lineAngle == 180 ? new Point(point.X, lineStart.Y) : new Point(lineStart.X, point.Y);
			}
			return projectedPoint;
		}
		#endregion

		/// <summary>
		/// A template counts as an editing template when its resources contain the string key
		/// "IsEditingTemplate". The key's value is ignored.
		/// </summary>
		internal static bool IsTextEditingTemplate(DataTemplate template) {
			if (template != null) {
				foreach(var key in template.Resources.Keys) {
					if (key as string=="IsEditingTemplate") {
						return true;
					}
				}
			}
			return false;
		}
		#endregion
		/// <summary>
		/// Finds a node, link or temporary part at p. A group part counts only when
		/// filterFoundPartToIgnoreGroup returns something for it. Any other part counts if
		/// selection is not required or it can be selected. Returns null when there is no diagram
		/// or panel.
		/// </summary>
		private static Part findPartAtPreferringNonGroups(Diagram diagram, Point p, bool selectable) {
            if (diagram != null && diagram.Panel != null)
                return diagram.Panel.FindPartAt<Part>(p, part => {
                    if (part != null) {
                        if (part.Data is DiagramGroup) {
                            if (filterFoundPartToIgnoreGroup(diagram, part, p) != null) {
                                return true;
                            }
                        } else {
                            return !selectable || part.CanSelect();
                        }
                    }
                    return false;
                }, SearchLayers.Nodes | SearchLayers.Links | SearchLayers.Temporary);
            return null;
        }

		/// <summary>
		/// Maps GoXam's built-in transaction names to localized resource strings for the undo
		/// history. For example, "Relink" and "ReshapeLink" both become Diagram_Edit_ReshapeLine.
		/// Unknown names pass through unchanged.
		/// </summary>
		private static string TranslateToolTransaction(string transactionName)
		{
			if (transactionName == "Create Node" || transactionName == "ExternalCopy")
				return Ralbevio.LannoRex.Dna.UI.Properties.Resources.Diagram_Edit_AddItem;
			if (transactionName == "Drop")
				return Ralbevio.LannoRex.Dna.UI.Properties.Resources.Diagram_Edit_Drop;
			if (transactionName == "DragOut")
				return Ralbevio.LannoRex.Dna.UI.Properties.Resources.Diagram_Edit_DragSelection;
			if (transactionName == "SelectionMoved" || transactionName == "MoveSelection")
				return Ralbevio.LannoRex.Dna.UI.Properties.Resources.Diagram_Edit_MoveSelection;
			if (transactionName == "SelectionCopied" || transactionName == "CopySelection")
				return Ralbevio.LannoRex.Dna.UI.Properties.Resources.Diagram_Edit_CopySelection;
			if (transactionName == "ExternalMove")
				return Ralbevio.LannoRex.Dna.UI.Properties.Resources.Diagram_Edit_DropSelection;
			if (transactionName == "NewLink")
				return Ralbevio.LannoRex.Dna.UI.Properties.Resources.Diagram_Edit_AddLine;
			if (transactionName == "ReshapeLink" || transactionName == "Relink")
				return Ralbevio.LannoRex.Dna.UI.Properties.Resources.Diagram_Edit_ReshapeLine;
			if (transactionName == "Resize")
				return Ralbevio.LannoRex.Dna.UI.Properties.Resources.Diagram_Edit_ResizeItem;
			if (transactionName == "Rotate")
				return Ralbevio.LannoRex.Dna.UI.Properties.Resources.Diagram_Edit_RotateItem;
			if (transactionName == "TextEdit")
				return Ralbevio.LannoRex.Dna.UI.Properties.Resources.Diagram_Edit_EditText;

			return transactionName;
		}
		
		#endregion

		/// <summary>
		/// Starts from the parent, so item itself is never returned. Walks up the visual tree until
		/// it meets a T, and returns null if it reaches the root.
		/// </summary>
		private static T findAncestor<T>(Visual item) where T :DependencyObject
		{
			if (item != null)
			{
				do
				{
					item = VisualTreeHelper.GetParent(item) as Visual;
				} while (item != null && !typeof(T).IsInstanceOfType(item));
			}
			return item as T;
		}

		/// <summary>
		/// Uses the descendant named by the visual element's snapline-element name. If there is no
		/// name or no such descendant, it falls back to the whole visual element.
		/// </summary>
		private static FrameworkElement getSnaplineElement(Node node) {
			if (node == null || node.VisualElement == null) {
				return null;
			}
			string elementName = GetSnaplineElementName(node.VisualElement);
			FrameworkElement element = null;
			if (!string.IsNullOrEmpty(elementName)) {
				element =  node.FindNamedDescendant(elementName);
			}
			if (element == null) {
				element = node.VisualElement;
			}
			return element;
		}

		/// <summary>
		/// Hides the base Model behind a DnaModel cast. Any other model type throws
		/// InvalidCastException here.
		/// </summary>
		private DnaModel Model
		{
			get { return (DnaModel)base.Model;}
			set { base.Model = value; }
		}

		/// <summary>
		/// Linking and relinking each raise the count when they start. IsLinking is cleared only
		/// when the last one stops, and the count never goes below zero.
		/// </summary>
		private void stopLinking() {
			if (mLinkingCount > 0) {
				mLinkingCount--;
				if (mLinkingCount == 0) {
					IsLinking = false;
				}
			}
		}

		/// <summary>
		/// The flag stops this handler from being subscribed more than once.
		/// </summary>
		private void handleLayoutCompleted() {
			if (!mIsHandlingLayoutCompleted) {
				this.LayoutCompleted += this_LayoutCompleted;
				mIsHandlingLayoutCompleted = true;
			}
		}

		/// <summary>
		/// Runs once, then unsubscribes. Saved point lists are copied onto the routes after layout,
		/// and only then is UpdatesRouteDataPoints switched back on. Switching it on earlier would
		/// let the layout's routes write over the saved points in the line data.
		/// </summary>
		private void this_LayoutCompleted(object sender, DiagramEventArgs e) {
			this.LayoutCompleted -= this_LayoutCompleted;
			mIsHandlingLayoutCompleted = false;
			foreach (var link in this.Links) {
				var lineItemData = link.Data as DiagramLine;
				if (lineItemData !=null && lineItemData.Points!=null) {
					link.Route.Points = lineItemData.Points;
				}
			}
			PartManager.UpdatesRouteDataPoints = true;
		}

		/// <summary>
		/// The previous panel is unhooked first, so a reload does not add a second ScaleChanged
		/// handler. Scale falls back to 1.0 when the panel is not a CustomPanel.
		/// </summary>
		private void this_Loaded(object sender, RoutedEventArgs e) {
			if (mHookedPanel != null) {
				mHookedPanel.ScaleChanged -= mHookedPanel_ScaleChanged;
			}
			mHookedPanel = this.Panel as CustomPanel;
			if (mHookedPanel !=null) {
				mHookedPanel.ScaleChanged += mHookedPanel_ScaleChanged;
				Scale=mHookedPanel.Scale;	
			} else {
				Scale=1.0;
			}
		}

		/// <summary>
		/// The rotate handle's offsets are divided by the scale, so it is repositioned on every
		/// zoom change.
		/// </summary>
		private void mHookedPanel_ScaleChanged(object sender, EventArgs e) {
			((RotatingTool)RotatingTool).UpdateAdornments(SelectedNode);
			Scale=mHookedPanel.Scale;
		}


		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
		protected override void OnPreviewMouseMove(MouseEventArgs e) {
			// Each move gets a new index, and every group border tagged "GroupBorder" under the
			// pointer is stamped with it. The hit test stops at the DiagramPanel, so nothing
			// behind the panel is stamped.
			MouseOverIndex++;
			VisualTreeHelper.HitTest(this, null, (HitTestResult result) => {
				Border b = result.VisualHit as Border;
				if (b != null && ((b.Tag as string) == "GroupBorder")) {
					MouseOverDetectionGroup group = TreeUtility.FindAncestor<MouseOverDetectionGroup>(b);
					if (group!=null) {
						group.MouseOverIndex=MouseOverIndex;
					}
				}
				if (result.VisualHit is Northwoods.GoXam.DiagramPanel) {
					return HitTestResultBehavior.Stop;
				}
				return HitTestResultBehavior.Continue;
			}, new PointHitTestParameters( e.GetPosition(this)));	
			base.OnPreviewMouseMove(e);
		}
		
		protected override void OnMouseLeave(MouseEventArgs e) {
			// Raising the index without stamping any group means that no group holds the current
			// value after the pointer leaves.
			MouseOverIndex++;
			base.OnMouseLeave(e);
		}

		
		private static void OnDiagramInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			((DiagramControl) d).loadDiagram((DiagramInfo) e.NewValue);
		}

		/// <summary>
		/// Auto-styling is suspended during the load, and the finally block resumes it even if the
		/// load throws. Route updates stay off until the one-shot LayoutCompleted handler restores
		/// the saved points.
		/// </summary>
		private void loadDiagram(DiagramInfo value) {
			try
			{
				Model.SuspendAutoStyling();
				PartManager.UpdatesRouteDataPoints = false;
				handleLayoutCompleted();
				using (var tran = CreateTransaction("Load"))
				{
					((CustomPartManager)PartManager).Unbind();
					// A null value swaps in empty collections, and only then clears Info, and
					// disables the control.
					if (value != null) {
						Model.Info = value;
						Model.NodesSource = value.Items;
						Model.LinksSource = value.Lines;
						IsEnabled = true;
					} else {
						Model.NodesSource = new ObservableCollection<DiagramItem>();
						Model.LinksSource = new ObservableCollection<DiagramLine>();
						Model.Info = value;
						IsEnabled = false;
					}
					tran.Commit();
				}
				// Clears the undo history after the commit, so the load itself can't be undone.
				// Also marks the freshly loaded model as unmodified.
				Model.UndoManager.Clear();
				Model.IsModified = false;				
			} finally {
				Model.ResumeAutoStyling();
			}
		}

		/// <summary>
		/// Gives internal callers a named ModelTransaction on this control's DnaModel.
		/// </summary>
		internal ModelTransaction CreateTransaction(string name)
		{
			return new ModelTransaction(Model,name);
		}

		/// <summary>
		/// Returns d itself when it is a Rectangle. Otherwise returns the nearest Rectangle
		/// ancestor, or null.
		/// </summary>
		private static Rectangle findRectangle(Visual d) {
			Rectangle r = d as Rectangle;
			if (r != null) {
				return r;
			}
			return TreeUtility.FindAncestor<Rectangle>(d);
		}
	}
}
