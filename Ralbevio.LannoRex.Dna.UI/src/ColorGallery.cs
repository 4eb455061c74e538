/*
 * Defines a ribbon colour picker whose items always come from its own ColorCollection, pre-filled
 * with ten theme colours and ten standard colours. The static constructor registers ListCommand
 * and changes the base gallery's defaults. Coercion of CategorizedItemsSource always substitutes
 * the private collection for any assigned value. ListCommand changes are pushed into that
 * collection, and the ThemeColors and NonThemeColors properties read and replace its two arrays.
 */
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using Ralbevio.LannoRex.Dna.UI.Commands;
using ActiproSoftware.Windows.Controls.Ribbon.Input;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal partial class ColorGallery : ColorPickerGallery
	{
		#region Constructors

		///<summary>
		///Initializes the <see cref="T:System.Windows.Controls.Control"></see> type.
		///</summary>
		static ColorGallery()
		{
			ListCommandProperty = DependencyProperty.Register("ListCommand",
				typeof(BrushCollectionCommand),
				typeof(ColorGallery),
				new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnListCommandChanged)));
			// Ten columns matches the ten entries in each default colour array, so each array
			// fills exactly one row.
			ColorGallery.InitialColumnCountProperty.OverrideMetadata(typeof(ColorGallery), new FrameworkPropertyMetadata(10));
			ColorGallery.HorizontalAlignmentProperty.OverrideMetadata(typeof(ColorGallery), new FrameworkPropertyMetadata(HorizontalAlignment.Center));
			ColorGallery.IsPreviewEnabledProperty.OverrideMetadata(typeof(ColorGallery), new FrameworkPropertyMetadata(false));
			// Any value assigned to CategorizedItemsSource is replaced by the gallery's own
			// collection, so the shown items can only be changed through ThemeColors and
			// NonThemeColors.
			ColorGallery.CategorizedItemsSourceProperty.OverrideMetadata(typeof(ColorGallery), new FrameworkPropertyMetadata(null, CoerceCategorizedItemsSource));
		}

		private static void OnListCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ColorGallery gallery = (ColorGallery)d;
			// Forwards the new command to the collection. Clearing ListCommand passes null, which
			// removes the collection's command.
			gallery.mCollection.Command = e.NewValue as BrushCollectionCommand;
		}

		private static object CoerceCategorizedItemsSource(DependencyObject d, object value)
		{
			ColorGallery gallery = (ColorGallery)d;
			return gallery.mCollection;
		}

		/// <summary>
		/// Initializes a new instance of the ColorGallery class.
		/// </summary>
		public ColorGallery()
			: base()
		{
			this.CommandParameter = new BrushValueCommandParameter();
			// The collection must exist before the coercion at the end of this constructor.
			// Coercing earlier would return null and leave the gallery with no items.
			mCollection = new ColorCollection();
			mCollection.ThemeColors = new GalleryColorInfo[]{
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(255, 255, 255), "White"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(0, 0, 0), "Black"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(238, 236, 225), "Tan"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(31, 73, 125), "Dark Blue"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(79, 129, 189), "Blue"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(192, 80, 77), "Red"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(155, 187, 89), "Olive Green"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(128, 100, 162), "Purple"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(75,172,198), "Aqua"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(247, 150, 70), "Orange"),};

			mCollection.StandardColors = new GalleryColorInfo[]{
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(192, 0, 0), "Dark Red"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(255, 0, 0), "Red"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(255, 192, 0), "Orange"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(255,255, 0), "Yellow"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(146,208, 80), "Light Green"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(0,176,80), "Green"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(0,176, 240), "Light Blue"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(0,112, 192), "Blue"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(0, 32, 96), "Dark Blue"),
				new GalleryColorInfo(System.Windows.Media.Color.FromRgb(112, 48, 160), "Purple"),};
			// Forces the coercion to run now, so CategorizedItemsSource points at the freshly
			// filled collection even though no value was ever assigned to it.
			this.CoerceValue(ColorGallery.CategorizedItemsSourceProperty);
		}
		#endregion



		#region PublicProperties

		/// <summary>
		/// Gets or sets a command executed when an iten is [d]selected
		/// </summary>
		public BrushCollectionCommand ListCommand
		{
			get { return (BrushCollectionCommand)GetValue(ListCommandProperty); }
			set { SetValue(ListCommandProperty, value); }
		}
		ColorCollection mCollection;

		public GalleryColorInfo[] ThemeColors
		{
			set { mCollection.ThemeColors = value; }
			get { return mCollection.ThemeColors; }
		}

		/// <summary>
		/// Maps onto the collection's StandardColors array.
		/// </summary>
		public GalleryColorInfo[] NonThemeColors
		{
			set { mCollection.StandardColors = value; }
			get { return mCollection.StandardColors; }
		}
		#endregion

		public static DependencyProperty ListCommandProperty;
	}
}
