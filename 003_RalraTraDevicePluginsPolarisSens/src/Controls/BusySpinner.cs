using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Polaris.Controls.Wpf
{
    /// <summary>
    /// An arc that turns for as long as the control is shown.
    /// </summary>
    public class BusySpinner : Control
    {
        public BusySpinner()
        {
            Width = Height = 32;
            // Rotates around 16,16, the centre of the 32x32 control.
            var rotation = new RotateTransform(0, 16, 16);
            // Arc from top (16,2) to left (2,16), radius 14, large-arc flag set: three quarters of
            // a circle. 14 plus half the 4-pixel stroke is 16, so the stroke just fits the box.
            var arc = new Path
            {
                Stroke = SystemColors.HighlightBrush,
                StrokeThickness = 4,
                Data = Geometry.Parse("M 16,2 A 14,14 0 1 1 2,16"),
                RenderTransform = rotation
            };
            // The Path is a visual child, so VisualChildrenCount and GetVisualChild must report
            // it.
            AddVisualChild(arc);
            _arc = arc;
            // Starts at construction and repeats for the control's lifetime.
            rotation.BeginAnimation(RotateTransform.AngleProperty,
                new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever });
        }

        private readonly Path _arc;

        protected override int VisualChildrenCount => 1;

        /// <summary>
        /// Index is ignored because there is exactly one child.
        /// </summary>
        protected override Visual GetVisualChild(int index) => _arc;

        protected override Size ArrangeOverride(Size finalSize)
        {
            _arc.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
