/*
 * Keeps two read-only brush properties on one lazily created instance, each a fixed
 * semi-transparent colour blended over the current system window or window-text colour. The
 * constructor subscribes to system preference changes and computes both brushes at once. Later
 * colour changes recompute them, and Dispose unsubscribes.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI
{
    internal class GridColors : DependencyObject, IDisposable
    {
        private static GridColors mInstance;
        public static GridColors Instance
        {
            get
            {
                // The first access creates the instance, and every later access returns that same
                // object.
                if (mInstance == null)
                {
                    mInstance = new GridColors();
                }
                return mInstance;
            }
        }

        private GridColors()
        {
            // SystemEvents.UserPreferenceChanged is a static event, so this subscription keeps the
            // instance referenced until Dispose removes the handler.
            SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(SystemEvents_UserPreferenceChanged);
            updateColors();
        }

        public void Dispose()
        {
            // A new delegate can remove the handler because delegates compare equal when their
            // target and method match.
            SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(SystemEvents_UserPreferenceChanged);
            GC.SuppressFinalize(this);
        }

        void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Other categories, such as fonts or desktop changes, leave the brushes as they are.
            if (e.Category == UserPreferenceCategory.Color)
            {
                updateColors();
            }
        }

        void updateColors()
        {
            // Each channel is (window × (255 − 180) + overlay × 180) / 255 with integer division.
            // On a white window, red is (255×75 + 255×180)/255 = 255 and blue is (255×75 + 0)/255
            // = 75, which gives (255,255,75). The result never exceeds 255, so the byte cast
            // cannot wrap. Alpha is taken from the window colour.
            SetValue(HighlightBackgroundBrushPropertyKey, new SolidColorBrush(System.Windows.Media.Color.FromArgb(System.Windows.SystemColors.WindowColor.A,
                (byte)((System.Windows.SystemColors.WindowColor.R * (255 - mHighlightBackgroundColor.A) + mHighlightBackgroundColor.R * mHighlightBackgroundColor.A) / 255),
                (byte)((System.Windows.SystemColors.WindowColor.G * (255 - mHighlightBackgroundColor.A) + mHighlightBackgroundColor.G * mHighlightBackgroundColor.A) / 255),
                (byte)((System.Windows.SystemColors.WindowColor.B * (255 - mHighlightBackgroundColor.A) + mHighlightBackgroundColor.B * mHighlightBackgroundColor.A) / 255))));

            // With the black overlay, black window text stays 0, while white text becomes
            // 255×75/255 = 75.
            SetValue(HighlightForegroundBrushPropertyKey, new SolidColorBrush(System.Windows.Media.Color.FromArgb(System.Windows.SystemColors.WindowTextColor.A,
              (byte)((System.Windows.SystemColors.WindowTextColor.R * (255 - mHighlightForegroundColor.A) + mHighlightForegroundColor.R * mHighlightForegroundColor.A) / 255),
              (byte)((System.Windows.SystemColors.WindowTextColor.G * (255 - mHighlightForegroundColor.A) + mHighlightForegroundColor.G * mHighlightForegroundColor.A) / 255),
              (byte)((System.Windows.SystemColors.WindowTextColor.B * (255 - mHighlightForegroundColor.A) + mHighlightForegroundColor.B * mHighlightForegroundColor.A) / 255))));
        }

        /// <summary>
        /// The alpha of 180 acts only as a blend weight out of 255; it never becomes the brush's
        /// alpha.
        /// </summary>
        static readonly System.Windows.Media.Color mHighlightBackgroundColor = System.Windows.Media.Color.FromArgb(180, 255, 255, 0);
        static readonly System.Windows.Media.Color mHighlightForegroundColor = System.Windows.Media.Color.FromArgb(180, 0, 0, 0);

        /// <summary>
        /// Only this class holds the private key, so only updateColors can set the value, while the
        /// public property lets others read or bind to it.
        /// </summary>
        static readonly DependencyPropertyKey HighlightBackgroundBrushPropertyKey = DependencyProperty.RegisterReadOnly(
            "HighlightBackgroundBrush",
            typeof(Brush),
            typeof(GridColors),
            new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Defines the dependency property for the HighlightBackgroundBrush property.
        /// </summary>
        public static readonly DependencyProperty HighlightBackgroundBrushProperty = HighlightBackgroundBrushPropertyKey.DependencyProperty;

        static readonly DependencyPropertyKey HighlightForegroundBrushPropertyKey = DependencyProperty.RegisterReadOnly(
            "HighlightForegroundBrush",
            typeof(Brush),
            typeof(GridColors),
            new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Defines the dependency property for the HighlightForegroundBrush property.
        /// </summary>
        public static readonly DependencyProperty HighlightForegroundBrushProperty = HighlightForegroundBrushPropertyKey.DependencyProperty;
    }
}
