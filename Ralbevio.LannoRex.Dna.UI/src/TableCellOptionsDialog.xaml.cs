/*
 * Modal dialog that edits the four cell margins of a table selection style and whether the table's
 * default margins are used. Assigning SelectionStyle loads its margins into four nullable float
 * properties and derives UseDefaultMargins from them. Turning UseDefaultMargins off pushes the
 * dialog's margins into the style and binds each property two-way to the matching style margin, so
 * later edits go straight to the style. Turning it back on copies the style's values into the
 * dialog, removes the bindings and resets the style's margins. The four MeasureUpDown controls are
 * disposed when the window closes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal partial class TableCellOptionsDialog : Window
	{
		/// <summary>
		/// A change runs OnSelectionStyleChanged, which loads the style's margins. With the default
		/// of null, nothing loads until a style is assigned.
		/// </summary>
		public static readonly DependencyProperty SelectionStyleProperty =
		    DependencyProperty.Register("SelectionStyle", typeof(TableSelectionStyleInfo), typeof(TableCellOptionsDialog), new FrameworkPropertyMetadata(null, OnSelectionStyleChanged));

		/// <summary>
		/// The type is float? but the default is 0f, so an unset margin reads 0 rather than null.
		/// </summary>
		public static DependencyProperty LeftMarginProperty =
		    DependencyProperty.Register("LeftMargin", typeof(float?), typeof(TableCellOptionsDialog), new FrameworkPropertyMetadata(0f, null));
		public static DependencyProperty RightMarginProperty =
		    DependencyProperty.Register("RightMargin", typeof(float?), typeof(TableCellOptionsDialog), new FrameworkPropertyMetadata(0f, null));
		public static DependencyProperty TopMarginProperty =
		    DependencyProperty.Register("TopMargin", typeof(float?), typeof(TableCellOptionsDialog), new FrameworkPropertyMetadata(0f, null));
		public static DependencyProperty BottomMarginProperty =
		    DependencyProperty.Register("BottomMargin", typeof(float?), typeof(TableCellOptionsDialog), new FrameworkPropertyMetadata(0f, null));
		/// <summary>
		/// The default is true, so the callback first fires when the value is set to false.
		/// </summary>
		public static DependencyProperty UseDefaultMarginsProperty =
		    DependencyProperty.Register("UseDefaultMargins", typeof(bool), typeof(TableCellOptionsDialog), new FrameworkPropertyMetadata(true, OnUseDefaultMarginsChanged));

		#region Dependency Properties Changed

		private static void OnSelectionStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		    TableCellOptionsDialog dialog = (TableCellOptionsDialog)d;
		    TableSelectionStyleInfo selectionStyle = (TableSelectionStyleInfo)e.NewValue;
		    // Assigning null leaves the margins and the flag untouched.
		    if (selectionStyle != null)
		    {
		        // The property already returns the new style here, because the callback runs after
		        // the value has been stored.
		        dialog.LeftMargin = dialog.SelectionStyle.LeftMargin;
		        dialog.RightMargin = dialog.SelectionStyle.RightMargin;
		        dialog.TopMargin = dialog.SelectionStyle.TopMargin;
		        dialog.BottomMargin = dialog.SelectionStyle.BottomMargin;
		        // Defaults stay on unless all four Has flags are exactly true, with null counting
		        // as unset. Left, right and top set with bottom null still yields true. A switch
		        // from true to false runs OnUseDefaultMarginsChanged, which writes the values just
		        // loaded into the style and binds them.
		        dialog.UseDefaultMargins = (selectionStyle.HasLeftMargin != true || selectionStyle.HasRightMargin != true || selectionStyle.HasTopMargin != true || selectionStyle.HasBottomMargin != true);
		    }
		}

		private static void OnUseDefaultMarginsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		    TableCellOptionsDialog dialog = (TableCellOptionsDialog)d;
		    bool newValue = (bool)e.NewValue;
		    // When turning defaults off, the dialog's values go into the style before the bindings
		    // are made. Binding first would replace the dialog's values with the style's.
		    if (!newValue)
		    {
		        // Apply any current values to style
		        dialog.SelectionStyle.LeftMargin = dialog.LeftMargin;
		        dialog.SelectionStyle.RightMargin = dialog.RightMargin;
		        dialog.SelectionStyle.TopMargin = dialog.TopMargin;
		        dialog.SelectionStyle.BottomMargin = dialog.BottomMargin;

		        // Set bindings to the style
		        dialog.SetBinding(LeftMarginProperty, new System.Windows.Data.Binding("SelectionStyle.LeftMargin") { Source = dialog, Mode = System.Windows.Data.BindingMode.TwoWay });
		        dialog.SetBinding(RightMarginProperty, new System.Windows.Data.Binding("SelectionStyle.RightMargin") { Source = dialog, Mode = System.Windows.Data.BindingMode.TwoWay });
		        dialog.SetBinding(TopMarginProperty, new System.Windows.Data.Binding("SelectionStyle.TopMargin") { Source = dialog, Mode = System.Windows.Data.BindingMode.TwoWay });
		        dialog.SetBinding(BottomMarginProperty, new System.Windows.Data.Binding("SelectionStyle.BottomMargin") { Source = dialog, Mode = System.Windows.Data.BindingMode.TwoWay });
		    }
		    else if (dialog.SelectionStyle != null)
		    {
		        // Copy current values into our margins
		        float? sLeft = dialog.SelectionStyle.LeftMargin;
		        // Each value is read before its binding is cleared, because clearing drops the
		        // bound value and the property falls back to its default of 0. The local set that
		        // follows then keeps the style's value.
		        System.Windows.Data.BindingOperations.ClearBinding(dialog, LeftMarginProperty);
		        dialog.LeftMargin = sLeft;

		        float? sRight = dialog.SelectionStyle.RightMargin;
		        System.Windows.Data.BindingOperations.ClearBinding(dialog, RightMarginProperty);
		        dialog.RightMargin = sRight;

		        float? sTop = dialog.SelectionStyle.TopMargin;
		        System.Windows.Data.BindingOperations.ClearBinding(dialog, TopMarginProperty);
		        dialog.TopMargin = sTop;

		        float? sBottom = dialog.SelectionStyle.BottomMargin;
		        System.Windows.Data.BindingOperations.ClearBinding(dialog, BottomMarginProperty);
		        dialog.BottomMargin = sBottom;

		        // Clear existing overrides since we are inheriting table defaults
		        dialog.SelectionStyle.ResetMargins();
		    }
		}
		#endregion

		#region Public Constructors

		/// <summary>
		/// Creates a new instance of the <see cref="TableCellOptionsDialog"/> class. Used only for XAML support.
		/// </summary>
		public TableCellOptionsDialog()
		{
		    // Hides the window icon before the XAML content is built.
		    WindowUtility.HideIcon(this);
		    InitializeComponent();
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// The style whose margins this dialog edits. Setting it runs OnSelectionStyleChanged.
		/// </summary>
		public TableSelectionStyleInfo SelectionStyle
		{
		    get { return (TableSelectionStyleInfo)GetValue(SelectionStyleProperty); }
		    set { SetValue(SelectionStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use the table's default margins.
		/// </summary>
		public bool UseDefaultMargins
		{
		    get { return (bool)GetValue(UseDefaultMarginsProperty); }
		    set { SetValue(UseDefaultMarginsProperty, value); }
		}

		/// <summary>
		/// Gets or sets the left margin.
		/// </summary>
		public float? LeftMargin
		{
		    // Null is allowed, and it is written to the style or copied back as is.
		    get { return (float?)GetValue(LeftMarginProperty); }
		    set { SetValue(LeftMarginProperty, value); }
		}

		/// <summary>
		/// Gets or sets the right margin.
		/// </summary>
		public float? RightMargin
		{
		    get { return (float?)GetValue(RightMarginProperty); }
		    set { SetValue(RightMarginProperty, value); }
		}

		/// <summary>
		/// Gets or sets the top margin.
		/// </summary>
		public float? TopMargin
		{
		    get { return (float?)GetValue(TopMarginProperty); }
		    set { SetValue(TopMarginProperty, value); }
		}

		/// <summary>
		/// Gets or sets the bottom margin.
		/// </summary>
		public float? BottomMargin
		{
		    get { return (float?)GetValue(BottomMarginProperty); }
		    set { SetValue(BottomMarginProperty, value); }
		}

		#endregion

		#region Overridden Methods

		/// <summary>
		/// The base close logic runs first. After that the four MeasureUpDown controls declared in
		/// XAML are disposed, so they must not be used once the window has closed.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
		    base.OnClosed(e);

		    udTop.Dispose();
		    udBottom.Dispose();
		    udLeft.Dispose();
		    udRight.Dispose();
		}
		#endregion

		#region Event Handlers

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
		    // Nothing is copied here. With defaults off, edits have already reached SelectionStyle
		    // through the bindings. With defaults on, the style's margins were reset and the
		    // values stay in this dialog's properties.
		    DialogResult = true;
		}

		#endregion
	}
}
