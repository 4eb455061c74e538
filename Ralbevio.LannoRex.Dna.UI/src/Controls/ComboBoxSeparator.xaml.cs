/*
 * User control that shows a header inside a ComboBox list; its look comes from the XAML loaded in
 * the constructor and its text from the Text dependency property.
 */
using System.Windows.Controls;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	/// <summary>
	/// Separator user control for displaying headers in ComboBox
	/// (Doesn't look quite like the ones in RibbonGroup.)
	/// </summary>
	internal partial class ComboBoxSeparator : UserControl
	{
		public ComboBoxSeparator()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The text of the control
		/// </summary>
		public string Text
		{
			get
			{
				// Text defaults to an empty string, and any change re-runs measure, arrange and
				// render.
				return ( string )this.GetValue( TextProperty );
			}
			set
			{
				this.SetValue( TextProperty, value);
			}
		}


		/// <summary>
		/// Text Dependency Property
		/// </summary>
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register( "Text", typeof( string ), typeof( ComboBoxSeparator ), new FrameworkPropertyMetadata( string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender, null ) );
	}
}
