/*
 * Check box adornment that toggles a true/false property of a diagram part's data object through
 * IChangeDataValue inside a named transaction. It follows the same steps as the adornment button,
 * but reads the current value from IsChecked instead of ShowContent.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Northwoods.GoXam;
using Northwoods.GoXam.Model;
using System.Globalization;
using Ralbevio.LannoRex.Dna.UI.Converters;
using Ralbevio.LannoRex.Dna.UI.Properties;


namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
    /// <summary>
    /// Use this kind of adornment when you want to control a boolean valued property of the data object by toggle over mouse over controls.
    /// The visual of this adornment is a CheckBox.
    /// </summary>
    /// <remarks>
    /// <para>
    /// When IsChecked is bound one-way to a property with an underlying data type of bool, which must be prefixed with "Data.", the instance takes care of changing the value.
    /// </para>
    /// </remarks>

    internal class UIAdornerCheckBox : CheckBox
    {
        #region Dependency Properties

        #region PropertyDisplayName

        /// <summary>
        /// Identifies the <see cref="UIAdornerCheckBox.PropertyDisplayName"/> dependency property.
        /// </summary>
        public static DependencyProperty PropertyDisplayNameProperty = DependencyProperty.Register(nameof(PropertyDisplayName), typeof(string), typeof(UIAdornerCheckBox), new FrameworkPropertyMetadata(Properties.Resources.Diagram_Overlay_DefaultToggle));

        /// <summary>
        /// Gets or sets a friendly display name for this <see cref="UIAdornerCheckBox"/>'s action.
        /// </summary>
        /// <value>The property's display name.</value>
        public string PropertyDisplayName
        {
            get { return (string)GetValue(PropertyDisplayNameProperty); }
            set { SetValue(PropertyDisplayNameProperty, value); }
        }

        #endregion // PropertyDisplayName

        #endregion // Dependency Properties


		#region Overrides

		/// <summary>
		/// base.OnClick is skipped, so IsChecked is not flipped locally and changes only when the
		/// data value comes back through the binding; Click and Command are not raised either.
		/// </summary>
		protected override void OnClick()
		{
			// Requires a plain Binding on IsChecked with its mode set explicitly to OneWay; with
			// any other setup, clicking does nothing.
			var binding = BindingOperations.GetBinding(this, CheckBox.IsCheckedProperty);
			if (binding != null && binding.Mode == BindingMode.OneWay)
			{
                if (binding.Path.Path.StartsWith("Data."))
                {
                    // DataContext must be a PartBinding
                    var pb = DataContext as PartManager.PartBinding;
                    if (pb != null && pb.Part != null)
                    {
                        var part = pb.Part;

                        // "Data.Flag" becomes "Flag"; an empty or dotted remainder is skipped.
                        var propertyPath = binding.Path.Path.Substring(5);
                        if (!string.IsNullOrEmpty(propertyPath) && !propertyPath.Contains('.'))
                        {
                            // Make sure we can change the value
                            var change = part.Data as IChangeDataValue;
                            // If the data object lacks IChangeDataValue or the part has no
                            // DiagramControl host, the click has no effect.
                            if (change != null)
                            {
                                var diagram = part.Diagram as DiagramControl;
                                if (diagram != null)
                                {
                                    using (var t = diagram.CreateTransaction(string.Format(CultureInfo.CurrentCulture, Properties.Resources.Diagram_Overlay_ToggleFormat, PropertyDisplayName)))
                                    {
                                        // A null IsChecked counts as false, so an indeterminate
                                        // box writes false to true, and a checked box writes true
                                        // to false.
                                        change.ChangeDataValue(new ModelChangedEventArgs(propertyPath, change, IsChecked ?? false, !(IsChecked ?? false)), false);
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
