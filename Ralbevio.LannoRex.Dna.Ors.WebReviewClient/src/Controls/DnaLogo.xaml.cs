/*
 * Draws a ring of sixteen overlapping circles on mCanvas and rebuilds it on every size change.
 * UserControl_SizeChanged sizes the circles from the control height and calls calculatePositions
 * to fill mPoints with their top-left corners. It then draws a white layer, with a
 * semi-transparent colored layer at the same points on top.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Controls
{
    public partial class DnaLogo : UserControl
    {
        private double mCircleDiameter;
        private List<Point> mPoints = new List<Point>();

        public DnaLogo()
        {
            InitializeComponent();
        }

        private void calculatePositions()
        {
            // the formula to calculate the positions of the H around the white circle:
            var radius = this.ActualHeight/2 - mCircleDiameter/2;
            var angle = 3.14;
            var x0 = this.ActualWidth/2;
            var y0 = this.ActualHeight/2;

            mPoints.Clear();

            for (int n = 0; n < 16; n++)
            {
                var point = new Point();
                // Half the diameter is subtracted because Canvas.SetLeft and SetTop place the
                // ellipse's top-left corner, not its center.
                point.X = Math.Sin(angle)*radius + x0 - (mCircleDiameter/2);
                point.Y = Math.Cos(angle)*radius + y0 - (mCircleDiameter/2);

                mPoints.Add(point);
                // Starting near pi puts the first circle at the top center, where the sine is 0
                // and the cosine is -1. Each of the 16 steps of 0.392 rad moves one position
                // clockwise on screen, about 6.27 rad in all, almost a full turn.
                angle -= 0.392;
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            mCircleDiameter = this.ActualHeight*0.255;

            //  calculate positions
            calculatePositions();

            // Clearing first keeps repeated resizes from piling up old circles.
            mCanvas.Children.Clear();
            //insert white circles
            for (int n = 0; n < 16; n++)
            {
                var point = mPoints[n];
                var ellipse1 = new Ellipse();
                ellipse1.Fill = new SolidColorBrush(Colors.White);
                ellipse1.Width = mCircleDiameter;
                ellipse1.Height = mCircleDiameter;
                ellipse1.Opacity = 1;

                mCanvas.Children.Add(ellipse1);
                Canvas.SetLeft(ellipse1, point.X);
                Canvas.SetTop(ellipse1, point.Y);
            }

            ushort hue = 240;

            for (int n = 0; n < 16; n++)
            {
                var point = mPoints[n];
                var ellipse1 = new Ellipse();

                // Because the decrement comes before use, the third argument runs from 225/240
                // down to exactly 0/240 on the last circle, and the ushort never wraps below zero.
                hue -= 15;

                var color = ReviewerColorHelper.hsltoRgb(0.3125, 0.6, hue/240f);
                ellipse1.Fill = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
                ellipse1.Width = mCircleDiameter;
                ellipse1.Height = mCircleDiameter;
                // The opaque white circles underneath keep these 0.7-opacity colors from mixing
                // with whatever lies behind the control.
                ellipse1.Opacity = .7;

                mCanvas.Children.Add(ellipse1);
                Canvas.SetLeft(ellipse1, point.X);
                Canvas.SetTop(ellipse1, point.Y);
            }
        }
    }
}
