/*
 * Event data carrying the PaletteItem whose palette button was clicked; the item is set at
 * construction.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
  internal class PaletteItemClickEventArgs : EventArgs
  {
    PaletteItem mItem;

    public PaletteItemClickEventArgs( PaletteItem item )
    {
      mItem = item;
    }

    public PaletteItem Item
    {
      get
      {
        return mItem;
      }
    }
  }
}
