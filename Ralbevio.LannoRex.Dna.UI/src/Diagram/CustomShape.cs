/*
 * Builds the outline geometry that a diagram node shape draws for its selected shape kind. The
 * outline is sized to ShapeWidth and ShapeHeight when they are set, and to the element's own Width
 * and Height otherwise. DefiningGeometry hands off to the base shape when the element sits in a
 * NodePanel figure. Otherwise computeShape turns missing or infinite sizes into 100, opens a
 * StreamGeometry, lets one create method per kind draw into it, and freezes it. Most create
 * methods first add an invisible diagonal from the origin to the far corner, so the geometry's
 * bounds cover the whole box. Changing Shape or ShapeContentAlignment invalidates measure and
 * render up the visual tree, while size changes only re-render.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Diagram;
using Northwoods.GoXam;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Every read of DefiningGeometry builds a fresh geometry, so the only state kept between reads
	/// is the dependency property values.
	/// </summary>
	internal class CustomShape : NodeShape
	{
		/// <summary>
		/// Fractions of the node's width or height: on a 100 by 100 box, NoteCornerPercent cuts the
		/// note corner at 82, and DocumentMainHeightPercent puts a document's wavy edge at 90.
		/// </summary>
		internal const double NoteCornerPercent = 0.18;
		internal const double PreparationAnglePercent = 0.15;
		internal const double DocumentMainHeightPercent = 0.9;
		internal const double DocumentCurveOffsetPercent = 0.35;
		internal const double MultiDocumentOffsetPercent = 0.05;
		/// <summary>
		/// Share of the height the actor takes when content sits above or below it, as chosen in
		/// GetActorMargin.
		/// </summary>
		private const double ActorHeightPercent = 0.7;

		/// <summary>
		/// When null, DefiningGeometry uses Width instead, which WPF leaves as NaN until set;
		/// computeShape then turns NaN into 100.
		/// </summary>
		public double? ShapeWidth
		{
			get { return (double?)GetValue(ShapeWidthProperty); }
			set { SetValue(ShapeWidthProperty, value); }
		}

		public double? ShapeHeight
		{
			get { return (double?)GetValue(ShapeHeightProperty); }
			set { SetValue(ShapeHeightProperty, value); }
		}

		public Shape Shape
		{
			get { return (Shape)GetValue(ShapeProperty); }
			set { SetValue(ShapeProperty, value); }
		}

		public System.Drawing.ContentAlignment ShapeContentAlignment
		{
			get { return (System.Drawing.ContentAlignment)GetValue(ShapeContentAlignmentProperty); }
			set { SetValue(ShapeContentAlignmentProperty, value); }
		}

		/// <summary>
		/// Fixed size of the folder tab drawn by createGroup, which does not scale with the node.
		/// </summary>
		public static double GroupTabWidth
		{
			get { return 30; }
		}

		public static double GroupTabHeight
		{
			get { return 12; }
		}

		/// <summary>
		/// Registered without AffectsRender, so OnShapeChanged does the invalidation itself and
		/// also reaches the ancestors.
		/// </summary>
		public static DependencyProperty ShapeProperty = DependencyProperty.Register(
			"Shape",
			typeof(Shape),
			typeof(CustomShape),
			new FrameworkPropertyMetadata(default(Shape), OnShapeChanged));

		public static DependencyProperty ShapeContentAlignmentProperty = DependencyProperty.Register(
			"ShapeContentAlignment",
			typeof(System.Drawing.ContentAlignment),
			typeof(CustomShape),
			new FrameworkPropertyMetadata(System.Drawing.ContentAlignment.MiddleCenter, OnShapeContentAlignmentChanged));

		/// <summary>
		/// AffectsRender only asks for a redraw of this element when the value changes; unlike
		/// Shape and ShapeContentAlignment, no measure pass is requested here or in the ancestors.
		/// </summary>
		public static DependencyProperty ShapeWidthProperty = DependencyProperty.Register(
			"ShapeWidth",
			typeof(double?),
			typeof(CustomShape),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

		public static DependencyProperty ShapeHeightProperty = DependencyProperty.Register(
			"ShapeHeight",
			typeof(double?),
			typeof(CustomShape),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

		protected override System.Windows.Media.Geometry DefiningGeometry
		{
			get
			{
				// A non-null figure means the NodePanel decides the outline, so Shape, ShapeWidth,
				// ShapeHeight and ShapeContentAlignment are all ignored.
				NodeFigure figure = NodePanel.GetFigure(this);
				if (figure != null)
				{
					// don't interfere if we're rendering as part of a NodePanel
					return base.DefiningGeometry;
				}
				else
				{
					// normal case - use defining geometry.
					return computeShape(
						this.Shape,
						this.ShapeWidth != null ? (double)this.ShapeWidth : this.Width,
						this.ShapeHeight != null ? (double)this.ShapeHeight : this.Height,
						this.ShapeContentAlignment);
				}
			}
		}

		private static Geometry computeShape(Shape shape, double width, double height, System.Drawing.ContentAlignment shapeContentAlignment)
		{
			// Unset sizes are NaN in WPF and unbounded ones are infinite; both become 100 so every
			// create method gets a finite box.
			if (double.IsInfinity(width) || double.IsNaN(width))
				width = 100;
			if (double.IsInfinity(height) || double.IsNaN(height))
				height = 100;

			StreamGeometry result = new StreamGeometry();
			using (StreamGeometryContext sgc = result.Open())
			{
				// A kind without a case leaves the geometry empty, so nothing is drawn.
				switch (shape)
				{
					case Shape.Note:
						createNote(sgc, width, height);
						break;
					case Shape.Actor:
						createActor(sgc, width, height, shapeContentAlignment);
						break;
					case Shape.Preparation:
						createPreparation(sgc);
						break;
					case Shape.SquareRectangle:
						createSquare(sgc, width, height);
						break;
					case Shape.Circle:
						createCircle(sgc, width, height);
						break;
					case Shape.Document:
						createDocument(sgc, width, height);
						break;
					case Shape.MultiDocument:
						createMultiDocument(sgc, width, height);
						break;
					case Shape.Group:
						createGroup(sgc, width, height);
						break;
				}
			}
			// Freezing makes the returned geometry read-only.
			result.Freeze();
			return result;
		}

		/// <summary>
		/// The tab stays 30 by 12 at the top left at any node size; only the body below it
		/// stretches to width and height.
		/// </summary>
		private static void createGroup(StreamGeometryContext context, double width, double height)
		{
			double tabHeight = GroupTabHeight;
			double tabWidth = GroupTabWidth;

			// the figure is shaped like a file folder insert tab
			const double cornerSize = 4;
			// Closed and filled tab: up the left side, a 4-unit rounded corner, across to 26, a
			// second corner down to (30,4), then down to (30,8).
			context.BeginFigure(new Point(0, tabHeight), true, true);
			context.LineTo(new Point(0, cornerSize), true, true);
			context.ArcTo(new Point(cornerSize, 0), new Size(cornerSize, cornerSize), 0, false, SweepDirection.Clockwise, true, true);
			context.LineTo(new Point(tabWidth - cornerSize, 0), true, true);
			context.ArcTo(new Point(tabWidth, cornerSize), new Size(cornerSize, cornerSize), 0, false, SweepDirection.Clockwise, true, true);
			context.LineTo(new Point(tabWidth, tabHeight - cornerSize), true, true);
			// Counterclockwise, so this corner bends outward and flares into the body's top edge
			// at (34,12).
			context.ArcTo(new Point(tabWidth + cornerSize, tabHeight), new Size(cornerSize, cornerSize), 0, false, SweepDirection.Counterclockwise, true, true);
			// This closing edge along y = 12 is unstroked, so no line separates the tab from the
			// body.
			context.LineTo(new Point(0, tabHeight), false, true);
			// Open, unfilled figure that starts where the tab's flare ends. It strokes the body's
			// right, bottom and left sides back up to (0,12), leaving the top edge open under the
			// tab.
			context.BeginFigure(new Point(tabWidth + cornerSize, tabHeight), false, false);
			context.LineTo(new Point(width, tabHeight), true, true);
			context.LineTo(new Point(width, height), true, true);
			context.LineTo(new Point(0, height), true, true);
			context.LineTo(new Point(0, tabHeight), true, true);
		}

		/// <summary>
		/// Worked example for 200 by 100: offsets 10 and 5, page 180 by 90, curve depth 31.5. The
		/// two back strips start at x 20 and 10, and the front page spans x 0 to 180 and y 10 to
		/// 91.
		/// </summary>
		private static void createMultiDocument(StreamGeometryContext context, double width, double height)
		{
			double documentOffsetX = MultiDocumentOffsetPercent * width;
			double documentOffsetY = MultiDocumentOffsetPercent * height;

			double pageWidth = width - documentOffsetX * 2;
			double pageHeight = height - documentOffsetY * 2;
			double curveDepth = DocumentCurveOffsetPercent * pageHeight;

			// the two pages at the back only show a strip along their top and right edges
			double pageLeft = documentOffsetX * 2;
			double pageRight = width;
			double pageTop = 0;
			double stripBottom = pageTop + documentOffsetY;
			double pageMainBottom = pageHeight * DocumentMainHeightPercent;
			double firstControlX = pageRight - documentOffsetX * 0.3;
			double secondControlX = pageRight - documentOffsetX * 0.6;
			double firstControlY = pageMainBottom - curveDepth * MultiDocumentOffsetPercent * 0.55;
			double secondControlY = pageMainBottom - curveDepth * MultiDocumentOffsetPercent * 1.4;
			double curveEndX = pageRight - documentOffsetX;
			double curveEndY = pageMainBottom - curveDepth * MultiDocumentOffsetPercent * 1.9;

			context.BeginFigure(new Point(0, 0), false, false);
			context.LineTo(new Point(width, height), false, false);

			for (int page = 0; page < 2; page++)
			{
				// First pass: the strip runs from (20,5) up to (20,0), across to (200,0) and down
				// to (200,81). A short curve then ends at about (190,78), only 1.9 times 5% of the
				// curve depth above 81.
				context.BeginFigure(new Point(pageLeft, stripBottom), true, true);
				context.LineTo(new Point(pageLeft, pageTop), true, true);
				context.LineTo(new Point(pageRight, pageTop), true, true);
				context.LineTo(new Point(pageRight, pageMainBottom), true, true);
				context.BezierTo(new Point(firstControlX, firstControlY), new Point(secondControlX, secondControlY), new Point(curveEndX, curveEndY), true, true);
				// These unstroked edges close the strip along lines that the next page covers, so
				// only the top and right edges show.
				context.LineTo(new Point(curveEndX, stripBottom), false, false);
				context.LineTo(new Point(pageLeft, stripBottom), false, false);

				// the next page lies one offset further down and to the left
				pageTop += documentOffsetY;
				pageLeft -= documentOffsetX;
				pageMainBottom += documentOffsetY;
				pageRight -= documentOffsetX;
				firstControlX -= documentOffsetX;
				secondControlX -= documentOffsetX;
				firstControlY += documentOffsetY;
				secondControlY += documentOffsetY;
				curveEndY += documentOffsetY;
				stripBottom += documentOffsetY;
				curveEndX -= documentOffsetX;
			}

			// and the front page as a whole document
			double frontCurveX = pageLeft + pageWidth * 0.5;
			context.BeginFigure(new Point(pageLeft, pageMainBottom), true, true);
			context.LineTo(new Point(pageLeft, pageTop), true, true);
			context.LineTo(new Point(pageRight, pageTop), true, true);
			context.LineTo(new Point(pageRight, pageMainBottom), true, true);
			// The end x of 0 matches pageLeft, since two offset subtractions cancel the starting 2
			// times documentOffsetX.
			context.BezierTo(new Point(frontCurveX, pageMainBottom - curveDepth), new Point(frontCurveX, pageMainBottom + curveDepth), new Point(0, pageMainBottom), true, true);
		}

		/// <summary>
		/// Worked example for 100 by 100: the edge sits at y 90, and the controls are (50,55) and
		/// (50,125).
		/// </summary>
		private static void createDocument(StreamGeometryContext context, double width, double height)
		{
			double adHeight = height * DocumentMainHeightPercent;
			double curveHalfWidth = width * 0.5;
			double bezCurveControl = adHeight + (DocumentCurveOffsetPercent * height);
			double curveTopY = adHeight - (DocumentCurveOffsetPercent * height);

			context.BeginFigure(new Point(0, 0), false, false);
			context.LineTo(new Point(width, height), false, false);

			// and the real shape
			context.BeginFigure(new Point(0, adHeight), true, true);
			context.LineTo(new Point(0, 0), true, true);
			context.LineTo(new Point(width, 0), true, true);
			context.LineTo(new Point(width, adHeight), true, true);
			// The right half of the curve rises and the left half dips, each by about a tenth of
			// the height from the 0.9 line. With height 100 the curve reaches about y 80 and y
			// 100.
			context.BezierTo(new Point(curveHalfWidth, curveTopY), new Point(curveHalfWidth, bezCurveControl), new Point(0, adHeight), true, true);
		}

		private static void createCircle(StreamGeometryContext context, double width, double height)
		{
			// For a 200 by 100 box, the radius is 50 and the circle spans x 50 to 150, centred at
			// y 50. The diagonal keeps the bounds at 200 by 100.
			double radius = Math.Min(width, height) / 2;
			double innerLeft = width / 2 - radius;
			double innerRight = innerLeft + (radius * 2);
			double innerCenter = height / 2;

			context.BeginFigure(new Point(0, 0), false, false);
			context.LineTo(new Point(width, height), false, false);

			// and the real shape

			context.BeginFigure(new Point(innerLeft, innerCenter), true, true);
			// Two clockwise half arcs, right then back left, make the full circle; a single ArcTo
			// cannot end where it starts.
			context.ArcTo(new Point(innerRight, innerCenter), new Size(radius, radius), 0d, false, SweepDirection.Clockwise, true, true);
			context.ArcTo(new Point(innerLeft, innerCenter), new Size(radius, radius), 0d, false, SweepDirection.Clockwise, true, true);
		}

		private static void createSquare(StreamGeometryContext context, double width, double height)
		{
			// For 200 by 100, the side is 100 and the square spans x 50 to 150, y 0 to 100.
			var side = Math.Min(width, height);
			var left = (width - side) / 2;
			var top = (height - side) / 2;

			context.BeginFigure(new Point(0, 0), false, false);
			context.LineTo(new Point(width, height), false, false);

			// and the real shape
			context.BeginFigure(new Point(left, top), true, true);
			context.LineTo(new Point(left + side, top), true, true);
			context.LineTo(new Point(left + side, top + side), true, true);
			context.LineTo(new Point(left, top + side), true, true);
			context.LineTo(new Point(left, top), true, true);

		}

		/// <summary>
		/// Points lie in a unit square: x is 0, 0.15, 0.85 or 1 and y is 0, 0.5 or 1, giving a
		/// hexagon with pointed left and right ends. The node size is not passed in, so only
		/// stretching of the shape can size it.
		/// </summary>
		private static void createPreparation(StreamGeometryContext context)
		{
			double left = 0;
			double x1 = PreparationAnglePercent;
			double x2 = 0.85;
			double right = 1;
			double top = 0;
			double y1 = 0.5;
			double bottom = 1;

			context.BeginFigure(new Point(x1, top), true, true);
			context.LineTo(new Point(x2, top), true, true);
			context.LineTo(new Point(right, y1), true, true);
			context.LineTo(new Point(x2, bottom), true, true);
			context.LineTo(new Point(x1, bottom), true, true);
			context.LineTo(new Point(left, y1), true, true);
			context.LineTo(new Point(x1, top), true, true);
		}

		/// <summary>
		/// The margin reserves the actor's area, so content keeps the rest. MiddleLeft puts the
		/// actor at the right and MiddleRight puts it at the left, each min(h/2, w/2) wide. Top
		/// alignments put it in the bottom 70%, bottom alignments in the top 70%, and MiddleCenter
		/// lets it fill the box.
		/// </summary>
		internal static Thickness GetActorMargin(double width, double height, System.Drawing.ContentAlignment contentAlignment)
		{
			switch (contentAlignment)
			{
				case System.Drawing.ContentAlignment.MiddleLeft:
					{
						double actorWidth = Math.Min(height / 2, width / 2);
						return new Thickness(0, 0, actorWidth, 0);
					}
				case System.Drawing.ContentAlignment.MiddleRight:
					{
						double actorWidth = Math.Min(height / 2, width / 2);
						return new Thickness(actorWidth, 0, 0, 0);
					}
				case System.Drawing.ContentAlignment.MiddleCenter:
					{
						return new Thickness(0);
					}

				// The inner switch covers the six top and bottom alignments. The final return is
				// reached only by values outside the nine named alignments.
				default:
					{
						double actorHeight = height * ActorHeightPercent;
						switch (contentAlignment)
						{
							case System.Drawing.ContentAlignment.TopCenter:
							case System.Drawing.ContentAlignment.TopLeft:
							case System.Drawing.ContentAlignment.TopRight:
								{
									return new Thickness(0, 0, 0, actorHeight);
								}
							case System.Drawing.ContentAlignment.BottomCenter:
							case System.Drawing.ContentAlignment.BottomLeft:
							case System.Drawing.ContentAlignment.BottomRight:
								{
									return new Thickness(0, actorHeight, 0, 0);
								}
						}

						// if we haven't handled it yet, don't indent anything
						return new Thickness(0);
					}
			}
		}

		/// <summary>
		/// Arm-end y for callers outside createActor. It must be given the same actor size and y as
		/// createActor uses, so that it matches the drawn arms.
		/// </summary>
		internal static double GetActorArmY2(double actorWidth, double actorHeight, double actorY)
		{
			double actorHeadHeight = getActorHeadHeight(actorWidth, actorHeight);
			double actorBodyHeight = getActorBodyHeight(actorHeight, actorHeadHeight);
			return getActorArmY2(actorBodyHeight, actorY + actorHeadHeight);
		}

		/// <summary>
		/// Half-width of the arm span for callers outside createActor, measured from the centerline
		/// and derived the same way as in createActor.
		/// </summary>
		internal static double GetActorArmWidth(double actorWidth, double actorHeight)
		{
			double actorHeadHeight = getActorHeadHeight(actorWidth, actorHeight);
			double actorHeadHelmetRadius = actorHeadHeight / 2;
			return getActorArmWidth(actorHeadHelmetRadius);
		}

		/// <summary>
		/// The head takes a third of the actor's height, unless two thirds of its width is smaller.
		/// </summary>
		private static double getActorHeadHeight(double actorWidth, double actorHeight)
		{
			return Math.Min(actorHeight * 1 / 3, actorWidth * 2 / 3);
		}

		private static double getActorArmY2(double bodyHeight, double bodyY)
		{
			// this is the Y position of the arm width points
			// 2/3's down the torso 
			return bodyY + bodyHeight * 2 / 3;
		}

		/// <summary>
		/// Body and legs split the height left after the head, so head, body and legs add up to
		/// exactly actorHeight.
		/// </summary>
		private static double getActorBodyHeight(double actorHeight, double headHeight)
		{
			return (actorHeight - headHeight) / 2;
		}

		private static double getActorArmWidth(double headRadius)
		{
			// arms go outside the bounds of the torso
			return headRadius * 1.5;
		}

		/// <summary>
		/// createActor takes the actor's box from the margin and places it. It draws the head as a
		/// closed circle, then draws body, legs and arms as one unfilled stroke path.
		/// </summary>
		private static void createActor(StreamGeometryContext context, double width, double height, 
			System.Drawing.ContentAlignment contentAlignment)
		{
			// handle margin and content-alignment 
			Thickness margin = GetActorMargin(width, height, contentAlignment);

			// A non-zero margin means the actor occupies only that margin's size. Only one side is
			// ever non-zero, so the sum equals that side.
			double actorWidth;
			if ((margin.Left > 0) || (margin.Right > 0))
				actorWidth = margin.Left + margin.Right;
			else
				actorWidth = width;

			double actorHeight;
			if ((margin.Top > 0) || (margin.Bottom > 0))
				actorHeight = margin.Top + margin.Bottom;
			else
				actorHeight = height;

			// With no side margin, actorWidth is the full width and this gives 0.
			double actorX;
			if (margin.Left > 0)
				actorX = 0;
			else if (margin.Right > 0)
				actorX = width - margin.Right;
			else
				actorX = width / 2 - actorWidth / 2;

			double actorY;
			if (margin.Top > 0)
				actorY = 0;
			else if (margin.Bottom > 0)
				actorY = height - margin.Bottom;
			else
				actorY = 0;

			// Worked example, MiddleLeft at 200 by 90: the actor is 45 wide at x 155, with head,
			// body and legs 30 each. The centerline is 177.5, the arms span 155 to 200, the
			// shoulder point is at y 40 and the hand ends are at y 50.
			double actorHeadHeight = getActorHeadHeight(actorWidth, actorHeight);
			double actorBodyHeight = getActorBodyHeight(actorHeight, actorHeadHeight);
			double actorLegsHeight = actorBodyHeight;	// same as body

			double actorY1 = actorY;
			double actorY2 = actorY1 + actorHeadHeight;
			double actorY3 = actorY2 + actorBodyHeight;
			double actorY4 = actorY3 + actorLegsHeight;

			double actorHeadHelmetRadius = actorHeadHeight / 2;
			double actorCenterlineX = actorX + actorWidth / 2;
			double actorHeadHelmetX1 = actorCenterlineX - actorHeadHelmetRadius;
			double actorHeadHelmetX2 = actorCenterlineX - actorHeadHelmetRadius;
			double actorHeadHelmetX3 = actorCenterlineX + actorHeadHelmetRadius;

			double actorArmWidth = getActorArmWidth(actorHeadHelmetRadius);
			double actorArmX1 = actorCenterlineX - actorArmWidth;
			double actorArmX3 = actorCenterlineX + actorArmWidth;

			double actorArmY1 = actorY2 + actorBodyHeight / 3;
			double actorArmY2 = getActorArmY2(actorBodyHeight, actorY2);
			
			context.BeginFigure(new Point(0, 0), false, false);
			context.LineTo(new Point(width, height), false, false);
			
			// Two clockwise half arcs from the left edge of the head around to its right edge and
			// back make the head circle.
			context.BeginFigure(new Point(actorHeadHelmetX1, actorY1 + actorHeadHelmetRadius), true, true);
			context.ArcTo(new Point(actorHeadHelmetX1 + actorHeadHelmetRadius * 2, actorY1 + actorHeadHelmetRadius), new Size(actorHeadHelmetRadius, actorHeadHelmetRadius), 0, false, SweepDirection.Clockwise, true, true);
			context.ArcTo(new Point(actorHeadHelmetX1, actorY1 + actorHeadHelmetRadius), new Size(actorHeadHelmetRadius, actorHeadHelmetRadius), 0, false, SweepDirection.Clockwise, true, true);

			// Unfilled path from neck to hip. Unstroked LineTo calls act as moves, to the left
			// foot first and later to the left hand, so the legs and arms form two strokes meeting
			// at the hip and the shoulder point.
			context.BeginFigure(new Point(actorCenterlineX, actorY2), false, false);
			context.LineTo(new Point(actorCenterlineX, actorY3), true, true);
			context.LineTo(new Point(actorHeadHelmetX2, actorY4), false, false);
			context.LineTo(new Point(actorCenterlineX, actorY3), true, true);
			context.LineTo(new Point(actorHeadHelmetX3, actorY4), true, true);
			context.LineTo(new Point(actorArmX1, actorArmY2), false, false);
			context.LineTo(new Point(actorCenterlineX, actorArmY1), true, true);
			context.LineTo(new Point(actorArmX3, actorArmY2), true, true);
		}

		/// <summary>
		/// Worked example for 100 by 100: a curve rounds the corner from (100,82) to (82,100), and
		/// the rest of the rectangle closes the figure.
		/// </summary>
		private static void createNote(StreamGeometryContext context, double width, double height)
		{
			// General Data
			const double noteCornerSizePerent = NoteCornerPercent;

			double noteTruncateHeight = (height - (height * noteCornerSizePerent));
			double noteTruncateWidth = (width - (width * noteCornerSizePerent));

			// Controls at two thirds of the cut give (100,88) and (88,100) in the example.
			double noteBezierControlPercent = (noteCornerSizePerent * 2) / 3;
			double noteBezierHeightControlHeight = height - (height * noteBezierControlPercent);
			double noteBezierHeightControlWidth = width - (width * noteBezierControlPercent);

			// Since 0.3 times 0.18 equals this value, every fold offset below is the same 5.4 in
			// the example. The fold curls from (82,100) in to (87.4,87.4) and back out to
			// (100,82).
			double noteCenterConnectionPercent = 0.3 * noteCornerSizePerent;
			double noteCenterConnectionController = 0.3;
            
			// Start Truncated Shape
			context.BeginFigure(new Point(width, noteTruncateHeight), true, true);
			context.BezierTo(
				new Point(width, noteBezierHeightControlHeight),
				new Point(noteBezierHeightControlWidth, height),
				new Point(noteTruncateWidth, height),
				true, true);
			context.LineTo(new Point(0, height), true, true);
			context.LineTo(new Point(0, 0), true, true);
			context.LineTo(new Point(width, 0), true, true);
			context.LineTo(new Point(width, noteTruncateHeight), true, true);
            
			// Start Fold Line
			context.BeginFigure(new Point(noteTruncateWidth, height), false, false);
			// The fold is a separate open, unfilled figure, so it is only stroked over the filled
			// note body.
			context.BezierTo(
				new Point(noteTruncateWidth + (width * noteCornerSizePerent * noteCenterConnectionController), height),
				new Point(noteTruncateWidth + (width * noteCornerSizePerent * noteCenterConnectionController), noteTruncateHeight + (height * noteCenterConnectionPercent)),
				new Point(noteTruncateWidth + (width * noteCenterConnectionPercent), noteTruncateHeight + (height * noteCenterConnectionPercent)),
				true, true);
			context.BezierTo(
				new Point(noteTruncateWidth + (width * noteCenterConnectionPercent),  noteTruncateHeight + (height * noteCornerSizePerent * noteCenterConnectionController)),
				new Point(width, noteTruncateHeight + (height * noteCornerSizePerent * noteCenterConnectionController)),
				new Point(width, noteTruncateHeight),
				true, true);
		}

		/// <summary>
		/// Shape changes the whole outline, so the measure and render of the element and its
		/// ancestors are invalidated.
		/// </summary>
		private static void OnShapeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			invalidate(d);
		}

		private static void OnShapeContentAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			invalidate(d);
		}

		/// <summary>
		/// Walks from this element up through its visual parents, invalidating measure and render
		/// on each FrameworkElement. Ancestors that size themselves around the shape then lay out
		/// again. The loop ends at the root or at the first parent that is not a Visual.
		/// </summary>
		private static void invalidate(DependencyObject d)
		{
			for (Visual v = d as Visual; v != null; v = VisualTreeHelper.GetParent(v) as Visual)
			{
				FrameworkElement fe = v as FrameworkElement;
				if (fe != null)
				{
					fe.InvalidateMeasure(); // causes re-computation of width/height
					fe.InvalidateVisual(); // causes re-render
				}
			}
		}
	}
}
