/*
 * Hands out one shared SolidColorBrush per system colour, created on first read and kept in a
 * static field for the rest of the process. Each brush's Color is set to the value a
 * DynamicResourceExtension gives for the matching SystemColors key, so it holds a resource
 * reference rather than a copied colour. The brushes are never frozen, so each stays tied to the
 * thread that first read it.
 */
using System.Windows;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI
{
	public static class DynamicBrushes
    {
        /// <summary>
        /// Each field stays null until its property is first read; after that every caller gets the
        /// same instance.
        /// </summary>
        static SolidColorBrush mWindowBrush;
        static SolidColorBrush mWindowTextBrush;
        static SolidColorBrush mActiveBorderBrush;        
        static SolidColorBrush mGrayTextBrush;
        static SolidColorBrush mHighlightBrush;

        public static SolidColorBrush Window
        {
            get
            {
                if (mWindowBrush == null)
                {
                    SolidColorBrush brush = new SolidColorBrush();
                    // The value from ProvideValue is stored with SetValue so the brush keeps the
                    // resource reference. The other four properties repeat this pattern with their
                    // own keys.
                    brush.SetValue(SolidColorBrush.ColorProperty, new DynamicResourceExtension(SystemColors.WindowColorKey).ProvideValue(null));
                    mWindowBrush = brush;
                }

                return mWindowBrush;
            }
        }

        public static SolidColorBrush WindowText
        {
            get
            {
                if (mWindowTextBrush == null)
                {
                    SolidColorBrush brush = new SolidColorBrush();
                    brush.SetValue(SolidColorBrush.ColorProperty, new DynamicResourceExtension(SystemColors.WindowTextColorKey).ProvideValue(null));
                    mWindowTextBrush = brush;
                }

                return mWindowTextBrush;
            }
        }

        public static SolidColorBrush ActiveBorder
        {
            get
            {
                if (mActiveBorderBrush == null)
                {
                    SolidColorBrush brush = new SolidColorBrush();
                    brush.SetValue(SolidColorBrush.ColorProperty, new DynamicResourceExtension(SystemColors.ActiveBorderColorKey).ProvideValue(null));
                    mActiveBorderBrush = brush;
                }

                return mActiveBorderBrush;
            }
        }
        
        public static SolidColorBrush GrayText
        {
            get
            {
                if (mGrayTextBrush == null)
                {
                    SolidColorBrush brush = new SolidColorBrush();
                    brush.SetValue(SolidColorBrush.ColorProperty, new DynamicResourceExtension(SystemColors.GrayTextColorKey).ProvideValue(null));
                    mGrayTextBrush = brush;
                }

                return mGrayTextBrush;
            }
        }

        public static SolidColorBrush Highlight
        {
            get
            {
                if (mHighlightBrush == null)
                {
                    SolidColorBrush brush = new SolidColorBrush();
                    brush.SetValue(SolidColorBrush.ColorProperty, new DynamicResourceExtension(SystemColors.HighlightColorKey).ProvideValue(null));
                    mHighlightBrush = brush;
                }

                return mHighlightBrush;
            }
        }
    }        
}
