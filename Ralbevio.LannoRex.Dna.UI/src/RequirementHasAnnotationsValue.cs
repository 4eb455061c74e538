/*
 * Answers, through an indexer keyed by RequirementAnnotation or by its name, whether the wrapped
 * provider has a given annotation. No single requirement is involved.
 */
using System;

using System.CodeDom;

namespace Ralbevio.LannoRex.Dna.UI
{
  internal class RequirementHasAnnotationsValue
  {
    #region Public methods
    public RequirementHasAnnotationsValue( RequirementProvider provider )
    {
      if( provider == null )
        throw new ArgumentNullException( "provider" );

      mProvider = provider;
    }
    #endregion

    #region Public properties
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode" )]
    public bool this[RequirementAnnotation annotation]
    {
      get { return mProvider.HasAnnotation( annotation ); }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode" ) ]
    public bool this[string annotationName]
    {
      // The name must exactly match an enum member's case, or be a numeric string; otherwise
      // Enum.Parse throws ArgumentException.
      get { return this[(RequirementAnnotation)Enum.Parse(typeof(RequirementAnnotation), annotationName)]; }
    }
    #endregion

    #region Private data members
    private RequirementProvider mProvider;
    #endregion
  }
}
