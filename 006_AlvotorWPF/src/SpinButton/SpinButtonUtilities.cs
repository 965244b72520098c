/*
 * Builds the Path used as a spin button's arrow: a closed, filled triangle in the given color,
 * pointing up or down.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Alvotor.WPF.SpinButton {
    public static class SpinButtonUtilities {
        /// <summary>
        /// For size 5, Up gives points (0,5), (5,0) and (10,5), a triangle 10 wide and 5 high with
        /// its tip at top center. Down mirrors it, with the tip at (5,5). A direction matching
        /// neither case leaves the geometry empty.
        /// </summary>
        private static StreamGeometry ArrowGeometry(SpinDirection direction, int size) {
            StreamGeometry g = new StreamGeometry();
            switch (direction) {
                case SpinDirection.Up:
                    using (StreamGeometryContext c = g.Open()) {
                        c.BeginFigure(new Point(0, size), true, true);
                        c.LineTo(new Point(size, 0), true, true);
                        c.LineTo(new Point(size * 2, size), true, true);
                        c.LineTo(new Point(0, size), true, true);
                        }
                        break;
                    case SpinDirection.Down:
                        using (StreamGeometryContext c = g.Open()) {
                        c.BeginFigure(new Point(0, 0), true, true);
                        c.LineTo(new Point(size, size), true, true);
                        c.LineTo(new Point(size * 2, 0), true, true);
                        c.LineTo(new Point(0, 0), true, true);
                    }
                    break;
            }
            return g;
        }

        /// <summary>
        /// Each call creates a new Path and brush, so every button gets its own element; a visual
        /// can have only one parent.
        /// </summary>
        public static Path Arrow(SpinDirection direction, int size, Color color) {
            Path p = new Path();
            p.StrokeThickness = 1;
            p.Fill = new SolidColorBrush(color);
            p.Data = ArrowGeometry(direction, size);
            return p;
        }
    }
}
