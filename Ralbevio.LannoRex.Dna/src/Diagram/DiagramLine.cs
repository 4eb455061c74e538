/*
 * Models one connector between two diagram items: its endpoints as item id and port, its route
 * points, arrowheads, label text and text styling, and its line appearance. Every setter goes
 * through the inherited ChangeProperty, so each edit raises a change event that undo and redo can
 * replay. The read-only Id is restored separately in ChangeDataValueCore. Ids come from the owning
 * DiagramInfo's provider under the type "DGL". One is drawn at construction or on AssignDiagram,
 * or is mapped during LoadCore. Saving writes each property as named data, and loading reads it
 * back and remaps the line's own id and both item ids through the diagram's provider.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Serialization;
using Northwoods.GoXam.Model;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	/// <summary>
	/// Identified by a number that is unique per diagram; through IAssignedIdentity a line built
	/// without a diagram can later receive both a diagram and an id.
	/// </summary>
	[DebuggerDisplay("{mDiagramInfo.DiagramType}: {IdPair}")]
	public class DiagramLine : ModelObject, IIdentifiedObject, IAssignedIdentity
	{
		#region Constants

		/// <summary>
		/// Constructor defaults for the line colour and the text colour.
		/// </summary>
		public static readonly Color DefaultColor = Colors.Black;
		public static readonly Color DefaultTextColor = Colors.Black;

		#endregion

		#region Construction and Destruction

		/// <summary>
		/// Leaves the line without a diagram, with id 0 and with all fields at their type defaults;
		/// HasValidId stays false until AssignDiagram is called.
		/// </summary>
		internal DiagramLine() { }

		/// <summary>
		/// With isNew false no id is drawn and mId stays 0 until LoadCore sets it. Each NewId call
		/// advances the diagram's counter for good, so drawing an id here would use up a number.
		/// </summary>
		internal DiagramLine(DiagramInfo diagramInfo, bool isNew)
		{
			if (diagramInfo == null)
				throw new ArgumentNullException("diagramInfo");

			mDiagramInfo = diagramInfo;

			if (isNew)
				mId = diagramInfo.IdProvider.NewId(IdType);

			// Defaults: fully opaque, black, 1 unit thick, solid, black Verdana text at size 12,
			// and a curve of 10.
			mOpacity = 1;
			mColor = DefaultColor;
			mThickness = 1;
			mStyle = LineStyle.Solid;
			mTextColor = DefaultTextColor;
			mFontFamily = "Verdana";
			mFontSize = 12;
			mCurve = 10;
		}

		public DiagramLine(DiagramInfo diagramInfo) : this(diagramInfo, true) { }

		#endregion

		#region Accessors and Mutators

		public long Id
		{
			get { return mId; }
		}

		/// <summary>
		/// The key under which the diagram's provider counts line ids; items are counted under a
		/// separate key, as the "DGI" pairs built in LoadCore show.
		/// </summary>
		public string IdType
		{
			get { return "DGL"; }
		}

		/// <summary>
		/// Type and number together, the form SaveCore writes and ReadMappedId reads back.
		/// </summary>
		public IdPair IdPair
		{
			get { return new IdPair(IdType, Id); }
		}

		/// <summary>
		/// Holds only the item's number; SaveCore writes it bare, and LoadCore rebuilds a "DGI"
		/// pair from it in order to remap it.
		/// </summary>
		public long FromItemId
		{
			get { return mFromItemId; }
			set { ChangeProperty("FromItemId", ref mFromItemId, value); }
		}

		public long ToItemId
		{
			get { return mToItemId; }
			set { ChangeProperty("ToItemId", ref mToItemId, value); }
		}

		public string FromItemPort
		{
			get { return mFromItemPort; }
			set { ChangeProperty("FromItemPort", ref mFromItemPort, value); }
		}

		public string ToItemPort
		{
			get { return mToItemPort; }
			set { ChangeProperty("ToItemPort", ref mToItemPort, value); }
		}

		/// <summary>
		/// A change is raised only when the new list is not equal to the current one by the default
		/// comparer. A null list is written by SaveCore as an empty one.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		public PointList Points
		{
			get { return mPoints; }
			set { ChangeProperty("Points", ref mPoints, value); }
		}

		[Styling(StylingTypes.All)]
		public Arrowhead FromArrowhead
		{
			get { return mFromArrowhead; }
			set { ChangeProperty("FromArrowhead", ref mFromArrowhead, value); }
		}

		[Styling(StylingTypes.All)]
		public Arrowhead ToArrowhead
		{
			get { return mToArrowhead; }
			set { ChangeProperty("ToArrowhead", ref mToArrowhead, value); }
		}

		[Styling(StylingTypes.All)]
		public ArrowDirection FromArrowDirection
		{
			get { return mFromArrowDirection; }
			set { ChangeProperty("FromArrowDirection", ref mFromArrowDirection, value); }
		}

		[Styling(StylingTypes.All)]
		public ArrowDirection ToArrowDirection
		{
			get { return mToArrowDirection; }
			set { ChangeProperty("ToArrowDirection", ref mToArrowDirection, value); }
		}

		public string Text
		{
			get { return mText; }
			set { ChangeProperty("Text", ref mText, value); }
		}

		[Styling(StylingTypes.All)]
		public string FontFamily
		{
			get { return mFontFamily; }
			set { ChangeProperty("FontFamily", ref mFontFamily, value); }
		}

		[Styling(StylingTypes.All)]
		public double FontSize
		{
			get { return mFontSize; }
			set { ChangeProperty("FontSize", ref mFontSize, value); }
		}

		[Styling(StylingTypes.All)]
		public FontStyles FontStyles
		{
			get { return mFontStyles; }
			set { ChangeProperty("FontStyles", ref mFontStyles, value); }
		}

		[Styling(StylingTypes.All)]
		public Color TextColor
		{
			get { return mTextColor; }
			set { ChangeProperty("TextColor", ref mTextColor, value); }
		}

		public Point TextLocation
		{
			get { return mTextLocation; }
			set { ChangeProperty("TextLocation", ref mTextLocation, value); }
		}

		public LineType LineType
		{
			get { return mLineType; }
			set { ChangeProperty("LineType", ref mLineType, value); }
		}

		[Styling(StylingTypes.All)]
		public Color Color
		{
			get { return mColor; }
			set { ChangeProperty("Color", ref mColor, value); }
		}

		[Styling(StylingTypes.All)]
		public double Thickness
		{
			get { return mThickness; }
			set { ChangeProperty("Thickness", ref mThickness, value); }
		}

		[Styling(StylingTypes.All)]
		public LineStyle Style
		{
			get { return mStyle; }
			set { ChangeProperty("Style", ref mStyle, value); }
		}

		[Styling(StylingTypes.All)]
		public double Opacity
		{
			get { return mOpacity; }
			set { ChangeProperty("Opacity", ref mOpacity, value); }
		}

		/// <summary>
		/// Saved and loaded only while LineType is Curved; for other line types a loaded line keeps
		/// the value it already had.
		/// </summary>
		public double Curve
		{
			get { return mCurve; }
			set { ChangeProperty("Curve", ref mCurve, value); }
		}

		#endregion

		#region Change Management

		/// <summary>
		/// Id has no setter, so undo and redo of an id change write the field directly, with the
		/// value e gives for the chosen direction; the base handles all other properties.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected override void ChangeDataValueCore(ModelChangedEventArgs e, bool undo)
		{
			if (e.PropertyName == "Id")
			{
				mId = (long)e.GetValue(undo);
				return;
			}
			base.ChangeDataValueCore(e, undo);
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Returns the inherited ICloneable copy typed as DiagramLine, so callers need no cast.
		/// </summary>
		public new DiagramLine Clone()
		{
			return (DiagramLine)((ICloneable)this).Clone();
		}

		#endregion

		#region IAssignedIdentity Members

		/// <summary>
		/// True once the line belongs to a diagram, because only then can its id come from that
		/// diagram's provider.
		/// </summary>
		bool IAssignedIdentity.HasValidId
		{
			get { return mDiagramInfo != null; }
		}

		/// <summary>
		/// Only the first call takes effect: it binds the diagram, draws a fresh "DGL" number and
		/// returns true, while later calls return false and change nothing. The Id change event
		/// makes the new number undoable, and IdAssigned is raised with it; both are skipped if the
		/// drawn number equals the old one. For example, a line built without a diagram has id 0,
		/// and assigning a diagram whose line counter stands at 4 gives it id 5.
		/// </summary>
		public bool AssignDiagram(DiagramInfo newDiagram)
		{
			if (newDiagram == null)
				throw new ArgumentNullException("newDiagram");

			if (mDiagramInfo == null)
			{
				mDiagramInfo = newDiagram;
				var oldId = mId;
				mId = mDiagramInfo.IdProvider.NewId(IdType);

				if (oldId != mId)
				{
					OnPropertyChanged(new ModelChangedEventArgs("Id", this, oldId, mId));
					OnIdAssigned(EventArgs.Empty);
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Private backing for the explicitly implemented IdAssigned event, so OnIdAssigned can
		/// raise it.
		/// </summary>
		event EventHandler mIdAssigned;

		void OnIdAssigned(EventArgs e)
		{
			if (mIdAssigned != null)
				mIdAssigned(this, e);
		}

		event EventHandler IAssignedIdentity.IdAssigned
		{
			add { mIdAssigned += value; }
			remove { mIdAssigned -= value; }
		}

		#endregion

		#region IDnaSerializable Members

		/// <summary>
		/// The line's own id is written as a full type-and-number pair, and the item ids as bare
		/// numbers. Enums are stored by name and colours through ColorHelper. A null Points list is
		/// written as an empty one, so LoadCore always finds a string to parse.
		/// </summary>
		internal override void SaveCore(IDnaSerializationContext context)
		{
			context.WriteData("Id", IdPair);
			context.WriteData("LineType", mLineType.ToString());

			context.WriteData("FromItemId", mFromItemId);
			context.WriteData("ToItemId", mToItemId);
			context.WriteData("FromItemPort", mFromItemPort);
			context.WriteData("ToItemPort", mToItemPort);

			context.WriteData("FromArrowhead", mFromArrowhead.ToString());
			context.WriteData("ToArrowhead", mToArrowhead.ToString());
			context.WriteData("FromArrowDirection", mFromArrowDirection.ToString());
			context.WriteData("ToArrowDirection", mToArrowDirection.ToString());
			context.WriteData("Points", (mPoints ?? new PointList(new Point[0])).ToXmlString());

			context.WriteData("Text", mText);
			context.WriteData("FontFamily", mFontFamily);
			context.WriteData("FontSize", mFontSize);
			context.WriteData("FontStyles", mFontStyles.ToString());
			context.WriteData("TextColor", ColorHelper.ToXmlString(mTextColor));
			context.WriteData("TextX", mTextLocation.X);
			context.WriteData("TextY", mTextLocation.Y);

			context.WriteData("Color", ColorHelper.ToXmlString(mColor));
			context.WriteData("Thickness", mThickness);
			context.WriteData("Style", mStyle.ToString());
			context.WriteData("Opacity", mOpacity);

			// Written only for curved lines, the same condition LoadCore uses to read it.
			if (LineType == LineType.Curved)
				context.WriteData("Curve", mCurve);
		}

		/// <summary>
		/// Reads back what SaveCore wrote, through the setters, so each restored value raises a
		/// change event. A line without a diagram gets id 0 and keeps its item ids as saved. A line
		/// with a diagram maps its own id and both item ids through the diagram's provider, and
		/// inside DiagramInfo.LoadCore those mappings keep the saved numbers.
		/// </summary>
		internal override void LoadCore(IDnaDeserializationContext context)
		{
			var oldId = mId;

			if (mDiagramInfo == null)
				mId = 0;
			else
				mId = context.ReadMappedId("Id", mDiagramInfo.IdProvider).Value;

			// Id has no setter, so its change event is raised here directly, keeping undo aware of
			// the new number.
			if (oldId != mId)
				OnPropertyChanged(new ModelChangedEventArgs("Id", this, oldId, mId));

			// Read before everything else because it decides below whether a Curve entry is read
			// at all.
			LineType = (LineType)Enum.Parse(typeof(LineType), context.ReadString("LineType"));

			if (mDiagramInfo == null)
			{
				FromItemId = context.ReadInt64("FromItemId");
				ToItemId = context.ReadInt64("ToItemId");
			}
			else
			{
				// Endpoints are mapped as "DGI" pairs, so they follow the same remapping as the
				// items they refer to.
				FromItemId = context.MapId(new IdPair("DGI", context.ReadInt64("FromItemId")), mDiagramInfo.IdProvider).Value;
				ToItemId = context.MapId(new IdPair("DGI", context.ReadInt64("ToItemId")), mDiagramInfo.IdProvider).Value;
			}

			FromItemPort = context.ReadString("FromItemPort");
			ToItemPort = context.ReadString("ToItemPort");

			FromArrowhead = (Arrowhead)Enum.Parse(typeof(Arrowhead), context.ReadString("FromArrowhead"));
			ToArrowhead = (Arrowhead)Enum.Parse(typeof(Arrowhead), context.ReadString("ToArrowhead"));
			FromArrowDirection = (ArrowDirection)Enum.Parse(typeof(ArrowDirection), context.ReadString("FromArrowDirection"));
			ToArrowDirection = (ArrowDirection)Enum.Parse(typeof(ArrowDirection), context.ReadString("ToArrowDirection"));
			Points = PointList.FromXmlString(context.ReadString("Points"));

			Text = context.ReadString("Text");
			FontFamily = context.ReadString("FontFamily");
			FontSize = context.ReadDouble("FontSize");
			FontStyles = (FontStyles)Enum.Parse(typeof(FontStyles), context.ReadString("FontStyles"));
			TextColor = ColorHelper.FromXmlString(context.ReadString("TextColor"));
			TextLocation = new Point(context.ReadDouble("TextX"), context.ReadDouble("TextY"));

			Color = ColorHelper.FromXmlString(context.ReadString("Color"));
			Thickness = context.ReadDouble("Thickness");
			Style = (LineStyle)Enum.Parse(typeof(LineStyle), context.ReadString("Style"));
			Opacity = context.ReadDouble("Opacity");

			if (LineType == LineType.Curved)
				Curve = context.ReadDouble("Curve");
		}

		#endregion

		#region Fields

		/// <summary>
		/// The owning diagram, null until a constructor or AssignDiagram sets it; whether it is set
		/// decides how ids are drawn and loaded.
		/// </summary>
		DiagramInfo mDiagramInfo;
		long mId;
		long mFromItemId;
		long mToItemId;
		string mFromItemPort;
		string mToItemPort;
		Arrowhead mFromArrowhead;
		Arrowhead mToArrowhead;
		ArrowDirection mFromArrowDirection;
		ArrowDirection mToArrowDirection;
		PointList mPoints;
		string mText;
		string mFontFamily;
		double mFontSize;
		FontStyles mFontStyles;
		Color mTextColor;
		Point mTextLocation;
		Color mColor;
		double mThickness;
		LineStyle mStyle;
		double mOpacity;
		LineType mLineType;
		double mCurve;

		#endregion
	}
}
