/*
 * Adds an enabled flag to the diagram item, which is saved and loaded after all of the base item's
 * values.
 */
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;


namespace Ralbevio.LannoRex.Dna.Diagram
{
    /// <summary>
    /// Describes a <see cref="DiagramItem"/> that can receive user input.
    /// </summary>
    public abstract class DiagramUIElement : DiagramItem
    {
        /// <summary>
        /// Describes the default value for the <see cref="BackgroundColor"/> property.
        /// </summary>
        public static readonly Color DefaultBackgroundColor = Colors.White;
        /// <summary>
        /// Describes the default value for the <see cref="BorderColor"/> property.
        /// </summary>
        public static readonly Color DefaultBorderColor = Colors.Black;
        /// <summary>
        /// Describes the default value for the <see cref="SecondaryColor"/> property.
        /// </summary>
        public static readonly Color DefaultSecondaryColor = Color.FromArgb(255, 129, 167, 232);

        private bool mIsEnabled;

        internal DiagramUIElement()
        { /* Intentionally left blank. */ }
        /// <summary>
        /// Only this constructor enables the element. The parameterless one, used for cloning,
        /// leaves it false until data is loaded.
        /// </summary>
        internal DiagramUIElement(DiagramInfo diagramInfo, bool isNew)
            : base(diagramInfo, isNew)
        { mIsEnabled = true; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this item is enabled.
        /// </summary>
        /// <remarks>
        /// If this value is set to <b>false</b>, the item may be hidden
        /// or rendered with a 'disabled' appearance.
        /// </remarks>
        [Styling(StylingTypes.CopiedStyling)]
        public bool IsEnabled
        {
            get { return mIsEnabled; }
            set { ChangeProperty<bool>("IsEnabled", ref mIsEnabled, value); }
        }
        
        /// <summary>
        /// IsEnabled is written after every base value, and LoadCore reads it back in that same
        /// order.
        /// </summary>
        internal override void SaveCore(IDnaSerializationContext context)
        {
            base.SaveCore(context);
            context.WriteData("IsEnabled", mIsEnabled);
        }
        internal override void LoadCore(IDnaDeserializationContext context)
        {
            base.LoadCore(context);
            // Goes through the setter, so a loaded difference raises a change that can be undone.
            IsEnabled = context.ReadBoolean("IsEnabled");
        }
    }
}
