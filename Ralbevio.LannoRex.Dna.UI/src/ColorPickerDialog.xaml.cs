#pragma warning disable 1591

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// An easy-to-use custom color picker. You can create a new instance of this dialog and display
    /// it with the <see cref="System.Windows.Window.ShowDialog"/> method, or you can bind the modifiable
    /// Color dependency property with your own dialog.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    // The members under KEPT_GENERATED_CODE are the generated code kept from before the view
    // shipped as ColorPickerDialog.xaml; the XAML compiler now generates them, so they stay out.
#if KEPT_GENERATED_CODE
    public class ColorPickerDialog : System.Windows.Window, System.Windows.Markup.IComponentConnector
#else
    public partial class ColorPickerDialog : System.Windows.Window
#endif
    {
        
        #region BaseColorPositionAdorner
        /// <summary>
        /// This Adorner draws the selected color position thumb.
        /// </summary>
        internal class BaseColorPositionAdorner : System.Windows.Documents.Adorner
        {
            private ColorPickerDialog mDialog;
            
            /// <summary>
            /// Initializes a new instance.
            /// </summary>
            public BaseColorPositionAdorner(System.Windows.UIElement adornedElement
                , ColorPickerDialog dialog) : base(adornedElement)
            {
                this.IsHitTestVisible = false;
                this.mDialog = dialog;
            }
            #region OnRender
            protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
            {
                if (drawingContext == null)
                {
                    return;
                }
                System.Windows.UIElement element = this.AdornedElement;
                System.Windows.Size size = element.RenderSize;
                double left = ((double)this.mDialog.GetValue(ColorPickerDialog.HProperty)) * size.Width;
                double top = (1 - (double)this.mDialog.GetValue(ColorPickerDialog.SProperty)) * size.Height;
                System.Windows.Media.Brush brush;
                if (element.IsKeyboardFocusWithin)
                {
                    brush = System.Windows.Media.Brushes.Black;
                }
                else
                {
                    brush = System.Windows.Media.Brushes.White;
                }
                drawingContext.PushTransform(new System.Windows.Media.TranslateTransform(left, top));
                drawingContext.PushGuidelineSet(new System.Windows.Media.GuidelineSet(new double[]{ -9, -4, -1, 2, 5, 10}, new double[]{ -9, -4, -1, 2, 5, 10}));
                drawingContext.DrawRectangle(brush, null, new System.Windows.Rect(-1, -9, 3, 5));
                drawingContext.DrawRectangle(brush, null, new System.Windows.Rect(-9, -1, 5, 3));
                drawingContext.DrawRectangle(brush, null, new System.Windows.Rect(5, -1, 5, 3));
                drawingContext.DrawRectangle(brush, null, new System.Windows.Rect(-1, 5, 3, 5));
                drawingContext.Pop();
                drawingContext.Pop();
            }
            #endregion
        }
        #endregion
        
        #region Fields
        
        private BaseColorPositionAdorner mGridPositionAdorner;
        
        private bool mGridTracking;
        
        private bool mIsUpdatingColor;
        
#if KEPT_GENERATED_CODE
        internal System.Windows.Controls.Image grid;
        
        internal Ralbevio.LannoRex.Dna.UI.Controls.NumericUpDown udRed;
        
        internal Ralbevio.LannoRex.Dna.UI.Controls.NumericUpDown udGreen;
        
        internal Ralbevio.LannoRex.Dna.UI.Controls.NumericUpDown udBlue;
        
        internal Ralbevio.LannoRex.Dna.UI.Controls.NumericUpDown udHue;
        
        internal Ralbevio.LannoRex.Dna.UI.Controls.NumericUpDown udSat;
        
        internal Ralbevio.LannoRex.Dna.UI.Controls.NumericUpDown udLum;
        
        internal Ralbevio.LannoRex.Dna.UI.Controls.PercentUpDown udTransparency;
        
        private bool _contentLoaded;
#endif
        #endregion
        
        #region Properties
        
        // Using a DependencyProperty as the backing store for ShowTransparency.  This enables animation, styling, binding, etc...
        public static System.Windows.DependencyProperty ShowTransparencyProperty = System.Windows.DependencyProperty.Register("ShowTransparency", typeof(bool), typeof(ColorPickerDialog), new System.Windows.FrameworkPropertyMetadata(false));
        
        public bool ShowTransparency
        {
            get
            {
                return ((bool)(this.GetValue(ShowTransparencyProperty)));
            }
            set
            {
                this.SetValue(ShowTransparencyProperty, value);
            }
        }
        
        // Using a DependencyProperty as the backing store for BaseColor. This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty BaseColorProperty = System.Windows.DependencyProperty.Register("BaseColor", typeof(System.Windows.Media.Color), typeof(ColorPickerDialog), new System.Windows.FrameworkPropertyMetadata(System.Windows.Media.Colors.Black));
        
        /// <summary>
        /// Gets or sets the new color.
        /// </summary>
        public System.Windows.Media.Color Color
        {
            get
            {
                return ((System.Windows.Media.Color)(this.GetValue(ColorProperty)));
            }
            set
            {
                this.SetValue(ColorProperty, value);
            }
        }
        
        // Using a DependencyProperty as the backing store for Color.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty ColorProperty = System.Windows.DependencyProperty.Register("Color", typeof(System.Windows.Media.Color), typeof(ColorPickerDialog), new System.Windows.FrameworkPropertyMetadata(System.Windows.Media.Colors.Black, new System.Windows.PropertyChangedCallback(OnColorChanged)));
        
        /// <summary>
        /// Gets or sets the initial color for comparison.
        /// </summary>
        public System.Windows.Media.Color InitialColor
        {
            get
            {
                return ((System.Windows.Media.Color)(this.GetValue(InitialColorProperty)));
            }
            set
            {
                this.SetValue(InitialColorProperty, value);
            }
        }
        // Using a DependencyProperty as the backing store for InitialColor.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty InitialColorProperty = System.Windows.DependencyProperty.Register("InitialColor", typeof(System.Windows.Media.Color), typeof(ColorPickerDialog), new System.Windows.FrameworkPropertyMetadata(System.Windows.Media.Colors.Black));
        
        // Using a DependencyProperty as the backing store for R.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty RProperty = System.Windows.DependencyProperty.Register("R", typeof(byte), typeof(ColorPickerDialog), new System.Windows.FrameworkPropertyMetadata(((byte)(0)), new System.Windows.PropertyChangedCallback(OnArgbChanged)));
        
        // Using a DependencyProperty as the backing store for G.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty GProperty = System.Windows.DependencyProperty.Register("G", typeof(byte), typeof(ColorPickerDialog), new System.Windows.FrameworkPropertyMetadata(((byte)(0)), new System.Windows.PropertyChangedCallback(OnArgbChanged)));
        
        // Using a DependencyProperty as the backing store for B.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty BProperty = System.Windows.DependencyProperty.Register("B", typeof(byte), typeof(ColorPickerDialog), new System.Windows.FrameworkPropertyMetadata(((byte)(0)), new System.Windows.PropertyChangedCallback(OnArgbChanged)));
        
        // Using a DependencyProperty as the backing store for A.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty AProperty = System.Windows.DependencyProperty.Register("A", typeof(byte), typeof(ColorPickerDialog), new System.Windows.FrameworkPropertyMetadata(((byte)(255)), new System.Windows.PropertyChangedCallback(OnArgbChanged)));
        
        // Using a DependencyProperty as the backing store for H.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty HProperty = System.Windows.DependencyProperty.Register("H", typeof(double), typeof(ColorPickerDialog), new System.Windows.FrameworkPropertyMetadata(((double)(0)), new System.Windows.PropertyChangedCallback(OnHSChanged), new System.Windows.CoerceValueCallback(OnCoerce0To1)));
        
        // Using a DependencyProperty as the backing store for S.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty SProperty = System.Windows.DependencyProperty.Register("S", typeof(double), typeof(ColorPickerDialog), new System.Windows.FrameworkPropertyMetadata(((double)(0)), new System.Windows.PropertyChangedCallback(OnHSChanged), new System.Windows.CoerceValueCallback(OnCoerce0To1)));
        
        // Using a DependencyProperty as the backing store for L.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty LProperty = System.Windows.DependencyProperty.Register("L", typeof(double), typeof(ColorPickerDialog), new System.Windows.FrameworkPropertyMetadata(((double)(0)), new System.Windows.PropertyChangedCallback(OnLChanged), new System.Windows.CoerceValueCallback(OnCoerce0To1)));
        
        // Using a DependencyProperty as the backing store for Transparency.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty TransparencyProperty = System.Windows.DependencyProperty.Register("Transparency", typeof(double), typeof(ColorPickerDialog), new System.Windows.FrameworkPropertyMetadata(((double)(0)), new System.Windows.PropertyChangedCallback(OnTransparencyChanged), new System.Windows.CoerceValueCallback(OnCoerce0To1)));
        
        // Ensures that the property is between 0 and 1.
        private static object OnCoerce0To1(System.Windows.DependencyObject d, object baseValue)
        {
            return System.Math.Min(System.Math.Max(((double)(baseValue)), 0), 1);
        }
        
        // Syncronizes the Alpha value with the Transparency property.
        private static void OnTransparencyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ColorPickerDialog dialog = ((ColorPickerDialog)(d));
            if (!dialog.mIsUpdatingColor)
            {
                dialog.SetValue(ColorPickerDialog.AProperty, unchecked(((byte)(((int)(System.Math.Min(255, System.Math.Max(0, (1 - ((double)(e.NewValue))) * 255))))))));
            }
            dialog.mGridPositionAdorner.InvalidateVisual();
        }
        
        // Syncronizes the color properties with the Hue and Saturation properties.
        private static void OnHSChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ColorPickerDialog dialog = ((ColorPickerDialog)(d));
            if (!dialog.mIsUpdatingColor)
            {
                try
                {
                    dialog.mIsUpdatingColor = true;
                    Ralbevio.LannoRex.Dna.UI.Hsl hsl = new Ralbevio.LannoRex.Dna.UI.Hsl(((double)(dialog.GetValue(ColorPickerDialog.HProperty))), ((double)(dialog.GetValue(ColorPickerDialog.SProperty))), 0.5);
                    d.SetValue(ColorPickerDialog.BaseColorProperty, hsl.ToColor(255));
                    hsl.L = ((double)(d.GetValue(ColorPickerDialog.LProperty)));
                    System.Windows.Media.Color newColor = hsl.ToColor(((byte)(dialog.GetValue(ColorPickerDialog.AProperty))));
                    d.SetValue(ColorPickerDialog.ColorProperty, newColor);
                    dialog.SetValue(ColorPickerDialog.RProperty, newColor.R);
                    dialog.SetValue(ColorPickerDialog.GProperty, newColor.G);
                    dialog.SetValue(ColorPickerDialog.BProperty, newColor.B);
                }
                finally
                {
                    dialog.mIsUpdatingColor = false;
                }
            }
            dialog.mGridPositionAdorner.InvalidateVisual();
        }
        
        // Syncronizes the color properties with the Luminosity property.
        private static void OnLChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ColorPickerDialog dialog = ((ColorPickerDialog)(d));
            if (dialog.mIsUpdatingColor)
            {
                return;
            }
            try
            {
                dialog.mIsUpdatingColor = true;
                double newValue = ((double)(e.NewValue));
                Ralbevio.LannoRex.Dna.UI.Hsl hsl = new Ralbevio.LannoRex.Dna.UI.Hsl(((double)(dialog.GetValue(ColorPickerDialog.HProperty))), ((double)(dialog.GetValue(ColorPickerDialog.SProperty))), newValue);
                System.Windows.Media.Color newColor = hsl.ToColor(((byte)(dialog.GetValue(ColorPickerDialog.AProperty))));
                d.SetValue(ColorPickerDialog.ColorProperty, newColor);
                dialog.SetValue(ColorPickerDialog.RProperty, newColor.R);
                dialog.SetValue(ColorPickerDialog.GProperty, newColor.G);
                dialog.SetValue(ColorPickerDialog.BProperty, newColor.B);
            }
            finally
            {
                dialog.mIsUpdatingColor = false;
            }
        }
        
        // Syncronizes the Color property with the ARGB properties.
        private static void OnArgbChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ColorPickerDialog dialog = ((ColorPickerDialog)(d));
            if (!dialog.mIsUpdatingColor)
            {
                dialog.SetValue(ColorPickerDialog.ColorProperty, System.Windows.Media.Color.FromArgb(((byte)(dialog.GetValue(ColorPickerDialog.AProperty))), ((byte)(dialog.GetValue(ColorPickerDialog.RProperty))), ((byte)(dialog.GetValue(ColorPickerDialog.GProperty))), ((byte)(dialog.GetValue(ColorPickerDialog.BProperty)))));
            }
            dialog.mGridPositionAdorner.InvalidateVisual();
        }
        
        // Syncronizes the ARGB / H / S / L dependency properties with the Color property.
        private static void OnColorChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ColorPickerDialog dialog = ((ColorPickerDialog)(d));
            if (dialog.mIsUpdatingColor)
            {
                return;
            }
            System.Windows.Media.Color color = ((System.Windows.Media.Color)(e.NewValue));
            Ralbevio.LannoRex.Dna.UI.Hsl hsl = Ralbevio.LannoRex.Dna.UI.Hsl.FromColor(color);
            Ralbevio.LannoRex.Dna.UI.Hsl baseColorHsl = hsl;
            baseColorHsl.L = 0.5;
            try
            {
                dialog.mIsUpdatingColor = true;
                dialog.SetValue(ColorPickerDialog.HProperty, hsl.H);
                dialog.SetValue(ColorPickerDialog.SProperty, hsl.S);
                dialog.SetValue(ColorPickerDialog.LProperty, hsl.L);
                dialog.SetValue(ColorPickerDialog.BaseColorProperty, baseColorHsl.ToColor(255));
                dialog.SetValue(ColorPickerDialog.AProperty, color.A);
                dialog.SetValue(ColorPickerDialog.RProperty, color.R);
                dialog.SetValue(ColorPickerDialog.GProperty, color.G);
                dialog.SetValue(ColorPickerDialog.BProperty, color.B);
                dialog.SetValue(ColorPickerDialog.TransparencyProperty, 1 - (((double)(color.A)) / 255));
            }
            finally
            {
                dialog.mIsUpdatingColor = false;
            }
        }
        #endregion
        
        #region Constructor
        
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public ColorPickerDialog()
        {
            this.InitializeComponent();

            // Add the spectrum position adorner
            this.mGridPositionAdorner = new BaseColorPositionAdorner(this.grid, this);
            System.Windows.Documents.AdornerLayer.GetAdornerLayer(this.grid).Add(this.mGridPositionAdorner);
        }
        #endregion
        
        #region EventHandlers

        /// <summary>
        /// Called when the dialog is closed.
        /// </summary>
        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);

            this.udRed.Dispose();
            this.udGreen.Dispose();
            this.udBlue.Dispose();
            this.udHue.Dispose();
            this.udSat.Dispose();
            this.udLum.Dispose();
        }

        /// <summary>
        /// Occurs when the spectrum bar receives a MouseMove event.
        /// </summary>
        /// <remarks>
        /// If the left mouse button is down and we're tracking, we use this event to adjust our Hue and Saturation.
        /// </remarks>
        private void grid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.mGridTracking)
            {
                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    this.setBaseColorFromPoint(e.GetPosition(this.grid));
                    e.Handled = true;
                }
                else
                {
                    this.mGridTracking = false;
                    System.Windows.UIElement element = ((System.Windows.UIElement)(sender));
                    if (e.MouseDevice.Captured == element)
                    {
                        element.ReleaseMouseCapture();
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when the spectrum bar receives a MouseLeftButtonDown event.
        /// </summary>
        /// <remarks>
        /// A user has just pressed the left button in the spectrum area.  We begin updating our
        /// Color using the Hue and Saturation values that we find.  As long as the mouse button
        /// is down, we track any mouse movement and continue to update Color.
        /// </remarks>
        private void grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Point position = e.GetPosition(this.grid);
            this.grid.Focus();
            this.setBaseColorFromPoint(position);
            this.mGridTracking = true;
            ((System.Windows.UIElement)(sender)).CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// Sets the Hue and Saturation from the specified point relative to the spectrum.
        /// </summary>
        private void setBaseColorFromPoint(System.Windows.Point point)
        {
            point.X = (System.Math.Max(System.Math.Min(point.X, this.grid.Width), 0) / this.grid.Width);
            point.Y = (1 - (System.Math.Max(System.Math.Min(point.Y, this.grid.Height), 0) / this.grid.Height));
            this.SetValue(ColorPickerDialog.HProperty, point.X);
            this.SetValue(ColorPickerDialog.SProperty, point.Y);
        }
        
        private void grid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.mGridTracking)
            {
                this.mGridTracking = false;
                System.Windows.UIElement element = ((System.Windows.UIElement)(sender));
                if (e.MouseDevice.Captured == element)
                {
                    element.ReleaseMouseCapture();
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Occurs when the spectrum bar receives a GotFocus event.
        /// </summary>
        private void grid_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            this.mGridPositionAdorner.InvalidateVisual();
        }

        /// <summary>
        /// Occurs when the spectrum bar receives a LostFocus event.
        /// </summary>
        private void grid_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            this.mGridPositionAdorner.InvalidateVisual();
        }

        /// <summary>
        /// Occurs when the spectrum bar receives a KeyDown event.
        /// </summary>
        /// <remarks>
        /// If the user has pressed an arrow key, we update our Color based on the present Hue and Saturation.
        /// </remarks>
        private void grid_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.None)
            {
                if (e.Key == System.Windows.Input.Key.Left)
                {
                    this.SetValue(ColorPickerDialog.HProperty, System.Math.Min(System.Math.Max((((byte)(((double)(this.GetValue(ColorPickerDialog.HProperty))) * 255)) - 1) / 255d, 0), 1));
                    e.Handled = true;
                }
                else if (e.Key == System.Windows.Input.Key.Right)
                {
                    this.SetValue(ColorPickerDialog.HProperty, System.Math.Min(System.Math.Max((((byte)(((double)(this.GetValue(ColorPickerDialog.HProperty))) * 255)) + 1) / 255d, 0), 1));
                    e.Handled = true;
                }
                else if (e.Key == System.Windows.Input.Key.Up)
                {
                    this.SetValue(ColorPickerDialog.SProperty, System.Math.Min(System.Math.Max((((byte)(((double)(this.GetValue(ColorPickerDialog.SProperty))) * 255)) + 1) / 255d, 0), 1));
                    e.Handled = true;
                }
                else if (e.Key == System.Windows.Input.Key.Down)
                {
                    this.SetValue(ColorPickerDialog.SProperty, System.Math.Min(System.Math.Max((((byte)(((double)(this.GetValue(ColorPickerDialog.SProperty))) * 255)) - 1) / 255d, 0), 1));
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Handles the Click event for the OK window button.
        /// </summary>
        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        #endregion
#if KEPT_GENERATED_CODE
        
        #region IComponentConnector
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocator = new System.Uri("/Ralbevio.LannoRex.Dna.UI;component/colorpickerdialog.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
            this.grid = ((System.Windows.Controls.Image)(target));
            this.grid.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.grid_MouseLeftButtonDown);
            this.grid.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.grid_MouseLeftButtonUp);
            this.grid.MouseMove += new System.Windows.Input.MouseEventHandler(this.grid_MouseMove);
            this.grid.GotFocus += new System.Windows.RoutedEventHandler(this.grid_GotFocus);
            this.grid.LostFocus += new System.Windows.RoutedEventHandler(this.grid_LostFocus);
            this.grid.KeyDown += new System.Windows.Input.KeyEventHandler(this.grid_KeyDown);
            return;
            case 2:
            this.udRed = ((Ralbevio.LannoRex.Dna.UI.Controls.NumericUpDown)(target));
            return;
            case 3:
            this.udGreen = ((Ralbevio.LannoRex.Dna.UI.Controls.NumericUpDown)(target));
            return;
            case 4:
            this.udBlue = ((Ralbevio.LannoRex.Dna.UI.Controls.NumericUpDown)(target));
            return;
            case 5:
            this.udHue = ((Ralbevio.LannoRex.Dna.UI.Controls.NumericUpDown)(target));
            return;
            case 6:
            this.udSat = ((Ralbevio.LannoRex.Dna.UI.Controls.NumericUpDown)(target));
            return;
            case 7:
            this.udLum = ((Ralbevio.LannoRex.Dna.UI.Controls.NumericUpDown)(target));
            return;
            case 8:
            this.udTransparency = ((Ralbevio.LannoRex.Dna.UI.Controls.PercentUpDown)(target));
            return;
            case 9:
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.btnOK_Click);
            return;
            default:
            this._contentLoaded = true;
            return;
            }
        }
        #endregion
#endif
    }
}

#pragma warning restore 1591
