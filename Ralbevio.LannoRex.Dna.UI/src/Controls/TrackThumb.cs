/*
 * Thumb that exposes whether its nearest ancestor Slider has focus, and lets that slider start a
 * drag from any press. IsSliderFocused is read-only to outside code. A private property is bound
 * to the Slider's IsFocused, and its change callback copies each new value through the read-only
 * key.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	/// <summary>
	/// Thumb control that allows its track to be clicked
	/// </summary>
	public class TrackThumb : Thumb
	{
		/// <summary>
		/// The key stays private, so only this class can write IsSliderFocused.
		/// </summary>
		private static readonly DependencyPropertyKey IsSliderFocusedPropertyKey = DependencyProperty.RegisterReadOnly( "IsSliderFocused", typeof( bool ), typeof( TrackThumb ), new FrameworkPropertyMetadata( false ) );

		public static readonly DependencyProperty IsSliderFocusedProperty = IsSliderFocusedPropertyKey.DependencyProperty;

		private static readonly DependencyProperty SliderFocusedSetterProperty = DependencyProperty.Register( "SliderFocusedSetter", typeof( bool ), typeof( TrackThumb ), new FrameworkPropertyMetadata( false, SliderFocusedSetterProperty_Changed ) );

		private static void SliderFocusedSetterProperty_Changed( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			d.SetValue( IsSliderFocusedPropertyKey, ( bool )e.NewValue );
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TrackThumb"/> class.
		/// </summary>
		public TrackThumb()
		{
			// Links the IsFocused property from the Slider up to the SliderFocusedSetterProperty dependency property.
			// (SliderFocusedSetterProperty gets forwarded to IsSliderFocusedPropertyKey.DependencyProperty.)
			Binding binding = new Binding( "IsFocused" );
			// FindAncestor walks up to the first Slider; with no Slider above, the binding finds
			// no source and the value keeps its default of false.
			RelativeSource src = new RelativeSource( RelativeSourceMode.FindAncestor );
			src.AncestorType = typeof( Slider );
			binding.RelativeSource = src;
			SetBinding( SliderFocusedSetterProperty, binding );
		}


		/// <summary>
		/// Gets a value indicating whether [is slider focused].
		/// </summary>
		/// <value><c>true</c> if [is slider focused]; otherwise, <c>false</c>.</value>
		public bool IsSliderFocused
		{
			get
			{
				return ( bool )GetValue( IsSliderFocusedProperty );
			}
		}

		/// <summary>
		/// Called when the left mouse button is pressed and the mouse is over the thumb.
		/// Starts the dragging operation.
		/// </summary>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
		public new void StartDrag( MouseButtonEventArgs e )
		{
			// Feeds the press to the Thumb's own left-button handler, which starts a drag as if
			// the press had landed on the thumb: it captures the mouse and raises DragStarted.
			OnMouseLeftButtonDown( e );
		}
	}
}
