/*
 * Adornment push button for diagram parts that hands its click to the data context instead of
 * changing a data value. When clicked, it calls PerformClick on a DataContext that implements
 * IClickableUIElement and then runs the normal button click. As a result, Click handlers and
 * Command still fire, after the data context has reacted. Like the toggle button, its constructor
 * binds ShowAlways to the selection and mouse-over state of the nearest enclosing Part, and it
 * exposes the same corner, border and visibility properties for its template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;

using Northwoods.GoXam;
using Northwoods.GoXam.Model;

using Ralbevio.LannoRex.Dna.UI.Converters;
using Ralbevio.LannoRex.Dna.UI.Properties;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
    /// <summary>
    /// UIAdornerPushButton.xaml 的互動邏輯
    /// </summary>
    internal partial class UIAdornerPushButton : Button
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UIAdornerPushButton"/> class.
        /// </summary>
        public UIAdornerPushButton()
        {
            // XAML loads before the ShowAlways binding is attached; setting ShowAlways locally
            // afterwards replaces that binding.
            InitializeComponent();

            // Each instance gets its own MultiBinding and converter, fed by IsSelected and
            // IsMouseOver of the enclosing Part; the result drives ShowAlways, not Visibility
            // directly.
            SetBinding(ShowAlwaysProperty, new MultiBinding
                                               {
                                                   Converter = new MultiBooleanOrConverter(),
                                                   Bindings =
                                                   {
                                                       new Binding("IsSelected")
                                                       {
                                                           // Level 1 means the nearest Part ancestor, so a
                                                           // button placed in nested parts follows only the
                                                           // innermost one.
                                                           RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (Part), 1)
                                                       },
                                                       new Binding("IsMouseOver")
                                                       {
                                                           RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (Part), 1)
                                                       }
                                                   }
                                               });
        }

        #region Dependency Properties

        #region ShowAlways

        /// <summary>
        /// Identifies the <see cref="UIAdornerPushButton.ShowAlways"/> dependency property.
        /// </summary>
        public static DependencyProperty ShowAlwaysProperty = DependencyProperty.Register(nameof(ShowAlways), typeof(bool), typeof(UIAdornerPushButton), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="UIAdornerPushButton"/> should always be shown, even for unselected <see cref="Part"/>s.
        /// </summary>
        /// <value><c>true</c> if it should always be visible; otherwise, <c>false</c>.</value>
        public bool ShowAlways
        {
            get { return (bool)GetValue(ShowAlwaysProperty); }
            set { SetValue(ShowAlwaysProperty, value); }
        }

        #endregion // ShowAlways

        #region ButtonCornerRadius

        /// <summary>
        /// Identifies the <see cref="UIAdornerPushButton.ButtonCornerRadius"/> dependency property.
        /// </summary>
        public static DependencyProperty ButtonCornerRadiusProperty = DependencyProperty.Register(nameof(ButtonCornerRadius), typeof(CornerRadius), typeof(UIAdornerPushButton), new FrameworkPropertyMetadata(new CornerRadius(1.0)));

        /// <summary>
        /// Gets or sets the round-ness of this buttons's corners.
        /// </summary>
        /// <value>The button's corner radius.</value>
        public CornerRadius ButtonCornerRadius
        {
            // The default corner radius is 1 on every corner; defaults live in the property
            // metadata, so all instances that never set it share them.
            get { return (CornerRadius)GetValue(ButtonCornerRadiusProperty); }
            set { SetValue(ButtonCornerRadiusProperty, value); }
        }

        #endregion // ButtonCornerRadius

        #region ButtonBorderBrush

        /// <summary>
        /// Identifies the <see cref="UIAdornerPushButton.ButtonBorderBrush"/> dependency property.
        /// </summary>
        public static DependencyProperty ButtonBorderBrushProperty = DependencyProperty.Register(nameof(ButtonBorderBrush), typeof(Brush), typeof(UIAdornerPushButton), new FrameworkPropertyMetadata(Brushes.Black));

        /// <summary>
        /// Gets or sets the border brush of this button.
        /// </summary>
        /// <value>The button's border brush.</value>
        public Brush ButtonBorderBrush
        {
            // Brushes.Black is a frozen shared brush, so the default cannot be edited in place;
            // assign a new brush instead.
            get { return (Brush)GetValue(ButtonBorderBrushProperty); }
            set { SetValue(ButtonBorderBrushProperty, value); }
        }

        #endregion // ButtonBorderBrush

        #region ButtonBorderThickness

        /// <summary>
        /// Identifies the <see cref="UIAdornerPushButton.ButtonBorderThickness"/> dependency property.
        /// </summary>
        public static DependencyProperty ButtonBorderThicknessProperty = DependencyProperty.Register(nameof(ButtonBorderThickness), typeof(Thickness), typeof(UIAdornerPushButton), new FrameworkPropertyMetadata(new Thickness(1.0)));

        /// <summary>
        /// Gets or sets the border thickness of this button.
        /// </summary>
        /// <value>The button's border thickneses.</value>
        public Thickness ButtonBorderThickness
        {
            // The default thickness is 1 on all four sides.
            get { return (Thickness)GetValue(ButtonBorderThicknessProperty); }
            set { SetValue(ButtonBorderThicknessProperty, value); }
        }

        #endregion // ButtonBorderThickness

        #region IsNonVisual

        /// <summary>
        /// Identifies the <see cref="UIAdornerPushButton.IsNonVisual"/> dependency property.
        /// </summary>
        public static DependencyProperty IsNonVisualProperty = DependencyProperty.Register(nameof(IsNonVisual), typeof(bool), typeof(UIAdornerPushButton), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether the adornment is not part of the visual tree, but is actually two-way data-bound.
        /// </summary>
        /// <value><c>true</c> if the adornment is non-visual; otherwise, <c>false</c>.</value>
        public bool IsNonVisual
        {
            get { return (bool)GetValue(IsNonVisualProperty); }
            set { SetValue(IsNonVisualProperty, value); }
        }

        #endregion // IsNonVisual

        #endregion // Dependency Properties
        
        #region Overrides

        /// <summary>
        /// Called when the button is clicked.
        /// </summary>
        protected override void OnClick()
        {
            // Any context that does not implement IClickableUIElement, including null, skips
            // straight to the base click.
            IClickableUIElement ele = DataContext as IClickableUIElement;
            if (ele != null)
            {
                // Runs before base.OnClick, so the data context has acted by the time Click
                // handlers and Command run; if PerformClick throws, they do not run.
                ele.PerformClick();
            }
            // Raises Click and executes Command as a normal Button would.
            base.OnClick();
        }

        #endregion // Overrides
    }
}
