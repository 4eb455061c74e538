/*
 * Clears references held by a diagram adornment once it leaves this layer's visual children. This
 * happens after the base NodeLayer has handled the change.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram {
  using System.Windows;
  using System.Windows.Controls;
  using Northwoods.GoXam;

  class AdornmentLayer : Northwoods.GoXam.NodeLayer {
    protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved) {
      base.OnVisualChildrenChanged(visualAdded, visualRemoved);

      Adornment removedAdornment = visualRemoved as Adornment;

      if(removedAdornment != null) {
        removedAdornment.AdornedElement = null; // Prevent memory leaks.
        // The part binding must be read from Content before Content is cleared; reading it
        // afterward would find nothing.
        PartManager.PartBinding binding = removedAdornment.Content as PartManager.PartBinding;
        removedAdornment.Content = null;
        removedAdornment.DataContext = null;
        
        if(binding != null) {
          PartBindingHelper.ClearPartBinding(binding);
        }
      }
    }
  }
}
