/*
 * Binds one requirement to a provider so that callers can read its annotation values through an
 * indexer, either by RequirementAnnotation value or by name. The string form parses the name into
 * the enum and then uses the enum indexer.
 */
using System;

using System.CodeDom;

namespace Ralbevio.LannoRex.Dna.UI
{
  internal class RequirementAnnotationsValue
  {
    #region Public methods
    public RequirementAnnotationsValue( RequirementProvider provider, Requirement requirement )
    {
      if( provider == null )
        throw new ArgumentNullException( "provider" );

      if( requirement == null )
        throw new ArgumentNullException( "requirement" );

      mProvider = provider;
      mRequirement = requirement;
    }
    #endregion

    #region Public properties
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode" )]
    public object this[ RequirementAnnotation annotation ]
    {
      get { return mProvider.GetAnnotation( annotation, mRequirement ); }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode" )]
    public object this[ string annotationName ]
    {
      // Enum.Parse is case-sensitive here, and it throws ArgumentException for a name that is not
      // a member. It also accepts numeric strings.
      get { return this[ (RequirementAnnotation)Enum.Parse( typeof( RequirementAnnotation ), annotationName ) ]; }
    }
    #endregion

    #region Private data members
    private RequirementProvider mProvider;
    private Requirement mRequirement;
    #endregion
  }
}
