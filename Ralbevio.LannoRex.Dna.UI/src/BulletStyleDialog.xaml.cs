/*
 * Edits the bullet of the first list level in the style held by CurrentStyle. Each button opens a
 * child dialog seeded from that level. On acceptance it builds a cloned level with the new values
 * and assigns it back to CurrentStyle.Level0, leaving the old level object unchanged. Both buttons
 * do nothing while CurrentStyle is null, and the context passed at construction is only forwarded
 * to the symbol dialog.
 */
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Interaction logic for BulletStyleDialog.xaml
	/// </summary>
	partial class BulletStyleDialog : Window
	{
		private ApplicationContext mContext;

		#region Construction

		public BulletStyleDialog ( ApplicationContext context )
		{
			WindowUtility.HideIcon ( this );
			
			InitializeComponent ();

			this.mContext = context;
		}
		#endregion

		#region PROPERTIES
		public ListStyleInfo CurrentStyle
		{
			get
			{
				return (ListStyleInfo) GetValue ( CurrentStyleProperty );
			}
			set
			{
				SetValue ( CurrentStyleProperty, value );
			}
		}
		#endregion

		#region DEPENDENCY PROPERTIES

		#region CurrentStyle

		public static DependencyProperty CurrentStyleProperty = DependencyProperty.Register ( "CurrentStyle", typeof ( ListStyleInfo ),
			typeof ( BulletStyleDialog ), new FrameworkPropertyMetadata ( null, new PropertyChangedCallback ( OnCurrentStyleChanged ) ) );
		private static void OnCurrentStyleChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
		}

		#endregion

		#endregion

		/// <summary>
		/// Setting DialogResult closes a window shown modally and makes ShowDialog return true.
		/// </summary>
		private void btnOK_Click ( object sender, RoutedEventArgs e )
		{
			DialogResult = true;
		}

		private void btnBullet_Click ( object sender, RoutedEventArgs e )
		{
			if ( CurrentStyle == null ) {
				return;
			}

			AddSymbolDialog dialog = new AddSymbolDialog ( mContext, true );
			dialog.Initialize ( CurrentStyle.Level0.BulletFontName, CurrentStyle.Level0.Bullet );
			dialog.Owner = this;
			// A change needs acceptance plus both a chosen symbol and a typeface; a partial
			// selection changes nothing.
			if ( ( dialog.ShowDialog () ?? false ) && ( dialog.SelectedItem != null ) && ( dialog.SelectedTypefaceName != null ) ) {
				// Editing a copy and assigning it back sends the change through the Level0 setter
				// instead of mutating the current level object.
				ListLevelInfo level = CurrentStyle.Level0.Clone ();
				level.Bullet = dialog.SelectedItem;
				level.BulletFontName = dialog.SelectedTypefaceName;
				CurrentStyle.Level0 = level;
			}
		}
		
		private void btnFont_Click ( object sender, RoutedEventArgs e )
		{
			if ( CurrentStyle == null ) {
				return;
			}

			FontDialog dialog = new FontDialog ();
			CharacterStyleInfo initialStyle = new CharacterStyleInfo ();
			initialStyle.FontFamily = CurrentStyle.Level0.BulletFontName;
			dialog.ResetStyle = initialStyle;
			dialog.ShowHighlightColor = true;
			// The preview shows the current bullet character only when one is set. Otherwise the
			// dialog keeps its own preview text.
			if ( CurrentStyle.Level0.Bullet != null )
				dialog.PreviewText = CurrentStyle.Level0.Bullet.Value.ToString ();

			// Copy the current style as the dialog's starting point, but set the real chosen font
			// family since that is what the underlying property really uses.
			CharacterStyleInfo style = CurrentStyle.Level0.BulletNumberFormat.Clone ();
			style.FontFamily = CurrentStyle.Level0.BulletFontName;
			dialog.CurrentStyle = style;
			dialog.Owner = this;

			if ( dialog.ShowDialog () ?? false ) {
				// Modify the list level; use the style passed back from the dialog
				ListLevelInfo level = CurrentStyle.Level0.Clone ();
				// BulletNumberFormat is replaced and BulletFontName takes the chosen font family.
				level.BulletNumberFormat = dialog.CurrentStyle;
				level.BulletFontName = dialog.CurrentStyle.FontFamily;
				CurrentStyle.Level0 = level;
			}
		}		
	}
}
