/*
 * Draws the plan of events into a VisualHost as DrawingVisuals and lets the canvas find the event
 * under the mouse. Each redraw recomputes the world-to-canvas scale and clears the host. It then
 * adds one background visual holding the frame, grid and CAD outlines. After that comes one
 * TaggedVisual per event, with the event as its Tag, so a hit test can return it. ToCanvas, and
 * through it ConvertGierToEai, uses the scale of the last redraw, so Draw must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using WW.Cad.IO;
using WW.Cad.Model.Entities;
using Zenrozo.EWS.Client.Models;

namespace Zenrozo.EWS.Client.Common
{
    /// <summary>A position on the plan canvas.</summary>
    public class EventAinimationItem
    {
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
    }

    /// <summary>A drawing visual that carries the event it shows.</summary>
    public class TaggedVisual : DrawingVisual
    {
        public object Tag { get; set; }
        /// <summary>
        /// Returns null for any visual that is not a TaggedVisual, such as the background.
        /// </summary>
        public static object GetTag(DrawingVisual visual) => (visual as TaggedVisual)?.Tag;
    }

    /// <summary>An element that hosts drawing visuals and hit-tests them.</summary>
    public class VisualHost : FrameworkElement
    {
        /// <summary>
        /// This list is the host's only record of its children, because VisualChildrenCount and
        /// GetVisualChild read it. Children must therefore go through AddVisual and RemoveVisual,
        /// which keep this list and WPF's tree in step.
        /// </summary>
        public List<Visual> visuals { get; } = new List<Visual>();

        protected override int VisualChildrenCount => visuals.Count;
        protected override Visual GetVisualChild(int index) => visuals[index];

        public void AddVisual(DrawingVisual visual)
        {
            visuals.Add(visual);
            AddVisualChild(visual);
            AddLogicalChild(visual);
        }

        public void RemoveVisual(Visual visual)
        {
            visuals.Remove(visual);
            RemoveVisualChild(visual);
            RemoveLogicalChild(visual);
        }

        /// <summary>The topmost event visual at the point, or null.</summary>
        public DrawingVisual GetVisual(Point point)
        {
            DrawingVisual found = null;
            // Hit testing runs from the topmost visual down. Untagged visuals are skipped and the
            // first marker stops the walk, so where markers overlap, the one added last is
            // returned.
            VisualTreeHelper.HitTest(this, null, r =>
            {
                found = r.VisualHit as TaggedVisual;
                return found != null ? HitTestResultBehavior.Stop : HitTestResultBehavior.Continue;
            }, new PointHitTestParameters(point));
            return found;
        }
    }

    /// <summary>
    /// The plan of events: frame, 100 m grid, the polylines of the shown CAD layers and one tagged
    /// marker per event, with the mapping the plan views use (margins 80/50/50/50, extents rounded
    /// up to 100 m, one scale for both axes, northing flipped).
    /// </summary>
    public class ReportPlanImage
    {
        /// <summary>
        /// Margins and the marker base radius are in device-independent pixels; Unit is the grid
        /// step in world units.
        /// </summary>
        private const double Left = 80, Top = 50, Right = 50, Bottom = 50, Unit = 100, EventSize = 5;
        /// <summary>
        /// Shared by every instance. Once filled, later changes to CadLayerConfigs or to the
        /// drawing file are not read again.
        /// </summary>
        private static List<(CadLayerModel Layer, Point[] Points)> _cadLines;

        public VisualHost host { get; } = new VisualHost();

        /// <summary>
        /// _drawUnit is pixels per world unit, and _heightRange is the rounded northing span.
        /// Redraw sets both and ToCanvas reads them.
        /// </summary>
        private double _drawUnit, _heightRange;

        /// <summary>
        /// A null list draws the background alone.
        /// </summary>
        public void Draw(List<GridItemEventResult> events, double width, double height) => Redraw(events ?? new List<GridItemEventResult>(), width, height);

        /// <summary>Draws only the events younger than ts seconds at inTime.</summary>
        public void DrawGierInTime(List<GridItemEventResult> results, double dw, double dh, int ts, DateTime inTime) =>
            Redraw(results.FindAll(r => (inTime - DateTime.Parse(r.EventTime)).TotalSeconds < ts), dw, dh);

        public EventAinimationItem ConvertGierToEai(GridItemEventResult e)
        {
            Point p = ToCanvas(e.X, e.Y);
            return new EventAinimationItem { OffsetX = p.X, OffsetY = p.Y };
        }

        private Point ToCanvas(double x, double y)
        {
            var area = GlobalConfig.ProjectConfig.WorkArea;
            // Example: EMin 1000, NMin 2000, _drawUnit 0.5 and _heightRange 600. Point (1200,
            // 2100) maps to x = 80 + 200·0.5 = 180 and y = 50 + (600 − 100)·0.5 = 300. Larger
            // northings go up the screen.
            return new Point(Left + (x - area.EMin) * _drawUnit, Top + (_heightRange - (y - area.NMin)) * _drawUnit);
        }

        private void Redraw(List<GridItemEventResult> events, double width, double height)
        {
            var area = GlobalConfig.ProjectConfig.WorkArea;
            // Example: EMin 1000 and EMax 1850 give widthRange 900. Rounding up to the grid step
            // puts the last grid line on the frame edge.
            double widthRange = Math.Ceiling((area.EMax - area.EMin) / Unit) * Unit;
            _heightRange = Math.Ceiling((area.NMax - area.NMin) / Unit) * Unit;
            // Taking the smaller scale fits the whole area with equal scaling on both axes. A
            // 1000×800 canvas with ranges 900 and 600 gives min(870/900, 700/600) ≈ 0.967. A
            // canvas smaller than its margins is clamped to 0, which collapses everything onto the
            // top-left margin point.
            _drawUnit = Math.Max(0, Math.Min((width - Left - Right) / widthRange, (height - Top - Bottom) / _heightRange));
            // ToList takes a copy first, because RemoveVisual changes the list being walked.
            foreach (var v in host.visuals.ToList())
                host.RemoveVisual(v);

            var background = new DrawingVisual();
            using (DrawingContext dc = background.RenderOpen())
            {
                var gridPen = new Pen(Brushes.Gray, 0.5);
                dc.DrawRectangle(Brushes.Black, new Pen(Brushes.White, 1), new Rect(Left, Top, widthRange * _drawUnit, _heightRange * _drawUnit));
                for (double x = 0; x <= widthRange; x += Unit)
                    dc.DrawLine(gridPen, new Point(Left + x * _drawUnit, Top), new Point(Left + x * _drawUnit, Top + _heightRange * _drawUnit));
                for (double y = 0; y <= _heightRange; y += Unit)
                    dc.DrawLine(gridPen, new Point(Left, Top + y * _drawUnit), new Point(Left + widthRange * _drawUnit, Top + y * _drawUnit));
                // CAD points go through the same ToCanvas as events, so outlines move and scale
                // with them. The brush paints only figures whose isFill is set.
                foreach (var (layer, points) in CadLines())
                    dc.DrawGeometry(new SolidColorBrush(layer.lineColor), new Pen(new SolidColorBrush(layer.lineColor), layer.linewidth),
                        CadGeometry.CreateCadGeometry(points.Select(p => ToCanvas(p.X, p.Y)).ToArray(), layer.lineClose, layer.isFill));
            }
            // Added first, the background sits lowest in the z-order, so markers are hit-tested
            // above it.
            host.AddVisual(background);

            foreach (var e in events)
            {
                // Radius grows with magnitude. ML 0 gives 5·(2 + 0.1) = 10.5, ML 2 gives 5·(3 +
                // 0.1) = 15.5, and ML −4 gives 0.5.
                double size = EventSize * ((4 + e.ML) / 4f * 2 + .1f);
                // Colour follows depth: the share of Z through the ZMin–ZMax span, times
                // ColorCountDefault, clamped to 0..ColorCountDefault. With ZMin 0, ZMax 500 and 10
                // colours, Z 230 gives index 4.
                int index = Math.Clamp((int)((e.Z - area.ZMin) / Math.Abs(area.ZMax - area.ZMin) * GlobalConfig.ColorCountDefault), 0, GlobalConfig.ColorCountDefault);
                var brush = new SolidColorBrush(GlobalConfig.eventDepthColor[index]);
                // Storing the event as the tag lets GetVisual's callers read it back through
                // TaggedVisual.GetTag.
                var marker = new TaggedVisual { Tag = e };
                using (DrawingContext dc = marker.RenderOpen())
                    dc.DrawEllipse(brush, new Pen(brush, 0), ToCanvas(e.X, e.Y), size, size);
                host.AddVisual(marker);
            }
        }

        /// <summary>The polylines of the shown layers of GlobalConfig.CadLayerConfigs, read once from the drawing.</summary>
        private static List<(CadLayerModel, Point[])> CadLines()
        {
            // The drawing is read only on the first redraw; later calls return the same list.
            if (_cadLines != null)
                return _cadLines;
            var lines = new List<(CadLayerModel, Point[])>();
            var model = DwgReader.Read(GlobalConfig.ProjectConfig.CadFileName);
            foreach (var layer in GlobalConfig.CadLayerConfigs.Where(l => l.isShow))
            {
                // A layer's entities are matched by exact, case-sensitive layer name.
                foreach (var entity in model.Entities.Where(en => en.Layer.Name == layer.name))
                {
                    // Only lightweight polylines, 3-D polylines and lines are kept, flattened to X
                    // and Y. Other entities give an empty array and are dropped, as are empty
                    // polylines.
                    Point[] points = entity is DxfLwPolyline lw ? lw.Vertices.Select(v => new Point(v.X, v.Y)).ToArray()
                        : entity is DxfPolyline3D pl ? pl.Vertices.Select(v => new Point(v.X, v.Y)).ToArray()
                        : entity is DxfLine line ? new[] { new Point(line.Start.X, line.Start.Y), new Point(line.End.X, line.End.Y) }
                        : new Point[0];
                    if (points.Length > 0)
                        lines.Add((layer, points));
                }
            }
            return _cadLines = lines;
        }
    }
}
