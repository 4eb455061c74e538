/*
 * Lets the user set an image's size either as absolute height and width or as a scale of the
 * original size, keeping each pair in step. Sizes arrive in twips, as the inch display shows. Each
 * control's change handler recomputes its partner, and mReflectScaleChanges stops the partner's
 * handler from echoing back. After OK, the results are read from the scale controls through
 * ImageWidth and ImageHeight.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// A <see cref="Window"/> that displays the <b>Image</b> dialog.
    /// </summary>
    internal partial class ImageDialog : Window
    {
        // Measurement unit conversion factors.
        private const float TwipsPerInchF = 1440f;
        private const float TwipsPerHundredthInchF = 14.4f;

        #region Private Members

        private float mOriginalWidth;
        private float mOriginalHeight;
        private float mWidth;
        private float mHeight;
        /// <summary>
        /// While false, the change handlers ignore events, so a value set by one handler does not
        /// bounce back through the other.
        /// </summary>
        private bool mReflectScaleChanges;

        #endregion // Private Members

        #region Construction

        public ImageDialog(float originalWidth, float originalHeight,
            float width, float height)
        {
            WindowUtility.HideIcon(this);
            
            this.InitializeComponent();

            mOriginalWidth = originalWidth;
            mOriginalHeight = originalHeight;
            mWidth = width;
            mHeight = height;

            // Shows the original size in inches, height first; 2880 by 4320 twips shows as 2 and
            // 3.
            this.tbOriginalSize.Text = String.Format(CultureInfo.CurrentCulture,
                Properties.Resources.ImageDialog_OriginalSizeFormat,
                mOriginalHeight / TwipsPerInchF, mOriginalWidth / TwipsPerInchF);

            // Set before the scales, so each scale handler fills in its measure control. For
            // example, width 2880 with an original of 1440 sets X scale 2, then width 2880.
            mReflectScaleChanges = true;
            this.udXScale.CurrentValue = (decimal)(mWidth / mOriginalWidth);
            this.udYScale.CurrentValue = (decimal)(mHeight / mOriginalHeight);
        }

        #endregion // Construction

        #region Public Properties

        public float ImageWidth
        {
            // Derived from the scale control, not the width control: scale times original width.
            get
            {
                //udXScale.CurrentValue can return an imprecise value for 1.
                //Convert back to mOriginalWidth explicitly just to ensure lack of rounding error.
                if (udXScale.CurrentValue == 1)
                    return mOriginalWidth;
                else
                    return (float)udXScale.CurrentValue * mOriginalWidth;
            }
        }

        public float ImageHeight
        {
            get
            {
                //udYScale.CurrentValue can return an imprecise value for 1.
                //Convert back to mOriginalHeight explicitly just to ensure lack of rounding error.
                if (udYScale.CurrentValue == 1)
                    return mOriginalHeight;
                else
                    return (float)udYScale.CurrentValue * mOriginalHeight;
            }
        }

        #endregion // Public Properties

        #region OnClosed

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Window.Closed"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // The up-down controls are disposed only after the window has closed.
            udHeight.Dispose();
            udWidth.Dispose();
            udXScale.Dispose();
            udYScale.Dispose();
        }

        #endregion // OnClosed

        #region Dimension Event Handlers

        private void udHeight_CurrentValueChanged(object sender, EventArgs e)
        {
            if (mReflectScaleChanges)
            {
                try
                {
                    // The scale is the new height over the original height, clamped to the Y scale
                    // range. If no clamping was needed, the flag is cleared so setting the scale
                    // does not rewrite the height. If it was clamped, the flag stays set and the
                    // scale handler writes the matching height back. The finally block restores
                    // the flag either way.
                    decimal scale = udHeight.CurrentValue / (decimal)mOriginalHeight;
                    decimal bound = Math.Min(Math.Max(scale, udYScale.Minimum), udYScale.Maximum);
                    if (bound == scale)
                        mReflectScaleChanges = false;
                    udYScale.CurrentValue = bound;
                }
                finally
                {
                    mReflectScaleChanges = true;
                }
            }
        }

        private void udWidth_CurrentValueChanged(object sender, EventArgs e)
        {
            if (mReflectScaleChanges)
            {
                try
                {
                    // Same as the height handler, for width and X scale.
                    decimal scale = udWidth.CurrentValue / (decimal)mOriginalWidth;
                    decimal bound = Math.Min(Math.Max(scale, udXScale.Minimum), udXScale.Maximum);
                    if (bound == scale)
                        mReflectScaleChanges = false;
                    udXScale.CurrentValue = bound;
                }
                finally
                {
                    mReflectScaleChanges = true;
                }
            }
        }

        private void udYScale_CurrentValueChanged(object sender, EventArgs e)
        {
            if (mReflectScaleChanges)
            {
                try
                {
                    // Height becomes original height times scale, clamped to the height control's
                    // range; the cleared flag stops the height handler from recomputing the scale.
                    mReflectScaleChanges = false;
                    udHeight.CurrentValue = Math.Min(Math.Max((decimal)mOriginalHeight * udYScale.CurrentValue,
                        udHeight.Minimum), udHeight.Maximum);
                }
                finally
                {
                    mReflectScaleChanges = true;
                }
            }
        }

        private void udXScale_CurrentValueChanged(object sender, EventArgs e)
        {
            if (mReflectScaleChanges)
            {
                try
                {
                    // Width becomes original width times scale, clamped to the width control's
                    // range, with the height handler's guard.
                    mReflectScaleChanges = false;
                    udWidth.CurrentValue = Math.Min(Math.Max((decimal)mOriginalWidth * udXScale.CurrentValue,
                        udWidth.Minimum), udWidth.Maximum);
                }
                finally
                {
                    mReflectScaleChanges = true;
                }
            }
        }

        private void btnResetSize_Click(object sender, RoutedEventArgs e)
        {
            // Scale 1 makes the scale handlers restore the original width and height.
            udXScale.CurrentValue = 1;
            udYScale.CurrentValue = 1;
        }

        #endregion // Dimension Event Handlers

        #region Button Event Handlers

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            ((Button)sender).Focus();
            // Focus has moved to OK, so no up-down control still holds focus when setting the
            // result closes the window.
            this.DialogResult = true;
        }

        #endregion // Button Event Handlers        
    }
}
