/*
 * Builds WPF icons whose layers fade in or out as model properties change, and holds shared bitmap
 * icons as static fields. Each Make method stacks DrawingGroup layers in one DrawingImage and
 * binds each layer's Opacity to a property of the given object through a private converter, so the
 * icon updates in place without being rebuilt. Requirement icons lay a flag over a base picture,
 * while section icons switch between two pictures drawn in the same rectangle. The static bitmaps
 * are created together the first time the class is used, so the Make methods always find them
 * loaded.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Runtime.CompilerServices;
    using System.Windows.Data;
    using System.Windows.Controls;
    using System.Windows.Media.Effects;
    using System.Windows.Automation;
    using System.Windows.Ink;

    internal static class Images
    {
        /// <summary>
        /// Returns a 16 by 16 icon with two layers: the requirement picture, which is always fully
        /// visible, and the completed flag, whose opacity follows the requirement's IsDefined
        /// property (1 when true, 0 when false).
        /// </summary>
        public static ImageSource MakeRequirementImage(Requirement requirement)
        {
            DrawingImage image = new DrawingImage(); // As a child, its fine to do it this way
            
            DrawingGroup group = new DrawingGroup(); // Root Group

                DrawingGroup childGroup = new DrawingGroup(); // Requirement
                // Layers are drawn in the order they are added, so the requirement picture must
                // come first for the flag to be painted on top of it.
                childGroup.Children.Add(new ImageDrawing() { ImageSource = Images.Requirement, Rect = new Rect(0, 0, 16, 16) });
            group.Children.Add(childGroup);

                childGroup = new DrawingGroup(); // CompletedFlag
                // The source is set directly because a DrawingGroup has no DataContext that a
                // binding could inherit.
                Binding binding = new Binding("IsDefined");
                binding.Source = requirement;
                binding.Converter = RequirementIsDefinedOpacityConverter.Instance;
                BindingOperations.SetBinding(childGroup, DrawingGroup.OpacityProperty, binding);
                childGroup.Children.Add(new ImageDrawing() { ImageSource = Images.CompletedFlag, Rect = new Rect(0, 0, 16, 16) });
            group.Children.Add(childGroup);
                
            image.Drawing = group;
            return image;
        }
        
        /// <summary>
        /// Same two-layer icon as MakeRequirementImage, drawn at 32 by 32 from the large bitmaps;
        /// any change to one should be mirrored in the other.
        /// </summary>
        public static ImageSource MakeRequirementImage32(Requirement requirement)
        {
            DrawingImage image = new DrawingImage(); // As a child, its fine to do it this way
            
            DrawingGroup group = new DrawingGroup(); // Root Group

                DrawingGroup childGroup = new DrawingGroup(); // Requirement
                childGroup.Children.Add(new ImageDrawing() { ImageSource = Images.Requirement32, Rect = new Rect(0, 0, 32, 32) });
            group.Children.Add(childGroup);

                childGroup = new DrawingGroup(); // CompletedFlag
                Binding binding = new Binding("IsDefined");
                binding.Source = requirement;
                binding.Converter = RequirementIsDefinedOpacityConverter.Instance;
                BindingOperations.SetBinding(childGroup, DrawingGroup.OpacityProperty, binding);
                childGroup.Children.Add(new ImageDrawing() { ImageSource = Images.CompletedFlag32, Rect = new Rect(0, 0, 32, 32) });
            group.Children.Add(childGroup);
                
            image.Drawing = group;
            return image;
        }

        /// <summary>
        /// Returns a 16 by 16 icon where exactly one of two overlapping layers is visible, chosen
        /// by the section's IsHidden property. Example: IsHidden true gives the normal layer true
        /// XOR false = true, so opacity 0, and the hidden layer true XOR true = false, so opacity
        /// 1; IsHidden false reverses both.
        /// </summary>
        static public ImageSource MakeSectionImage(Section section)
        {
            DrawingImage image = new DrawingImage(); // As a child, its fine to do it this way

            DrawingGroup group = new DrawingGroup(); // Root Group

                DrawingGroup childGroup = new DrawingGroup(); // Section

                Binding binding = new Binding("IsHidden");
                binding.Source = section;
                binding.Converter = SectionIsHiddenOpacityConverter.Instance;
                BindingOperations.SetBinding(childGroup, DrawingGroup.OpacityProperty, binding);

                childGroup.Children.Add(new ImageDrawing() { ImageSource = Images.Section, Rect = new Rect(0, 0, 16, 16) });
            group.Children.Add(childGroup);

                childGroup = new DrawingGroup(); // SectionHidden
                binding = new Binding("IsHidden");
                binding.Source = section;
                binding.Converter = SectionIsHiddenOpacityConverter.Instance;
                // The parameter must be a boxed bool, because the converter counts any other
                // parameter, including null, as false.
                binding.ConverterParameter = true as object;
                BindingOperations.SetBinding(childGroup, DrawingGroup.OpacityProperty, binding);

                childGroup.Children.Add(new ImageDrawing() { ImageSource = Images.SectionHidden, Rect = new Rect(0, 0, 16, 16) });
            group.Children.Add(childGroup);

            image.Drawing = group;
            return image;
        }
        
        /// <summary>
        /// Same pair of swapped layers as MakeSectionImage at 32 by 32; keep the two methods in
        /// step.
        /// </summary>
        static public ImageSource MakeSectionImage32(Section section)
        {
            DrawingImage image = new DrawingImage(); // As a child, its fine to do it this way

            DrawingGroup group = new DrawingGroup(); // Root Group

                DrawingGroup childGroup = new DrawingGroup(); // Section

                Binding binding = new Binding("IsHidden");
                binding.Source = section;
                binding.Converter = SectionIsHiddenOpacityConverter.Instance;
                BindingOperations.SetBinding(childGroup, DrawingGroup.OpacityProperty, binding);

                childGroup.Children.Add(new ImageDrawing() { ImageSource = Images.Section32, Rect = new Rect(0, 0, 32, 32) });
            group.Children.Add(childGroup);

                childGroup = new DrawingGroup(); // SectionHidden
                binding = new Binding("IsHidden");
                binding.Source = section;
                binding.Converter = SectionIsHiddenOpacityConverter.Instance;
                binding.ConverterParameter = true as object;
                BindingOperations.SetBinding(childGroup, DrawingGroup.OpacityProperty, binding);

                childGroup.Children.Add(new ImageDrawing() { ImageSource = Images.SectionHidden32, Rect = new Rect(0, 0, 32, 32) });
            group.Children.Add(childGroup);

            image.Drawing = group;
            return image;
        }
        /// <summary>
        /// Static initializers run in text order on first use of the class, and each creates its
        /// own BitmapImage from a path built by CommandUtility.MakeResourcePath.
        /// </summary>
        static public ImageSource Section = new BitmapImage(new Uri(CommandUtility.MakeResourcePath(@"/Images/Section.png"), UriKind.RelativeOrAbsolute));
        static public ImageSource SectionHidden = new BitmapImage(new Uri(CommandUtility.MakeResourcePath(@"/Images/Sectionexcluded.png"), UriKind.RelativeOrAbsolute));
        static public ImageSource Section32 = new BitmapImage(new Uri(CommandUtility.MakeResourcePath(@"/Images/Section32.png"), UriKind.RelativeOrAbsolute));
        static public ImageSource SectionHidden32 = new BitmapImage(new Uri(CommandUtility.MakeResourcePath(@"/Images/Sectionexcluded32.png"), UriKind.RelativeOrAbsolute));
        static public ImageSource Category = new BitmapImage(new Uri(CommandUtility.MakeResourcePath(@"/Images/Category.png"), UriKind.RelativeOrAbsolute));
        static public ImageSource Requirement = new BitmapImage(new Uri(CommandUtility.MakeResourcePath(@"/Images/Requirement.png"), UriKind.RelativeOrAbsolute));
        static public ImageSource Requirement32 = new BitmapImage(new Uri(CommandUtility.MakeResourcePath(@"/Images/Requirement32.png"), UriKind.RelativeOrAbsolute));
        static public ImageSource CompletedFlag = new BitmapImage(new Uri(CommandUtility.MakeResourcePath(@"/Images/CompletedFlag.png"), UriKind.RelativeOrAbsolute));
        static public ImageSource CompletedFlag32 = new BitmapImage(new Uri(CommandUtility.MakeResourcePath(@"/Images/CompletedFlag32.png"), UriKind.RelativeOrAbsolute));
        static public ImageSource Requirements = new BitmapImage(new Uri(CommandUtility.MakeResourcePath(@"/Images/Requirements.png"), UriKind.RelativeOrAbsolute));
        static public ImageSource RequirementSearch = new BitmapImage(new Uri(CommandUtility.MakeResourcePath(@"/Images/Commands/GlobalRequirementSearch.png"), UriKind.RelativeOrAbsolute));
        static public ImageSource Spec = new BitmapImage(new Uri(CommandUtility.MakeResourcePath(@"/Images/Commands/GenerateSpec.png"), UriKind.RelativeOrAbsolute));
        /// <summary>
        /// Loads the same picture file as Spec, but as a separate BitmapImage.
        /// </summary>
        static public ImageSource ComparisonSpec = new BitmapImage(new Uri(CommandUtility.MakeResourcePath(@"/Images/Commands/GenerateSpec.png"), UriKind.RelativeOrAbsolute));
        /// <summary>
        /// Comes from the application's resources rather than a file, so Application.Current must
        /// exist and hold the key when the class is first used. FindResource throws on a missing
        /// key, and that failure would stop every static field of this class from being set.
        /// </summary>
        static public ImageSource Snapshot = (ImageSource) System.Windows.Application.Current.FindResource("SnapshotImage");
        static public ImageSource OnlineReview = new BitmapImage(new Uri(CommandUtility.MakeResourcePath(@"/Images/Commands/PublishToOrs32.png"), UriKind.RelativeOrAbsolute));

        #region Private Classes
        /// <summary>
        /// Turns a bool into an opacity, so a layer is shown only while the bound value is true.
        /// </summary>
        private class RequirementIsDefinedOpacityConverter : IValueConverter
        {
            static public readonly RequirementIsDefinedOpacityConverter Instance = new RequirementIsDefinedOpacityConverter();
            #region IValueConverter Members
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // A value that is not a bool, such as null, gives Binding.DoNothing, so the layer
                // keeps whatever opacity it already has, which starts at 1.
                if(value is bool)
                {
                    if (((bool)value) == true)
                        return 1.0d;
                    else
                        return 0.0d;
                }
                
                return Binding.DoNothing;
            }
            /// <summary>
            /// Opacity changes never flow back to the model; Binding.DoNothing leaves the source
            /// unchanged.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return Binding.DoNothing;
            }
            #endregion
        }
        /// <summary>
        /// Turns a bool into an opacity, hiding the layer when the value differs from the
        /// parameter, which lets one instance drive both layers of a section icon.
        /// </summary>
        private class SectionIsHiddenOpacityConverter : IValueConverter
        {
            static public readonly SectionIsHiddenOpacityConverter Instance = new SectionIsHiddenOpacityConverter();
            #region IValueConverter Members
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The parameter is true only when it is a boxed bool true; a missing or non-bool
                // parameter acts as false.
                bool converterParameter = (parameter is bool) && ((bool)parameter);

                if (value is bool)
                {
                    // XOR gives 0 (hidden) when value and parameter differ and 1 (shown) when they
                    // match. Example: with parameter false, IsHidden true gives 0 and false gives
                    // 1; with parameter true, the results are reversed.
                    if (((bool)value) ^ converterParameter)
                        return 0.0d;
                    else
                        return 1.0d;
                }

                // As in the requirement converter, a non-bool value leaves the layer's opacity
                // unchanged.
                return Binding.DoNothing;
            }
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return Binding.DoNothing;
            }
            #endregion
        }
        #endregion
    }
}
