/*
 * Holds the common state of a diagram item: an identifier from the owning DiagramInfo's
 * IdProvider, location, parent group, size, opacity, rotation, text and styling. Setters go
 * through ChangeProperty, so every real change is raised as replayable args, and some setters
 * first reject or clamp the value. SaveCore writes each value under a fixed name. LoadCore reads
 * the values back through the setters and remaps the item's and the parent group's identifiers
 * when a DiagramInfo is assigned. An item without a DiagramInfo, such as a clone, gets a real
 * identifier only from AssignDiagram.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows;
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;
using Northwoods.GoXam.Model;

using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;


namespace Ralbevio.LannoRex.Dna.Diagram
{
    /// <summary>
    /// A base class for items that are displayed on a diagram.
    /// </summary>
    public abstract class DiagramItem 
        : ModelObject, IIdentifiedObject, IAssignedIdentity
    {
        /// <summary>
        /// Gets a value that describes the default <see cref="ContentColor"/>.
        /// </summary>
        public static readonly Color DefaultContentColor = Colors.Black;

        /// <summary>
        /// System.Drawing.ContentAlignment values are single bits, so these masks join whole rows
        /// of alignments and can be tested with a bitwise AND.
        /// </summary>
        internal static readonly ContentAlignment TopContentAlignments 
            = ContentAlignment.TopLeft | ContentAlignment.TopCenter 
            | ContentAlignment.TopRight;
        internal static readonly ContentAlignment MiddleContentAlignments
            = ContentAlignment.MiddleLeft | ContentAlignment.MiddleCenter 
            | ContentAlignment.MiddleRight;
        internal static readonly ContentAlignment BottomContentAlignments
            = ContentAlignment.BottomLeft | ContentAlignment.BottomCenter 
            | ContentAlignment.BottomRight;
        internal static readonly ContentAlignment AllContentAlignments
            = TopContentAlignments | MiddleContentAlignments 
            | BottomContentAlignments;

        #region Internal use - undo handling

        internal long GetId()
        { return mId; }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void ChangeDataValueCore(ModelChangedEventArgs e, bool undo)
        {
            // Id has no setter and is absent from the reflection table, so its replay is handled
            // here by writing the field directly, without raising another change.
            if (e.PropertyName == "Id")
                mId = (long)e.GetValue(undo);
            else
                base.ChangeDataValueCore(e, undo);
        }

        #endregion

        /// <summary>
        /// Null for items built by the parameterless constructor. It decides whether identifiers
        /// are remapped on load and whether AssignDiagram may assign a new one.
        /// </summary>
        private DiagramInfo mDiagramInfo;
        private long mId;
        private Point mLocation;
        private long mParentGroupId;
        private double mWidth;
        private double mHeight;
        private double mOpacity;
        private double mAngle;
        private string mText;
        private string mFontFamily;
        private double mFontSize;
        private FontStyles mFontStyles;
        private ContentAlignment mContentAlignment;
        private Color mContentColor;

        /// <summary>
        /// Used for cloning. Every field keeps its default (opacity 0, no font, id 0) until the
        /// serialized data is read in.
        /// </summary>
        internal DiagramItem()
        { /* Intentionally left blank. */ }
        internal DiagramItem(DiagramInfo diagramInfo, bool isNew)
        {
            if (diagramInfo == null) throw new ArgumentNullException("diagramInfo");
            mDiagramInfo = diagramInfo;
            // Only new items draw a fresh id. Existing ones keep 0 until LoadCore reads and maps
            // the stored id.
            if (isNew)
                mId = diagramInfo.IdProvider.NewId(IdType);
            // The fields are set directly, so these defaults raise no change. Loading later
            // replaces them through the setters.
            mOpacity = 1.0;
            mContentAlignment = ContentAlignment.MiddleCenter;
            mContentColor = DefaultContentColor;
            mFontFamily = "Verdana";
            mFontSize = 12;
        }

        /// <summary>
        /// Gets the unique identifier of this instance.
        /// </summary>
        public long Id { get { return mId; } }
        /// <summary>
        /// Gets a value that describes the type portion of the <see cref="IdPair"/> of this instance.
        /// </summary>
        public string IdType { get { return "DGI"; } }
        /// <summary>
        /// Gets an identifier pair for this instance.
        /// </summary>
        public IdPair IdPair { get { return new IdPair(IdType, Id); } }

        /// <summary>
        /// Gets a value that indicates whether this instance represents a group.
        /// </summary>
        /// <remarks>
        /// <para>Groups are special instances within a diagram that may have subitems, as
        /// described in the <see cref="SubitemIds"/> property.
        /// </para>
        /// </remarks>
        public virtual bool IsGroup
        { get { return false; } }

        /// <summary>
        /// Gets or sets the top-left coordinates of this item.
        /// </summary>
        public Point Location
        {
            get { return mLocation; }
            set { ChangeProperty<Point>("Location", ref mLocation, value); }
        }

        /// <summary>
        /// For group nodes, specifies all the <see cref="IdPair.Id"/>
        /// parts of the identifier pairs of all the subitems for this group node.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public virtual IList<long> SubitemIds
        {
            // Items that are not groups have no subitems: the list is null and setting it throws.
            get { return null; }
            set { throw new NotSupportedException(); }
        }
        /// <summary>
        /// For subitems that belong to a group, gets or sets the <see cref="IdPair.Id"/> portion
        /// of the identifier pair of the parent group node for this item.
        /// </summary>
        public long ParentGroupId
        {
            get { return mParentGroupId; }
            set { ChangeProperty<long>("ParentGroupId", ref mParentGroupId, value); }
        }

        /// <summary>
        /// Gets or sets the width of this item.
        /// </summary>
        [Styling(StylingTypes.AutomaticStyling)]
        public double Width
        {
            get { return mWidth; }
            set { ChangeProperty<double>("Width", ref mWidth, value); }
        }
        /// <summary>
        /// Gets or sets the height of this item.
        /// </summary>
        [Styling(StylingTypes.AutomaticStyling)]
        public double Height
        {
            get { return mHeight; }
            set { ChangeProperty<double>("Height", ref mHeight, value); }
        }

        /// <summary>
        /// Gets or sets the opacity of this item; a value from 0.0 to 1.0, rounded to fall in that range.
        /// </summary>
        [Styling(StylingTypes.All)]
        public double Opacity
        {
            get { return mOpacity; }
            set
            {
                // NaN is ignored and any other value is clamped to 0 through 1. For example, 1.7
                // is stored as 1 and -0.2 as 0.
                if (!double.IsNaN(value))
                    ChangeProperty<double>("Opacity", ref mOpacity, Math.Min(1, Math.Max(0, value)));
            }
        }
        /// <summary>
        /// Gets or sets the clockwise rotation, in degrees, of this item.
        /// </summary>
        public double Angle
        {
            get { return mAngle; }
            set
            {
                // NaN is ignored. Other values are stored unchanged and are not wrapped into a
                // range.
                if (!double.IsNaN(value))
                    ChangeProperty<double>("Angle", ref mAngle, value);
            }
        }
        /// <summary>
        /// Gets a value indicating whether a <see cref="Link"/> to or from this instance should
        /// be rendered according to an orthogonal routing.
        /// </summary>
        public virtual bool SupportsRouting
        { get { return false; } }

        /// <summary>
        /// Gets a value indicating the text support provided by this instance.
        /// </summary>
        /// <remarks>
        /// <para>See the <see cref="Text"/> property for more information about how and when
        /// different entities provide different support for displaying text relative to this item.
        /// </para>
        /// </remarks>
        public virtual TextSupportModes TextSupport
        { get { return TextSupportModes.Full; } }
        /// <summary>
        /// Gets or sets the text associated with this item.
        /// </summary>
        public virtual string Text
        {
            get { return mText; }
            set { ChangeProperty<string>("Text", ref mText, value); }
        }
        /// <summary>
        /// Gets or sets the font of this item.
        /// </summary>
        [Styling(StylingTypes.All)]
        public string FontFamily
        {
            get { return mFontFamily; }
            set { ChangeProperty<string>("FontFamily", ref mFontFamily, value); }
        }
        /// <summary>
        /// Gets or sets the font size of this item.
        /// </summary>
        [Styling(StylingTypes.All)]
        public double FontSize
        {
            get { return mFontSize; }
            set { ChangeProperty<double>("FontSize", ref mFontSize, value); }
        }
        /// <summary>
        /// Gets or sets a value that specifies the bold / italic font styles of this item.
        /// </summary>
        [Styling(StylingTypes.All)]
        public FontStyles FontStyles
        {
            get { return mFontStyles; }
            set { ChangeProperty<FontStyles>("FontStyles", ref mFontStyles, value); }
        }
        /// <summary>
        /// Gets or sets a value that specifies where the <see cref="Text"/> of this item is rendered.
        /// </summary>
        [Styling(StylingTypes.CopiedStyling)]
        public ContentAlignment ContentAlignment
        {
            get { return mContentAlignment; }
            set
            {
                // Accepts a value only if all of its bits lie in SupportedContentAlignments;
                // anything else is ignored without error. With the full mask, MiddleCenter passes.
                // If an override returns only the middle row, TopLeft AND the mask gives 0, which
                // differs from TopLeft, so the alignment stays as it was.
                if ((value & SupportedContentAlignments) == value)
                    ChangeProperty<ContentAlignment>("ContentAlignment", ref mContentAlignment, value);
            }
        }
        /// <summary>
        /// A value that indicated the <see cref="ContentAlignment"/> values supported by this instance.
        /// </summary>
        public virtual ContentAlignment SupportedContentAlignments
        { get { return AllContentAlignments; } }
        /// <summary>
        /// Gets or sets the color of the <see cref="Text"/> of this item.
        /// </summary>
        [Styling(StylingTypes.All)]
        public virtual Color ContentColor
        {
            get { return mContentColor; }
            set { ChangeProperty<Color>("ContentColor", ref mContentColor, value); }
        }

        /// <summary>
        /// Gets a value that indicates whether this item can be resized horizontally.
        /// </summary>
        public virtual bool AllowHorizontalSizing
        { get { return true; } }
        /// <summary>
        /// Gets a value that indicates whether this item can be resized vertically.
        /// </summary>
        public virtual bool AllowVerticalSizing
        { get { return true; } }

        /// <summary>
        /// Writes the fields directly, under the names LoadCore reads back. Enums are stored as
        /// their names and the color through ColorHelper.
        /// </summary>
        internal override void SaveCore(IDnaSerializationContext context)
        {
            context.WriteData("Id", IdPair);
            context.WriteData("X", mLocation.X);
            context.WriteData("Y", mLocation.Y);
            context.WriteData("ParentGroupId", mParentGroupId);
            context.WriteData("Width", mWidth);
            context.WriteData("Height", mHeight);
            context.WriteData("Opacity", mOpacity);
            context.WriteData("Angle", mAngle);
            context.WriteData("Text", mText);
            context.WriteData("FontFamily", mFontFamily);
            context.WriteData("FontSize", mFontSize);
            context.WriteData("FontStyles", mFontStyles.ToString());
            context.WriteData("ContentAlignment", mContentAlignment.ToString());
            context.WriteData("ContentColor", ColorHelper.ToXmlString(mContentColor));
        }
        /// <summary>
        /// Reads values back through the setters, so each difference raises a change and the setter
        /// rules apply. For example, a stored opacity above 1 comes back as 1, and an unsupported
        /// alignment leaves the current one.
        /// </summary>
        internal override void LoadCore(IDnaDeserializationContext context)
        {
            // Without a DiagramInfo the id is reset to 0; otherwise the stored pair is mapped
            // through the diagram's IdProvider. A changed id is raised as an Id change, which
            // ChangeDataValueCore can replay.
            long value = mId;
            if (mDiagramInfo == null)
                mId = 0;
            else
                mId = context.ReadMappedId("Id", mDiagramInfo.IdProvider).Value;
            if (value != mId)
                OnPropertyChanged("Id", value, mId);
            Location = new Point(context.ReadDouble("X"), context.ReadDouble("Y"));
            // The parent reference is mapped under the same type as IdType, so it follows the same
            // mapping as item ids. Without a DiagramInfo it is kept as stored.
            if (mDiagramInfo == null)
                ParentGroupId = context.ReadInt64("ParentGroupId");
            else
                ParentGroupId = context.MapId(new IdPair("DGI", context.ReadInt64("ParentGroupId")), 
                    mDiagramInfo.IdProvider).Value;
            Width = context.ReadDouble("Width");
            Height = context.ReadDouble("Height");
            Opacity = context.ReadDouble("Opacity");
            Angle = context.ReadDouble("Angle");
            Text = context.ReadString("Text");
            FontFamily = context.ReadString("FontFamily");
            FontSize = context.ReadDouble("FontSize");
            // Enum.Parse throws if a stored name does not match the enum.
            FontStyles = (FontStyles)Enum.Parse(typeof(FontStyles),
                context.ReadString("FontStyles"));
            ContentAlignment = (ContentAlignment)Enum.Parse(typeof(ContentAlignment),
                context.ReadString("ContentAlignment"));
            ContentColor = ColorHelper.FromXmlString(context.ReadString("ContentColor"));
        }

        /// <summary>
        /// Creates a new <see cref="DiagramItem"/> that is a copy of the 
        /// current instance.
        /// </summary>
        /// <returns>
        /// A new <see cref="DiagramItem"/> that has the same property 
        /// values as the current instance, but without being part of the 
        /// same <see cref="DiagramInfo"/>.
        /// </returns>
        public DiagramItem Clone()
        { return (DiagramItem)((ICloneable)this).Clone(); }
        #region IAssignedIdentity Members

        /// <summary>
        /// An identifier counts as valid once a DiagramInfo has been assigned.
        /// </summary>
        bool IAssignedIdentity.HasValidId
        { get { return mDiagramInfo != null; } }

        /// <summary>
        /// Attaches an unowned item, such as a clone, to a diagram and gives it a fresh id. It
        /// throws for null, and returns false without changing anything if a diagram is already
        /// assigned.
        /// </summary>
        public bool AssignDiagram(DiagramInfo newDiagram)
        {
            if (newDiagram == null) throw new ArgumentNullException("newDiagram");
            if (mDiagramInfo == null)
            {
                mDiagramInfo = newDiagram;
                long oldId = mId;
                mId = mDiagramInfo.IdProvider.NewId(IdType);
                // The Id change, the IdAssigned event and HandleDiagramAssigned run in that order,
                // and only when the new id differs from the old one. The method still returns true
                // when the two are equal.
                if (oldId != mId)
                {
                    OnPropertyChanged(new ModelChangedEventArgs("Id", this, oldId, mId));
                    OnIdAssigned(EventArgs.Empty);
                    HandleDiagramAssigned(newDiagram);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Subclass hook, called after the new diagram and id are in place.
        /// </summary>
        protected virtual void HandleDiagramAssigned(DiagramInfo diagram)
        { /* Intentionally left blank. */ }

        private event EventHandler mIdAssigned;
        private void OnIdAssigned(EventArgs e)
        { mIdAssigned?.Invoke(this, e); }
        /// <summary>
        /// Explicit event backed by mIdAssigned and raised only from AssignDiagram.
        /// </summary>
        event EventHandler IAssignedIdentity.IdAssigned
        {
            add { mIdAssigned += value; }
            remove { mIdAssigned -= value; }
        }
        #endregion
    }
}
