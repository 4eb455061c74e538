/*
 * An adornment button for diagram parts that flips a true/false property of the part's data object
 * when clicked, recorded as one named change in the diagram's transaction system. ShowContent is
 * expected to be bound one-way to a "Data."-prefixed path. On click the button reads that binding,
 * strips the prefix, and writes the negated value back through the data object's IChangeDataValue,
 * so the binding then carries the new value back to ShowContent. The constructor binds ShowAlways
 * to the selected and mouse-over state of the nearest enclosing Part, and the other dependency
 * properties carry styling and the name that labels the transaction.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Diagnostics.CodeAnalysis;

using Northwoods.GoXam;
using Northwoods.GoXam.Model;

using Ralbevio.LannoRex.Dna.UI.Converters;
using Ralbevio.LannoRex.Dna.UI.Properties;
using System.Windows.Data;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
    /// <summary>
    /// UIAdornerButton.xaml 的互動邏輯
    /// </summary>
    internal partial class UIAdornerButton : Button
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UIAdornerButton"/> class.
        /// </summary>
        public UIAdornerButton()
        {
            // Loads the XAML part before the ShowAlways binding is attached; setting ShowAlways
            // locally later replaces that binding.
            InitializeComponent();

            // ShowAlways follows IsSelected and IsMouseOver of the enclosing Part, both fed to
            // MultiBooleanOrConverter; until the button sits inside a Part neither source binding
            // resolves.
            SetBinding(ShowAlwaysProperty, new MultiBinding
                                              {
                                                  Converter = new MultiBooleanOrConverter(),
                                                  Bindings =
                                                  {
                                                      new Binding("IsSelected")
                                                      {
                                                          // Ancestor level 1 picks the closest Part, so a
                                                          // button inside nested parts reacts to its own part
                                                          // only.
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
        /// Identifies the <see cref="UIAdornerButton.ShowAlways"/> dependency property.
        /// </summary>
        public static DependencyProperty ShowAlwaysProperty = DependencyProperty.Register(nameof(ShowAlways), typeof(bool), typeof(UIAdornerButton), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="UIAdornerButton"/> should always be shown, even for unselected <see cref="Part"/>s.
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
        /// Identifies the <see cref="UIAdornerButton.ButtonCornerRadius"/> dependency property.
        /// </summary>
        public static DependencyProperty ButtonCornerRadiusProperty = DependencyProperty.Register(nameof(ButtonCornerRadius), typeof(CornerRadius), typeof(UIAdornerButton), new FrameworkPropertyMetadata(new CornerRadius(1.0)));

        /// <summary>
        /// Gets or sets the round-ness of this buttons's corners.
        /// </summary>
        /// <value>The button's corner radius.</value>
        public CornerRadius ButtonCornerRadius
        {
            get { return (CornerRadius)GetValue(ButtonCornerRadiusProperty); }
            set { SetValue(ButtonCornerRadiusProperty, value); }
        }

        #endregion // ButtonCornerRadius

        #region ButtonBorderBrush

        /// <summary>
        /// Identifies the <see cref="UIAdornerButton.ButtonBorderBrush"/> dependency property.
        /// </summary>
        public static DependencyProperty ButtonBorderBrushProperty = DependencyProperty.Register(nameof(ButtonBorderBrush), typeof(Brush), typeof(UIAdornerButton), new FrameworkPropertyMetadata(Brushes.Black));

        /// <summary>
        /// Gets or sets the border brush of this button.
        /// </summary>
        /// <value>The button's border brush.</value>
        public Brush ButtonBorderBrush
        {
            get { return (Brush)GetValue(ButtonBorderBrushProperty); }
            set { SetValue(ButtonBorderBrushProperty, value); }
        }

        #endregion // ButtonBorderBrush

        #region ButtonBorderThickness

        /// <summary>
        /// Identifies the <see cref="UIAdornerButton.ButtonBorderThickness"/> dependency property.
        /// </summary>
        public static DependencyProperty ButtonBorderThicknessProperty = DependencyProperty.Register(nameof(ButtonBorderThickness), typeof(Thickness), typeof(UIAdornerButton), new FrameworkPropertyMetadata(new Thickness(1.0)));

        /// <summary>
        /// Gets or sets the border thickness of this button.
        /// </summary>
        /// <value>The button's border thickneses.</value>
        public Thickness ButtonBorderThickness
        {
            get { return (Thickness)GetValue(ButtonBorderThicknessProperty); }
            set { SetValue(ButtonBorderThicknessProperty, value); }
        }

        #endregion // ButtonBorderThickness

        #region ShowContent

        /// <summary>
        /// Identifies the <see cref="UIAdornerButton.ShowContent"/> dependency property.
        /// </summary>
        public static DependencyProperty ShowContentProperty = DependencyProperty.Register(nameof(ShowContent), typeof(bool), typeof(UIAdornerButton), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether to show the content for this <see cref="UIAdornerButton"/>.
        /// </summary>
        /// <value><c>true</c> to show the content; otherwise, <c>false</c>.</value>
        public bool ShowContent
        {
            get { return (bool)GetValue(ShowContentProperty); }
            set { SetValue(ShowContentProperty, value); }
        }

        #endregion // ShowContent

        #region PropertyDisplayName

        /// <summary>
        /// Identifies the <see cref="UIAdornerButton.PropertyDisplayName"/> dependency property.
        /// </summary>
        public static DependencyProperty PropertyDisplayNameProperty = DependencyProperty.Register(nameof(PropertyDisplayName), typeof(string), typeof(UIAdornerButton), new FrameworkPropertyMetadata(Properties.Resources.Diagram_Overlay_DefaultToggle));

        /// <summary>
        /// Gets or sets a friendly display name for this <see cref="UIAdornerButton"/>'s action.
        /// </summary>
        /// <value>The property's display name.</value>
        public string PropertyDisplayName
        {
            // The default display name is read from resources once, when the type's static fields
            // initialize, so a later culture change does not alter it for instances that never set
            // this property.
            get { return (string)GetValue(PropertyDisplayNameProperty); }
            set { SetValue(PropertyDisplayNameProperty, value); }
        }

        #endregion // PropertyDisplayName

        #region IsNonVisual

        /// <summary>
        /// Identifies the <see cref="UIAdornerButton.IsNonVisual"/> dependency property.
        /// </summary>
        public static DependencyProperty IsNonVisualProperty = DependencyProperty.Register(nameof(IsNonVisual), typeof(bool), typeof(UIAdornerButton), new FrameworkPropertyMetadata(false));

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
			// Only a plain Binding set directly on ShowContent counts; GetBinding returns null for
			// a MultiBinding or a local value, and the click then does nothing. base.OnClick is
			// never called here, so Click handlers and any Command are not raised by this button.
			var binding = BindingOperations.GetBinding(this, ShowContentProperty);
			// Modes Default, TwoWay and OneTime are all skipped, even where Default would behave
			// as one-way.
			if (binding != null && binding.Mode == BindingMode.OneWay)
			{
				// The path must reach the part's data object through the PartBinding context, as
				// in "Data.Flag".
				if (binding.Path.Path.StartsWith("Data."))
				{
					// DataContext must be a PartBinding
					var pb = DataContext as PartManager.PartBinding;
					if (pb != null && pb.Part != null)
					{
						var part = pb.Part;

						// Removes the five characters of "Data.": "Data.Flag" gives "Flag".
						// "Data." alone gives an empty name and "Data.A.B" gives "A.B"; both are
						// rejected next, because only a direct property of the data object can be
						// changed.
						var propertyPath = binding.Path.Path.Substring(5);
						if (!string.IsNullOrEmpty(propertyPath) && !propertyPath.Contains('.'))
						{
							// Make sure we can change the value
							var change = part.Data as IChangeDataValue;
							// A data object without IChangeDataValue, or a part not hosted in a
							// DiagramControl, leaves the value untouched without raising any
							// error.
							if (change != null)
							{
								var diagram = part.Diagram as DiagramControl;
								if (diagram != null)
								{
					                // The transaction name is the resource format filled with
					                // PropertyDisplayName in the current culture, so the undo
					                // history shows which property was toggled.
					                using (var t = diagram.CreateTransaction(string.Format(CultureInfo.CurrentCulture, Properties.Resources.Diagram_Overlay_ToggleFormat, PropertyDisplayName)))
					                {
                                        // Old value is the current ShowContent and new value its
                                        // negation, e.g. true becomes false. The undo flag is
                                        // false, so the change is applied forward, and the one-way
                                        // binding then carries the new data value back into
                                        // ShowContent.
                                        change.ChangeDataValue(new ModelChangedEventArgs(propertyPath, change, ShowContent, !ShowContent), false);
					                    // Commit runs only if the change call returns; if it
					                    // throws, the using block disposes the transaction
					                    // uncommitted.
					                    t.Commit();
					                }
								}
							}
						}
					}
				}
			}
        }

        #endregion // Overrides
    }
}
