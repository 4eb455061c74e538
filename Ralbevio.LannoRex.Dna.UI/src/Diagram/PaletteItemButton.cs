/*
 * On click, finds the nearest PaletteListBox ancestor and, when the button's DataContext is a
 * PaletteItem, raises that list's item-click event for it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
  internal class PaletteItemButton : Button
  {
    protected override void OnClick()
    {
      base.OnClick();
      PaletteListBox palette = TreeUtility.FindAncestor<PaletteListBox>( this );
      if ( palette != null )
      {
        PaletteItem item = this.DataContext as PaletteItem;
        if ( item != null )
        {
          palette.RaiseItemClick( new PaletteItemClickEventArgs( item ) );
        }
      }
    }
  }
}
