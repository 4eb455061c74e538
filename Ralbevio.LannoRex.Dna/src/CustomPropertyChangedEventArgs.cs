/*
 * Carries the definition of a custom property that has changed to the handlers of a change event;
 * the definition is supplied once when the arguments are built and can only be read afterwards.
 */
namespace Ralbevio.LannoRex.Dna
{
    using System;

    /// <summary>
    /// Provides information about a change to a custom property.
    /// </summary>
    public class CustomPropertyChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The definition of the custom property that changed.
        /// </summary>
        private CustomPropertyDefinition mProperty;

        /// <summary>
        /// Initializes a new instance of the CustomPropertyChangedEventArgs class.
        /// </summary>
        /// <param name="property">The definition of the custom property that changed.</param>
        public CustomPropertyChangedEventArgs(CustomPropertyDefinition property)
        {
            // Stored exactly as given, with no null check, and never reassigned after
            // construction.
            mProperty = property;
        }

        /// <summary>
        /// Gets the definition of the custom property that changed.
        /// </summary>
        public CustomPropertyDefinition Property
        {
            get { return mProperty; }
        }
    }
}
