/*
 * Plain holders for CAD drawing content in WPF terms. A layer groups texts, lines and polylines
 * with one colour, width and visibility. Each item keeps its coordinates twice: as read (origin)
 * and where it is drawn on screen. CreateCadGeometry turns screen points into the PathGeometry
 * that the plan views draw. CadLinePropertyModel holds the settings of one line style.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Zenrozo.EWS.Client.Common
{
    /// <summary>One CAD layer as the plan views draw it: texts, lines and outlines in world coordinates.</summary>
    public class CadLayer
    {
        public CadLayer(string name, Color color, double lineWidth, bool visible)
        {
            Name = name;
            Color = color;
            LineWidth = lineWidth;
            Visible = visible;
        }

        /// <summary>
        /// Name and Visible are fixed at construction, while colour and width can be changed later.
        /// </summary>
        public string Name { get; }
        public bool Visible { get; }
        public Color Color { get; set; }
        public double LineWidth { get; set; }
        public List<CadText> TextCollection { get; } = new List<CadText>();
        public List<CadLine> LineCollection { get; } = new List<CadLine>();
        public List<CadGeometry> GeometryCollection { get; } = new List<CadGeometry>();
    }

    public class CadText
    {
        public FormattedText formattedText;
        public Point origin;
        public Point drawPoint;
        public bool visible;

        /// <summary>
        /// drawPoint begins equal to origin and stays so until something assigns it.
        /// </summary>
        public CadText(FormattedText formattedText, Point p, bool visible)
        {
            this.formattedText = formattedText;
            origin = p;
            drawPoint = p;
            this.visible = visible;
        }
    }

    public class CadLine
    {
        /// <summary>
        /// originPoint fields hold the coordinates as read, and drawPoint fields the screen
        /// positions. Nothing here keeps the two in step.
        /// </summary>
        public Point originPoint0;
        public Point originPoint1;
        public Point drawPoint0;
        public Point drawPoint1;
    }

    public class CadGeometry
    {
        public List<Point> originPoints = new List<Point>();
        /// <summary>
        /// originPoints starts empty, while drawPoints stays null until assigned.
        /// </summary>
        public Point[] drawPoints;
        public bool IsClose;
        public bool IsFill;

        /// <summary>A polyline figure through the points, closed and filled as asked; the array must not be empty.</summary>
        public static Geometry CreateCadGeometry(Point[] points, bool isClose, bool isFill)
        {
            // points[0] serves both as the figure's start point and as the first vertex of the
            // segment below.
            var figure = new PathFigure { StartPoint = points[0], IsClosed = isClose, IsFilled = isFill };
            // With isStroked true the pen draws every leg. When isClose is set, the last point
            // joins back to the first.
            figure.Segments.Add(new PolyLineSegment(points, true));
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            return geometry;
        }
    }

    public class CadLinePropertyModel
    {
        public Color LineColor { get; set; }
        public double LineWidth { get; set; }
        public bool CloseLine { get; set; }
        public double LayerHeight { get; set; }
    }
}
