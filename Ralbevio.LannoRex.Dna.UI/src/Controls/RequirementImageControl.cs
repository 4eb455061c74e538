/*
 * Displays an image for the bound Requirement and rebuilds it whenever the property changes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
    /// <summary>
    /// Interaction logic for RequirementImageControl.xaml
    /// </summary>
    internal partial class RequirementImageControl : UserControl
    {
        public static DependencyProperty RequirementProperty =
                DependencyProperty.Register("Requirement", typeof(Requirement), typeof(RequirementImageControl),
                                            new FrameworkPropertyMetadata(null, OnRequirementChanged));

        public RequirementImageControl()
        {
            InitializeComponent();
        }

        public Requirement Requirement
        {
            get { return (Requirement)GetValue(RequirementProperty); }
            set { SetValue(RequirementProperty, value); }
        }

        /// <summary>
        /// Each change replaces the image's Source with a newly made one. The as cast passes null
        /// for a null value, leaving Images.MakeRequirementImage to decide what a missing
        /// requirement shows.
        /// </summary>
        private static void OnRequirementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RequirementImageControl)d).image.Source = Images.MakeRequirementImage(e.NewValue as Requirement);
        }
    }
}
