/*
 * Clears a GoXam PartBinding by setting its Part and Data properties to null through setters
 * obtained by reflection, non-public ones included. The setter MethodInfo objects are looked up on
 * first use and cached in static fields, and a null binding is ignored.
 */
using System.Reflection;
using Northwoods.GoXam;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
  internal static class PartBindingHelper
  {
    private static MethodInfo mPartSetter;
    private static MethodInfo mDataSetter;

    public static void ClearPartBinding( Northwoods.GoXam.PartManager.PartBinding binding )
    {
      if ( binding != null )
      {
        if ( mPartSetter == null )
        {
          mPartSetter = typeof( Northwoods.GoXam.PartManager.PartBinding ).GetProperty( "Part", BindingFlags.Instance | BindingFlags.Public ).GetSetMethod( true );
        }

        if ( mDataSetter == null )
        {
          mDataSetter = typeof( Northwoods.GoXam.PartManager.PartBinding ).GetProperty( "Data", BindingFlags.Instance | BindingFlags.Public ).GetSetMethod( true );
        }

        if ( mPartSetter != null )
        {
          mPartSetter.Invoke( binding, new object[] { null } );
        }

        if ( mDataSetter != null )
        {
          mDataSetter.Invoke( binding, new object[] { null } );
        }
      }
    }
  }
}
