// Stand-in for LightningChart's Arction.Wpf.ChartingMVVM family: the chart, its views, axes,
// series and styles store what is set and draw nothing. ChartTools.CalcGradient is the only
// computed value.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

namespace Arction.Wpf.ChartingMVVM
{
    public class LightningChart : Control, IDisposable
    {
        public ChartTitle Title { get; } = new ChartTitle();
        public ViewXY ViewXY { get; } = new ViewXY();
        public View3D View3D { get; } = new View3D();
        public Fill ChartBackground { get; set; } = new Fill();
        public ActiveView ActiveView { get; set; }
        /// <summary>
        /// BeginUpdate always returns 0 and EndUpdate does nothing in this stub. In LightningChart
        /// the pair suspends rendering while properties change and then redraws once.
        /// </summary>
        public int BeginUpdate() => 0;
        public void EndUpdate() { }
        /// <summary>
        /// Dispose releases nothing in this stub. LightningChart's Dispose frees the chart's
        /// rendering resources.
        /// </summary>
        public void Dispose() { }
    }

    public enum ActiveView { ViewXY, View3D }

    public static class ChartTools
    {
        /// <summary>Blends each channel, alpha included, from <paramref name="from"/> towards <paramref name="to"/> by percent.</summary>
        public static Color CalcGradient(Color from, Color to, double percent)
        {
            byte Mix(byte a, byte b) => (byte)Math.Round(a + (b - a) * percent / 100.0);
            return Color.FromArgb(Mix(from.A, to.A), Mix(from.R, to.R), Mix(from.G, to.G), Mix(from.B, to.B));
        }
    }

    public static class DefaultColors
    {
        public static Color[] SeriesForBlackBackgroundWpf { get; } =
            { System.Windows.Media.Colors.Yellow, System.Windows.Media.Colors.Lime, System.Windows.Media.Colors.Cyan, System.Windows.Media.Colors.Orange, System.Windows.Media.Colors.Magenta };
    }

    public class WpfFont
    {
        public WpfFont(string family, double size) { Family = family; Size = size; }
        public string Family { get; }
        public double Size { get; }
    }

    public enum GradientFill { Solid, Linear }
    public enum LineAntialias { None, Normal }
    public enum LineOptimization { Normal = 0, Hairline = 1 }
    public enum PointShape3D { Sphere }
    public enum Highlight { None, EmphasisMaterial }
    public enum RectFillStyle { None }
    public enum SampleFormat { SingleFloat, DoubleFloat }

    public class Fill
    {
        public GradientFill GradientFill { get; set; }
        public Color GradientColor { get; set; }
        public Color Color { get; set; }
        public Material3D Material { get; set; } = new Material3D();
        public bool UseImage { get; set; }
        public RectFillStyle Style { get; set; }
    }

    public class SizeDoubleXYZ
    {
        public SizeDoubleXYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public class SizeDouble
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class PointDoubleXYZ
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public void SetValues(double x, double y, double z) { X = x; Y = y; Z = z; }
    }

    public class PointDoubleXY
    {
        public double X { get; set; }
        public double Y { get; set; }
        public void SetValues(double x, double y) { X = x; Y = y; }
    }

    public class SeriesLineStyle
    {
        public Color Color { get; set; }
        public double Width { get; set; }
        public LineAntialias AntiAliasing { get; set; }
        public LineOptimization LineOptimization { get; set; }
    }

    public class PaletteStep
    {
        public PaletteStep(ValueRangePalette owner, Color color, double value) { Color = color; MaxValue = value; }
        public Color Color { get; }
        public double MaxValue { get; }
    }

    public class ValueRangePalette
    {
        public List<PaletteStep> Steps { get; } = new List<PaletteStep>();
    }
}

namespace Arction.Wpf.ChartingMVVM.Titles
{
    public class ChartTitle
    {
        public string Text { get; set; } = "";
        public bool Visible { get; set; } = true;
    }

    public class SeriesTitle
    {
        public string Text { get; set; } = "";
    }

    public class TextShadow
    {
        public bool Visible { get; set; }
        public Color DropColor { get; set; }
        public Color ContrastColor { get; set; }
    }

    public class AxisTitle
    {
        public string Text { get; set; } = "";
        public bool Visible { get; set; } = true;
        public WpfFont Font { get; set; }
        public double Angle { get; set; }
        public Color Color { get; set; }
        public TextShadow Shadow { get; } = new TextShadow();
    }
}

namespace Arction.Wpf.ChartingMVVM.Axes
{
    public enum XAxisScrollMode { None, Scrolling }
    public enum PlaneXAxis3D { XY, XZ }
    public enum PlaneZAxis3D { XZ, XY }
    public enum AxisXLocation3D { TopFront, Top }
    public enum AxisZLocation3D { TopRight, Left }

    public class AxisUnits
    {
        public bool Visible { get; set; }
    }

    public class AxisX
    {
        public double ScrollPosition { get; set; }
        public XAxisScrollMode ScrollMode { get; set; }
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public double SweepingGap { get; set; }
        public AxisTitle Title { get; } = new AxisTitle();
        public Color LabelsColor { get; set; }
    }

    public class AxisY
    {
        public AxisY(ViewXY owner) { }
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public bool AllowAutoYFit { get; set; }
        public AxisTitle Title { get; } = new AxisTitle();
        public AxisUnits Units { get; } = new AxisUnits();
        public Color LabelsColor { get; set; }
        public Color AxisColor { get; set; }
        public Color GridStripColor { get; set; }

        public void SetRange(double min, double max) { Minimum = min; Maximum = max; }

        /// <summary>Nothing is drawn, so no fit changes the range.</summary>
        public bool Fit(double marginPercent, out bool changed, bool a, bool b, double min, double max)
        {
            changed = false;
            return false;
        }
    }

    public class AxisXCollection : List<AxisX> { }
    public class AxisYCollection : List<AxisY> { }

    public class Axis3D
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public AxisTitle Title { get; set; } = new AxisTitle();
        public Color LabelsColor { get; set; }
        public string LabelsNumberFormat { get; set; }
        public bool AutoFormatLabels { get; set; }
        public bool LabelsVisible { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool Reversed { get; set; }
    }

    public class AxisX3D : Axis3D
    {
        public PlaneXAxis3D Orientation { get; set; }
        public AxisXLocation3D Location { get; set; }
    }

    public class AxisY3D : Axis3D { }

    public class AxisZ3D : Axis3D
    {
        public PlaneZAxis3D Orientation { get; set; }
        public AxisZLocation3D Location { get; set; }
    }
}

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    public class SampleDataSeries
    {
        private readonly List<double> _samples = new List<double>();

        public SampleDataSeries(ViewXY owner, AxisX x, AxisY y) { }
        public SampleFormat SampleFormat { get; set; }
        public SeriesLineStyle LineStyle { get; } = new SeriesLineStyle();
        public double SamplingFrequency { get; set; }
        public double FirstSampleTimeStamp { get; set; }
        public int ScrollModePointsKeepLevel { get; set; }
        public bool ScrollingStabilizing { get; set; }
        public bool AllowUserInteraction { get; set; }
        public ValueRangePalette ValueRangePalette { get; } = new ValueRangePalette();

        /// <summary>
        /// The invalidate argument is ignored here, because nothing is drawn, whereas in
        /// LightningChart passing true makes the chart refresh. Every sample is kept, and the count
        /// returned is the running total.
        /// </summary>
        public int AddSamples(double[] samples, bool invalidate)
        {
            _samples.AddRange(samples);
            return _samples.Count;
        }
    }

    public class SampleDataSeriesCollection : List<SampleDataSeries> { }
}

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    public enum YAxesLayout { Layered, Stacked }
    public enum PanDirection { Both }
    public enum WheelZooming { Off, Horizontal }

    public class AxisLayoutOptions
    {
        public YAxesLayout YAxesLayout { get; set; }
        public double SegmentsGap { get; set; }
    }

    public class ZoomPanOptions
    {
        public PanDirection PanDirection { get; set; }
        public WheelZooming WheelZooming { get; set; }
    }

    public class ViewXY
    {
        public AxisLayoutOptions AxisLayout { get; } = new AxisLayoutOptions();
        public ZoomPanOptions ZoomPanOptions { get; } = new ZoomPanOptions();
        public Fill GraphBackground { get; } = new Fill();
        public AxisXCollection XAxes { get; set; } = new AxisXCollection();
        public AxisYCollection YAxes { get; set; } = new AxisYCollection();
        public SampleDataSeriesCollection SampleDataSeries { get; set; } = new SampleDataSeriesCollection();
    }
}

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    public enum ProjectionType { Perspective, Orthographic }

    public class Material3D
    {
        public Color DiffuseColor { get; set; }
    }

    public class Wall3D
    {
        public Material3D Material { get; set; } = new Material3D();
        public Color GridStripColor1 { get; private set; }
        public Color GridStripColor2 { get; private set; }
        public void SetGridStripColor1(Color color) => GridStripColor1 = color;
        public void SetGridStripColor2(Color color) => GridStripColor2 = color;
    }

    public class WallXZ : Wall3D { }
    public class WallYZ : Wall3D { }
    public class WallXY : Wall3D { }

    public class Light3D
    {
        public PointDoubleXYZ Location { get; } = new PointDoubleXYZ();
    }

    public class Light3DCollection : List<Light3D> { }

    public class View3DBase
    {
        public static Light3DCollection CreateDefaultLights()
        {
            var lights = new Light3DCollection { new Light3D(), new Light3D(), new Light3D() };
            lights[0].Location.SetValues(-100, 100, -100);
            lights[1].Location.SetValues(100, 100, -100);
            lights[2].Location.SetValues(0, -100, 100);
            return lights;
        }
    }

    public class Annotation3DCollection : List<Annotation3D> { }

    public class View3D : View3DBase
    {
        public PointLineSeries3DCollection PointLineSeries3D { get; } = new PointLineSeries3DCollection();
    }
}

namespace Arction.Wpf.ChartingMVVM.Series3D
{
    public struct SeriesPoint3D
    {
        public SeriesPoint3D(double x, double y, double z) : this(x, y, z, default, 0) { }
        public SeriesPoint3D(double x, double y, double z, Color color) : this(x, y, z, color, 0) { }
        public SeriesPoint3D(double x, double y, double z, Color color, double size) { X = x; Y = y; Z = z; Color = color; SizeFactor = size; }
        public double X, Y, Z, SizeFactor;
        public Color Color;
    }

    public class PointStyle3D
    {
        public PointShape3D Shape3D { get; set; }
        public SizeDoubleXYZ Size3D { get; set; }
    }

    public class PointLineSeries3D
    {
        public object Tag { get; set; }
        public SeriesTitle Title { get; set; } = new SeriesTitle();
        public SeriesPoint3D[] Points { get; set; } = new SeriesPoint3D[0];
        public bool PointsVisible { get; set; }
        public bool MultiColorLine { get; set; }
        public bool AllowUserInteraction { get; set; }
        public bool ClosedLine { get; set; }
        public bool IndividualPointColors { get; set; }
        public bool IndividualPointSizes { get; set; }
        public bool LineVisible { get; set; }
        public SeriesLineStyle LineStyle { get; } = new SeriesLineStyle();
        public PointStyle3D PointStyle { get; set; } = new PointStyle3D();

        /// <summary>
        /// The invalidate argument is ignored here, unlike LightningChart, where true triggers a
        /// refresh. Each call copies the old array and the new points into a fresh array.
        /// </summary>
        public void AddPoints(SeriesPoint3D[] points, bool invalidate)
        {
            var all = new List<SeriesPoint3D>(Points);
            all.AddRange(points);
            Points = all.ToArray();
        }
    }

    public class PointLineSeries3DCollection : List<PointLineSeries3D> { }

    public struct Polygon3DPoint
    {
        public Polygon3DPoint(double x, double z) { X = x; Z = z; }
        public double X, Z;
    }

    public class Polygon3D
    {
        public Material3D Material { get; } = new Material3D();
        public Polygon3DPoint[] Points { get; set; }
        public double YMin { get; set; }
        public double YMax { get; set; }
    }

    public class Polygon3DCollection : List<Polygon3D> { }

    public class Rectangle3D
    {
        public PointDoubleXYZ Center { get; } = new PointDoubleXYZ();
        public SizeDouble Size { get; } = new SizeDouble();
        public Fill Fill { get; } = new Fill();
        public PointDoubleXYZ Rotation { get; } = new PointDoubleXYZ();
        public Highlight Highlight { get; set; }
    }

    public class Rectangle3DCollection : List<Rectangle3D> { }
}

namespace Arction.Wpf.ChartingMVVM.Annotations
{
    public enum AnnotationStyle { SimpleToolTip, Outline }
    public enum CoordinateSystem { AxisValues }

    public class AnnotationShadow
    {
        public bool Visible { get; set; }
    }

    public class AnnotationTextStyle
    {
        public Color Color { get; set; }
        public WpfFont Font { get; set; }
    }

    public class Annotation3D
    {
        public object Tag { get; set; }
        public AnnotationStyle Style { get; set; }
        public bool AllowUserInteraction { get; set; }
        public bool BorderVisible { get; set; }
        public bool Visible { get; set; } = true;
        public AnnotationShadow Shadow { get; } = new AnnotationShadow();
        public Fill Fill { get; } = new Fill();
        public AnnotationTextStyle TextStyle { get; } = new AnnotationTextStyle();
        public string Text { get; set; } = "";
        public CoordinateSystem LocationCoordinateSystem { get; set; }
        public PointDoubleXYZ LocationAxisValues { get; } = new PointDoubleXYZ();
        public PointDoubleXY Anchor { get; } = new PointDoubleXY();
    }
}

namespace Arction.Wpf.ChartingMVVM.Views.ViewPolar
{
    public class AxisPolarCollection : List<object> { }
}

// Namespaces the module imports without using a type from them.
namespace Arction.Wpf.ChartingMVVM.Axes.Axis2D { internal class Placeholder { } }
namespace Arction.Wpf.ChartingMVVM.Axes.Log { internal class Placeholder { } }
namespace Arction.Wpf.ChartingMVVM.Series2D { internal class Placeholder { } }
namespace Arction.Wpf.ChartingMVVM.Series3D.PointLine3D { internal class Placeholder { } }
namespace Arction.Wpf.ChartingMVVM.UserInteractionModifiers { internal class Placeholder { } }
namespace Arction.Wpf.ChartingMVVM.UserInteractionModifiers.ObjectMouseDownModifiers { internal class Placeholder { } }
namespace Arction.Wpf.ChartingMVVM.Views.View2D { internal class Placeholder { } }
namespace Arction.Wpf.ChartingMVVM.Views.View3D.Modifiers { internal class Placeholder { } }
namespace Arction.Wpf.ChartingMVVM.Legends { internal class Placeholder { } }
namespace Arction.Wpf.ChartingMVVM.Styles { internal class Placeholder { } }
