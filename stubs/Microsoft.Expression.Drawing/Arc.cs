// Stand-in for Microsoft.Expression.Drawing (not served here): the Arc shape, a ring segment
// between two angles (degrees, clockwise from the top) with a given thickness.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]

namespace Microsoft.Expression.Shapes
{
    public sealed class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = Register(nameof(StartAngle));
        public static readonly DependencyProperty EndAngleProperty = Register(nameof(EndAngle));
        public static readonly DependencyProperty ArcThicknessProperty = Register(nameof(ArcThickness));

        private static DependencyProperty Register(string name) => DependencyProperty.Register(name, typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double StartAngle { get => (double)GetValue(StartAngleProperty); set => SetValue(StartAngleProperty, value); }
        public double EndAngle { get => (double)GetValue(EndAngleProperty); set => SetValue(EndAngleProperty, value); }
        public double ArcThickness { get => (double)GetValue(ArcThicknessProperty); set => SetValue(ArcThicknessProperty, value); }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double rx = RenderSize.Width / 2, ry = RenderSize.Height / 2;
                double sweep = Math.Min(Math.Abs(EndAngle - StartAngle), 359.99) * Math.Sign(EndAngle - StartAngle);
                if (rx <= 0 || ry <= 0 || sweep == 0)
                    return Geometry.Empty;
                Point At(double angle, double inset)
                {
                    double a = angle * Math.PI / 180;
                    return new Point(rx + (rx - inset) * Math.Sin(a), ry - (ry - inset) * Math.Cos(a));
                }
                double t = Math.Min(ArcThickness, Math.Min(rx, ry));
                bool large = Math.Abs(sweep) > 180;
                var outward = sweep > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                var inward = sweep > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
                var figure = new PathFigure { StartPoint = At(StartAngle, 0), IsClosed = true };
                figure.Segments.Add(new ArcSegment(At(StartAngle + sweep, 0), new Size(rx, ry), 0, large, outward, true));
                figure.Segments.Add(new LineSegment(At(StartAngle + sweep, t), true));
                figure.Segments.Add(new ArcSegment(At(StartAngle, t), new Size(Math.Max(rx - t, 0), Math.Max(ry - t, 0)), 0, large, inward, true));
                return new PathGeometry(new[] { figure });
            }
        }
    }
}
