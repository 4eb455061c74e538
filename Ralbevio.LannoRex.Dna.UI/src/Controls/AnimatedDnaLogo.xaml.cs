/*
 * Draws sixteen dots on a ring sized to the control and fades them in one after another once the
 * host window has rendered. On every resize the dot positions are recomputed and the canvas is
 * rebuilt with two stacked layers of sixteen ellipses: white ones first, then tinted ones drawn
 * over them. Animate relies on that layout, with children 0 to 15 white and 16 to 31 tinted.
 * mIsShown records that Animate has run, so rebuilt dots appear already faded in.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
    /// <summary>
    /// Summary description for AnimatedDnaLogo.
    /// </summary>
    public partial class AnimatedDnaLogo : UserControl
    {
        /// <summary>
        /// Top-left corners of the sixteen dots, refilled by calculatePositions.
        /// </summary>
        List<Point> mPoints = new List<Point>();
        double mCircleDiameter;
        bool mIsShown;
        public AnimatedDnaLogo()
        {
            InitializeComponent();
        }
        void calculatePositions()
        {
            // The ring radius keeps every dot inside the control's height. With height 100 the
            // diameter is 25.5 and the radius 37.25, so the top dot's edge touches 0.
            double circleRadius = ActualHeight / 2 - mCircleDiameter / 2;
            // Starting near pi puts the first dot at the top centre (sine about 0, cosine about
            // -1). Stepping the angle down by 0.392 sixteen times moves clockwise through about
            // one full turn.
            double angle = 3.14;
            double centerX = this.ActualWidth / 2;
            double centerY = this.ActualHeight / 2;
            mPoints.Clear();

            for (int i = 0; i < 16; i++)
            {
                Point p = new Point();
                // Subtracting half the diameter turns the point on the ring into the ellipse's
                // top-left corner, so the dot is centred on the ring.
                p.X = Math.Sin(angle) * circleRadius + (centerX - mCircleDiameter / 2);
                p.Y = Math.Cos(angle) * circleRadius + (centerY - mCircleDiameter / 2);
                mPoints.Add(p);
                angle -= 0.392;
            }
        }
        internal void Animate()
        {
            double animDuration = 0.5;
            // Each dot fades over one sixteenth of half a second (0.03125 s) and starts when the
            // previous one ends. Dot i begins at i × 0.03125 s, so the last finishes at 0.5 s.
            double opacityDuration = animDuration / 16d;

            for (int i = 0; i < 16; i++)
            {
                DoubleAnimation fadeInDarkAnim = new DoubleAnimation();
                fadeInDarkAnim.To = 1;
                fadeInDarkAnim.AccelerationRatio = 0.5;
                fadeInDarkAnim.DecelerationRatio = 0.5;
                fadeInDarkAnim.Duration = new Duration(TimeSpan.FromSeconds(opacityDuration));
                fadeInDarkAnim.BeginTime = TimeSpan.FromSeconds((animDuration * i) / 16);

                DoubleAnimation fadeInLightAnim = new DoubleAnimation();
                fadeInLightAnim.To = 0.7;
                fadeInLightAnim.AccelerationRatio = 0.5;
                fadeInLightAnim.DecelerationRatio = 0.5;
                fadeInLightAnim.Duration = fadeInDarkAnim.Duration;
                fadeInLightAnim.BeginTime = fadeInDarkAnim.BeginTime;
                // Both dots at one position share the same timing; the white one goes to full
                // opacity and the tinted one above it to 0.7.
                mCanvas.Children[i].BeginAnimation(OpacityProperty, fadeInDarkAnim);
                mCanvas.Children[i + 16].BeginAnimation(OpacityProperty, fadeInLightAnim);
                mIsShown = true;
            }
        }
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Everything is rebuilt from scratch on each size change, and clearing the canvas
            // drops the old ellipses along with their running animations.
            mCircleDiameter = ActualHeight * 0.255;
            calculatePositions();
            mCanvas.Children.Clear();
            for (int i = 0; i < 16; i++)
            {
                Point p = mPoints[i];
                Ellipse ellipse = new Ellipse();
                ellipse.Fill = Brushes.White;
                ellipse.Width = mCircleDiameter;
                ellipse.Height = mCircleDiameter;
                // After Animate has run, new dots are created at their final opacity rather than
                // hidden.
                if (mIsShown)
                {
                    ellipse.Opacity = 1;
                }
                else
                {
                    ellipse.Opacity = 0;
                }
                mCanvas.Children.Add(ellipse);
                Canvas.SetLeft(ellipse, p.X);
                Canvas.SetTop(ellipse, p.Y);
            }
            ushort lum = 240;
            for (int i = 0; i < 16; i++)
            {
                Point p = mPoints[i];
                Ellipse ellipse = new Ellipse();
                // Decremented before use, so luminance runs 225, 210 and so on down to 0 for the
                // sixteenth dot, without going below zero.
                lum -= 15;
                System.Drawing.Color clr = System.Drawing.ColorTranslator.FromWin32(NativeMethods.ColorHLSToRGB(75, lum, 144));
                ellipse.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(clr.A, clr.R, clr.G, clr.B));
                ellipse.Width = mCircleDiameter;
                ellipse.Height = mCircleDiameter;
                if (mIsShown)
                {
                    ellipse.Opacity = 0.7;
                }
                else
                {
                    ellipse.Opacity = 0;
                }
                mCanvas.Children.Add(ellipse);
                Canvas.SetLeft(ellipse, p.X);
                Canvas.SetTop(ellipse, p.Y);
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Window parentWindow = Window.GetWindow(this);
            if (parentWindow != null)
            {
                // The animation waits until the window's content has rendered, so it plays on
                // screen.
                parentWindow.ContentRendered += new EventHandler(parentWindow_ContentRendered);
            }
        }
        void parentWindow_ContentRendered(object sender, EventArgs e)
        {
            Animate();
            Window parentWindow = Window.GetWindow(this);
            if (parentWindow != null)
            {
                // Unsubscribes after the first render so the fade runs only once; a new delegate
                // for the same method and target removes the original.
                parentWindow.ContentRendered -= new EventHandler(parentWindow_ContentRendered);
            }
        }
    }
}
