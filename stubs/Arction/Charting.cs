// Stand-in for LightningChart's Arction.Wpf.Charting family (the 3-D chart of the reports) and
// Arction.Wpf.SignalProcessing: stores what is set and draws nothing, so an exported picture of
// the chart is blank.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Series3D;
using Arction.Wpf.Charting.Views.View3D;

namespace Arction.Wpf.Charting
{
    public class LightningChart : Control, IDisposable
    {
        public ChartTitle Title { get; } = new ChartTitle();
        public View3D View3D { get; } = new View3D();
        public Fill ChartBackground { get; set; } = new Fill();
        public ActiveView ActiveView { get; set; }
        /// <summary>
        /// Here it holds nothing back and returns 0. LightningChart defers redrawing until the
        /// matching EndUpdate.
        /// </summary>
        public int BeginUpdate() => 0;
        public void EndUpdate() { }
        /// <summary>
        /// Empty here, while LightningChart's Dispose frees the chart's rendering resources.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>
    /// Holds only the values this program uses. LightningChart's enum has more views, such as polar
    /// and pie.
    /// </summary>
    public enum ActiveView { ViewXY, View3D }
    public enum GradientFill { Solid, Linear }
    /// <summary>
    /// Only Sphere exists here; LightningChart offers further 3-D point shapes.
    /// </summary>
    public enum PointShape3D { Sphere }

    public class ChartTitle
    {
        public string Text { get; set; } = "";
    }

    public class Fill
    {
        public GradientFill GradientFill { get; set; }
        public Color GradientColor { get; set; }
        public Color Color { get; set; }
    }

    public class SizeDoubleXYZ
    {
        public SizeDoubleXYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}

namespace Arction.Wpf.Charting.Axes
{
    public enum PlaneXAxis3D { XY, XZ }
    public enum PlaneZAxis3D { XY, XZ }
    public enum AxisXLocation3D { FrontBottom }
    public enum AxisZLocation3D { BottomRight }
    public enum Axis3DBinding { Primary }

    public class AxisTitle3D
    {
        public string Text { get; set; } = "";
    }

    public class Axis3D
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public AxisTitle3D Title { get; } = new AxisTitle3D();
        public Color LabelsColor { get; set; }
        public string LabelsNumberFormat { get; set; }
        public bool AutoFormatLabels { get; set; }
        public bool LabelsVisible { get; set; } = true;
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

namespace Arction.Wpf.Charting.Views.View3D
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

    public class Light3D { }
    public class Light3DCollection : List<Light3D> { }

    public class View3DBase
    {
        public static Light3DCollection CreateDefaultLights() => new Light3DCollection { new Light3D(), new Light3D(), new Light3D() };
    }

    public class Camera3D
    {
        public double RotationX { get; set; }
        public double RotationY { get; set; }
        public double RotationZ { get; set; }
    }

    public class OrientationArrowsOptions3D
    {
        public double ArrowLength { get; set; }
        public bool Visible { get; set; }
    }

    public class LegendBox3D
    {
        public bool Visible { get; set; } = true;
    }

    public class View3D : View3DBase
    {
        public LegendBox3D LegendBox { get; } = new LegendBox3D();
        public Light3DCollection Lights { get; set; } = CreateDefaultLights();
        public SizeDoubleXYZ Dimensions { get; set; } = new SizeDoubleXYZ(100, 100, 100);
        public Camera3D Camera { get; set; } = new Camera3D();
        public OrientationArrowsOptions3D OrientationArrows { get; set; } = new OrientationArrowsOptions3D();
        public bool ClipContents { get; set; }
        public WallXZ WallOnBottom { get; set; } = new WallXZ();
        public WallXZ WallOnTop { get; set; } = new WallXZ();
        public WallYZ WallOnLeft { get; set; } = new WallYZ();
        public WallYZ WallOnRight { get; set; } = new WallYZ();
        public WallXY WallOnFront { get; set; } = new WallXY();
        public WallXY WallOnBack { get; set; } = new WallXY();
        public AxisX3D XAxisPrimary3D { get; set; } = new AxisX3D();
        public AxisY3D YAxisPrimary3D { get; set; } = new AxisY3D();
        public AxisZ3D ZAxisPrimary3D { get; set; } = new AxisZ3D();
        public List<PointLineSeries3D> PointLineSeries3D { get; } = new List<PointLineSeries3D>();
    }
}

namespace Arction.Wpf.Charting.Series3D
{
    public struct SeriesPoint3D
    {
        public SeriesPoint3D(double x, double y, double z, Color color, double size) { X = x; Y = y; Z = z; Color = color; SizeFactor = size; }
        public double X, Y, Z, SizeFactor;
        public Color Color;
    }

    public class SeriesTitle3D
    {
        public string Text { get; set; } = "";
    }

    public class PointStyle3D
    {
        public PointShape3D Shape3D { get; set; }
        public SizeDoubleXYZ Size3D { get; set; }
    }

    public class PointLineSeries3D
    {
        /// <summary>
        /// The owner and all three axis bindings are ignored here, whereas LightningChart keeps
        /// them to tie the series to that view and its axes.
        /// </summary>
        public PointLineSeries3D(View3D owner, Axis3DBinding x, Axis3DBinding y, Axis3DBinding z) { }
        public SeriesTitle3D Title { get; } = new SeriesTitle3D();
        public object Tag { get; set; }
        public bool IndividualPointColors { get; set; }
        public bool IndividualPointSizes { get; set; }
        public bool LineVisible { get; set; }
        public bool AllowUserInteraction { get; set; }
        public bool PointsVisible { get; set; }
        public PointStyle3D PointStyle { get; } = new PointStyle3D();
        public SeriesPoint3D[] Points { get; set; } = new SeriesPoint3D[0];
    }
}

namespace Arction.Wpf.SignalProcessing
{
    public class DataGeneratedEventArgs : EventArgs { }
}

// Namespaces the module imports without using a type from them.
namespace Arction.Wpf.Charting.Fills { internal class Placeholder { } }
namespace Arction.Wpf.Charting.Palettes { internal class Placeholder { } }
namespace Arction.Wpf.Charting.SeriesXY { internal class Placeholder { } }
namespace Arction.Wpf.Charting.Titles { internal class Placeholder { } }
namespace Arction.Wpf.SignalProcessing.SignalTools { internal class Placeholder { } }
