/*
 * Tags a property of a diagram element with a StylingTypes category. Default carries
 * StylingTypes.None. Two attributes count as equal when their categories are equal, and the hash
 * code comes from the category alone, so equal attributes hash alike.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.Diagram
{
  /// <summary>
  /// Attribute used to provide styling information about the properties in diagram UI element.
  /// </summary>
  [AttributeUsage( AttributeTargets.Property, Inherited = true, AllowMultiple = false )]
  public sealed class StylingAttribute : Attribute
  {
    /// <summary>
    /// Provides the default StylingAttribute.
    /// </summary>
    [SuppressMessage( "Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes" )]
    public static readonly StylingAttribute Default = new StylingAttribute( StylingTypes.None );

    /// <summary>
    /// Readonly, so the category cannot change after construction, which keeps Equals and
    /// GetHashCode stable.
    /// </summary>
    private readonly StylingTypes mStyling;

    /// <summary>
    /// Initializes a new instance of the <see cref="StylingAttribute"/> class.
    /// </summary>
    /// <param name="styling">An enumeration value indicating the styling category of the property.</param>
    public StylingAttribute( StylingTypes styling )
    {
      mStyling = styling;
    }

    /// <summary>
    /// Gets a value indicating the styling category of the property.
    /// </summary>
    public StylingTypes Styling
    {
      get { return mStyling; }
    }

    /// <summary>
    /// Determines whether the specified <see cref="StylingAttribute"/> instance is equal to the current instance.
    /// </summary>
    /// <param name="obj">The object to compare with the current instance.</param>
    /// <returns>
    /// <see langword="true"/> if the specified object is equal to the current instance; otherwise <see langword="false"/>.
    /// </returns>
    public override bool Equals( object obj )
    {
      // Only another StylingAttribute can be equal; null or any other type gives false. Example:
      // two attributes built with StylingTypes.All are equal, but All and None are not.
      var other = obj as StylingAttribute;
      if( other == null )
        return false;

      if( mStyling != other.mStyling )
        return false;

      return true;
    }

    /// <summary>
    /// Returns the hash code for the current <see cref="StylingAttribute"/> instance.
    /// </summary>
    /// <returns>The hash code for the current <see cref="StylingAttribute"/> instance.</returns>
    public override int GetHashCode()
    {
      // Hashes only the category, consistent with Equals.
      return mStyling.GetHashCode();
    }
  }
}
