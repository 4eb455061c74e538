/*
 * On a left press anywhere in the slider, caught in the preview phase, finds the template part
 * named "thumb". If it is an idle TrackThumb, updates its layout and starts a drag from that
 * press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	/// <summary>
	/// Slider that allows its thumb to be dragged immediately
	/// </summary>
	public class TrackSlider : Slider
	{
		protected override void OnPreviewMouseLeftButtonDown( MouseButtonEventArgs e )
		{
			base.OnPreviewMouseLeftButtonDown( e );

			TrackThumb thumb = this.Template.FindName( "thumb", this ) as TrackThumb;
			if( thumb != null )
			{
				if( !thumb.IsDragging )
				{
					thumb.UpdateLayout();
					thumb.StartDrag( e );
				}
			}
		}
	}
}
