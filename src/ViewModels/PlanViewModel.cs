/*
 * Holds the state of a 3D plan chart that the view binds to through property change notifications:
 * camera and size settings, axes, walls, and the collections of series and annotations.
 * CreateEventList turns GlobalData.QueryEventList into one sphere series of microseismic events,
 * coloured by depth and sized by magnitude. Unless appending, it first drops earlier event series.
 * CreateBackgroudByDwg reads the drawing at CadFilePath and turns its entities into line series
 * and text labels through the helper methods below. Every plotted coordinate is divided by Scale,
 * and the collections have no initializer here, so Scale and the collections must be set before
 * either builder runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using WW.Cad.IO;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using Prism.Mvvm;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.Models;
using Zenrozo.Microseismic.BaseLib.Models;
using Prism.Events;
using Arction.Wpf.ChartingMVVM.Legends;

namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    public class PlanViewModel : BindableBase
    {

        /// <summary>
        /// Passed straight to DwgReader.Read by CreateBackgroudByDwg, so it must be set before that
        /// call.
        /// </summary>
        public string CadFilePath { get; set; }

        #region 图表属性


        public string eventLayerName = "地震事件";
        public Color eventLayerColor = Colors.Red;
        public Color eventColor = Colors.Red;
        public Color eventTextColor = Colors.Blue;
        public double eventLayerLineWeight = 1;
        public double eventTextSize = 12;
        public string cnstLTypeName = "地震事件2";

        /// <summary>
        /// Point size for every event series built here; CreateEventList and EventModel2Pls3d both
        /// assign it.
        /// </summary>
        public SizeDoubleXYZ EventSize;
        public List<MmEvent> ShowEvents;

        /// <summary>
        /// Divisor applied to every drawing and event coordinate before plotting: at the default 1
        /// coordinates pass unchanged, and at 10 an easting of 5000 is plotted at 500.
        /// </summary>
        private double _scale = 1;

        /// <summary>
        /// 图标题
        /// </summary>
        private ChartTitle _chartTitle;
        public ChartTitle ChartTitle
        {
            get { return _chartTitle; }
            set { SetProperty(ref _chartTitle, value); }
        }


        /// <summary>
        /// Changing Scale notifies the view but does not move series already added, because their
        /// coordinates were divided when they were built.
        /// </summary>
        public double Scale
        {
            get { return _scale; }
            set { SetProperty(ref _scale, value); }
        }

        /// <summary>
        /// Chart size and camera settings bound to the 3D view; through BindableBase.SetProperty,
        /// each setter raises a change notification only when the new value differs from the stored
        /// one.
        /// </summary>
        private int _widthRS = 2000;

        public int WidthRS
        {
            get { return _widthRS; }
            set { SetProperty(ref _widthRS, value); }
        }
        private int _heightRS = 700;

        public int HeightRS
        {
            get { return _heightRS; }
            set { SetProperty(ref _heightRS, value); }
        }
        private int _depthRS = 2000;

        public int DepthRS
        {
            get { return _depthRS; }
            set { SetProperty(ref _depthRS, value); }
        }
        private double _sideRotationRS = 0;

        public double SideRotationRS
        {
            get { return _sideRotationRS; }
            set { SetProperty(ref _sideRotationRS, value); }
        }
        private double _horizontalRotationRS = 0;

        public double HorizontalRotationRS
        {
            get { return _horizontalRotationRS; }
            set { SetProperty(ref _horizontalRotationRS, value); }
        }
        /// <summary>
        /// Vertical rotation starts at 90, while the side and horizontal rotations start at 0.
        /// </summary>
        private double _verticalRotationRS = 90;

        public double VerticalRotationRS
        {
            get { return _verticalRotationRS; }
            set { SetProperty(ref _verticalRotationRS, value); }
        }
        private double _distanceRS = 1300;

        public double DistanceRS
        {
            get { return _distanceRS; }
            set { SetProperty(ref _distanceRS, value); }
        }


        private bool _clipDispaly = true;

        public bool ClipDispaly
        {
            get { return _clipDispaly; }
            set { SetProperty(ref _clipDispaly, value); }
        }




        private WallXZ _bottomWall;
        public WallXZ BottomWall
        {
            get { return _bottomWall; }
            set { SetProperty(ref _bottomWall, value); }
        }


        private AxisX3D _axisXPri3D;

        public AxisX3D AxisXPri3D
        {
            get { return _axisXPri3D; }
            set { SetProperty(ref _axisXPri3D, value); }
        }

        private AxisY3D _axisYPri3D;
        public AxisY3D AxisYPri3D
        {
            get { return _axisYPri3D; }
            set { SetProperty(ref _axisYPri3D, value); }
        }
        private AxisZ3D _axisZPri3D;

        public AxisZ3D AxisZPri3D
        {
            get { return _axisZPri3D; }
            set { SetProperty(ref _axisZPri3D, value); }
        }
        private ProjectionType _projectionTypeRS = ProjectionType.Perspective;

        public ProjectionType ProjectionTypeRS
        {
            get { return _projectionTypeRS; }
            set { SetProperty(ref _projectionTypeRS, value); }
        }

        /// <summary>
        /// Created up front so the view has a fill object from the start, whereas the wall and axis
        /// fields start null until assigned.
        /// </summary>
        private Fill _chartBackGround = new Fill();

        public Fill ChartBackGround
        {
            get { return _chartBackGround; }
            set { SetProperty(ref _chartBackGround, value); }
        }

        //3D光线集合（默认一个镜头的情况下）
        public Light3DCollection Lights { get; set; }
        //视图多边形集合
        public Polygon3DCollection Polygons { get; set; }
        //折现集合-煤层等
        public PointLineSeries3DCollection ChartPointLineCollection { get; set; }
        //钻孔名称
        public Annotation3DCollection ChartAnnotationCollection { get; set; }
        #endregion

        #region 与服务端通讯部分

        /// <summary>
        /// Replaced by a new list on each CreateBackgroudByDwg call and then appended to
        /// ChartPointLineCollection, so each repeated call adds another copy of the drawing's
        /// series.
        /// </summary>
        public List<PointLineSeries3D> cadImage3DList { get; set; }

        public List<PointLineSeries3D> eventList;
        /// <summary>
        /// Rebuilds the event series from GlobalData.QueryEventList. Unless GlobalData.AppendEvent is
        /// set, earlier event series are dropped first, matched by a title containing "微地震事件".
        /// </summary>
        public void CreateEventList()
        {
            //添加地震事件
            if (!GlobalData.AppendEvent)
            {
                // The filtered copy is written back with Clear and AddRange, so the other series,
                // such as drawing lines, keep their original order.
                List<PointLineSeries3D> pls = ChartPointLineCollection.ToList();
                pls.RemoveAll(x => x.Title.Text.Contains("微地震事件"));
                ChartPointLineCollection.Clear();
                ChartPointLineCollection.AddRange(pls);
            }

            // With an empty query list nothing is added, so when not appending the chart is left
            // with no event series.
            if (GlobalData.QueryEventList.Count > 0)
            {
                eventList = new List<PointLineSeries3D>();
                // All events go into one series; per-point colours and sizes are enabled so that
                // each sphere carries its own depth colour and magnitude size, and the line is
                // hidden so that only the points show.
                PointLineSeries3D plsEvents = new PointLineSeries3D();
                plsEvents.Title.Text = "微地震事件";
                plsEvents.Tag = "mm-event";
                plsEvents.IndividualPointColors = true;
                plsEvents.IndividualPointSizes = true;
                plsEvents.LineVisible = false;
                plsEvents.AllowUserInteraction = true;
                plsEvents.PointsVisible = true;
                plsEvents.PointStyle.Shape3D = PointShape3D.Sphere;
                plsEvents.PointStyle.Size3D = EventSize;
                List<SeriesPoint3D> listSeriesPoint3D = new List<SeriesPoint3D>();
                foreach (var temp in GlobalData.QueryEventList)
                {
                    // Size grows with magnitude: ML 0 gives 4/4*2+0.1 = 2.1, ML 4 gives 4.1, and
                    // ML -4 gives 0.1.
                    float size = (float)((4 + temp.ML) / 4 * 2) + 0.1f;

                    //颜色的渐变
                    int deep = Math.Clamp((int)((temp.Z - GlobalConfig.ProjectConfig.WorkArea.ZMin) / Math.Abs(GlobalConfig.ProjectConfig.WorkArea.ZMax - GlobalConfig.ProjectConfig.WorkArea.ZMin) * GlobalConfig.ColorCountDefault), 0, GlobalConfig.ColorCountDefault);
                    // The index computed above places Z linearly across the work area's depth
                    // span, scaled to 0..ColorCountDefault and clamped at both ends: Z equal to
                    // ZMin gives 0, Z equal to ZMax gives ColorCountDefault, and any Z below ZMin
                    // also gives 0.
                    Color cr = GlobalConfig.eventDepthColor[deep];
                    // The event's Y goes on the chart X axis and its X on the chart Z axis, both
                    // divided by Scale, and every event sits at height 20.
                    listSeriesPoint3D.Add(new SeriesPoint3D(temp.Y / Scale, 20, temp.X / Scale, cr, size));
                }
                plsEvents.AddPoints(listSeriesPoint3D.ToArray(), true);
                ChartPointLineCollection.Add(plsEvents);
            }
        }



        #endregion


        public PlanViewModel(IEventAggregator ea)
        {
        }


        private IEventAggregator _ea;

        /// <summary>
        /// 根据DWG文件绘图
        /// </summary>
        public void CreateBackgroudByDwg()
        {
            // Series gathered during this call join ChartPointLineCollection only at the end, in
            // one AddRange.
            cadImage3DList = new List<PointLineSeries3D>();
            DxfModel dxf = DwgReader.Read(CadFilePath);

            // These values apply to every layer's lines; LineStyle is handed on to
            // CreateDxfLwPolyline unchanged.
            Color CadColor = Colors.Black;
            double LineWdith = 0.05;
            int LineStyle = 1;
            bool CloseLine = true;
            foreach (var item in dxf.Layers)
            {
                // A disabled layer is skipped together with all of its entities.
                if (!item.Enabled)
                    continue;

                CadLinePropertyModel CadLine = null;
                if (CadLine != null)
                {
                    CadColor = CadLine.LineColor;
                    LineWdith = CadLine.LineWidth;
                    CloseLine = CadLine.CloseLine;
                    // Entities are matched to the layer by name, so the whole entity list is
                    // scanned once for each enabled layer.
                    IEnumerable<DxfEntity> enList = dxf.Entities.Where(et => et.Layer.Name == item.Name);
                    if (enList != null)
                    {
                        foreach (DxfEntity en in enList)
                        {
                            if (en.EntityType == "POLYLINE")
                            {
                                var cadPoints = ((DxfPolyline3D)en).Vertices;
                                List<SeriesPoint3D> points3D = new List<SeriesPoint3D>();//层点的3D数据
                                foreach (DxfVertex3D point in cadPoints)
                                {
                                    // Drawing X maps to chart X and drawing Y to chart Z, each
                                    // divided by Scale, and the layer height supplies the chart Y;
                                    // the vertex's own Z is not used.
                                    double pointX = point.X / Scale;
                                    double pointY = point.Y / Scale;
                                    points3D.Add(new SeriesPoint3D(pointX, CadLine.LayerHeight, pointY, CadColor));
                                }
                                // The series tag is the layer name after a "cad-" prefix, and its
                                // title is the entity's string form.
                                cadImage3DList.Add(CreateDxfLwPolyline("cad-" + item.Name, en.ToString(), false, LineStyle, LineWdith, points3D.ToArray(), CloseLine));
                            }
                            //2D
                            if (en.EntityType == "LWPOLYLINE")
                            {
                                // Lightweight polyline vertices get the same mapping, with the
                                // layer height as their elevation.
                                var cadPoints = ((DxfLwPolyline)en).Vertices;
                                List<SeriesPoint3D> points3D = new List<SeriesPoint3D>();//层点的3D数据
                                foreach (DxfLwPolyline.Vertex point in cadPoints)
                                {
                                    double pointX = point.X / Scale;
                                    double pointY = point.Y / Scale;
                                    points3D.Add(new SeriesPoint3D(pointX, CadLine.LayerHeight, pointY, CadColor));
                                }
                                cadImage3DList.Add(CreateDxfLwPolyline("cad-" + item.Name, en.ToString(), false, LineStyle, LineWdith, points3D.ToArray(), CloseLine));
                            }
                            if (en.EntityType == "TEXT")
                            {
                                DxfText dxfText = en as DxfText;
                                // TEXT is kept only when its alignment point lies inside the work
                                // area's E and N bounds, inclusive and compared before scaling;
                                // MTEXT below has no such check.
                                if (dxfText.AlignmentPoint1.X >= GlobalConfig.ProjectConfig.WorkArea.EMin && dxfText.AlignmentPoint1.X <= GlobalConfig.ProjectConfig.WorkArea.EMax && dxfText.AlignmentPoint1.Y >= GlobalConfig.ProjectConfig.WorkArea.NMin && dxfText.AlignmentPoint1.Y <= GlobalConfig.ProjectConfig.WorkArea.NMax)
                                {
                                    this.ChartAnnotationCollection.Add(CreateDxfText(en as DxfText, "cad-text", 12, CadLine.LayerHeight));
                                }
                            }
                            if (en.EntityType == "MTEXT")
                            {
                                DxfMText dxfMText = en as DxfMText;
                                this.ChartAnnotationCollection.Add(CreateDxfMText(dxfMText, "cad-text", 12, CadLine.LayerHeight));
                            }
                        }
                    }
                }
            }
            // The new series are appended after the existing ones, so earlier drawing or event
            // series stay in the chart.
            ChartPointLineCollection.AddRange(cadImage3DList);
        }

        /// <summary>
        /// Builds an event series styled like the one in CreateEventList, with the same "mm-event"
        /// tag and EventSize, but titled with one event's time string and holding no points.
        /// </summary>
        public PointLineSeries3D EventModel2Pls3d(MmEvent mm)
        {
            var pds = new PointLineSeries3D
            {
                Title = { Text = mm.EventTimeStr },
                Tag = "mm-event",
                IndividualPointColors = true,
                IndividualPointSizes = true,
                LineVisible = false,
                AllowUserInteraction = true,
                PointsVisible = true,
                PointStyle = { Shape3D = PointShape3D.Sphere, Size3D = EventSize },
            };
            return pds;
        }

        /// <summary>
        /// Builds a non-interactive, borderless, unfilled label placed in axis coordinates at the
        /// alignment point, with X on the chart X axis and Y on the chart Z axis, both divided by
        /// Scale, the layer height as elevation and an anchor of 0.5, 0.5; its text colour comes
        /// from the entity.
        /// </summary>
        public Annotation3D CreateDxfText(DxfText dxfText, string tag, double fontSize, double layerHeight)
        {
            Annotation3D WellTitle = new Annotation3D();
            WellTitle.Tag = tag;
            WellTitle.Style = AnnotationStyle.SimpleToolTip;
            WellTitle.AllowUserInteraction = false;
            WellTitle.BorderVisible = false;
            WellTitle.Shadow.Visible = false;
            WellTitle.Visible = true;
            WellTitle.Fill.Style = RectFillStyle.None;
            WellTitle.TextStyle.Color = Dc2Mc(dxfText.Color);
            WellTitle.TextStyle.Font = new WpfFont("微软雅黑", fontSize);
            WellTitle.Text = dxfText.Text;
            WellTitle.LocationCoordinateSystem = CoordinateSystem.AxisValues;
            WellTitle.LocationAxisValues.SetValues(dxfText.AlignmentPoint1.X / Scale, layerHeight, dxfText.AlignmentPoint1.Y / Scale);
            WellTitle.Anchor.SetValues(0.5, 0.5);
            return WellTitle;
        }

        /// <summary>
        /// Works like CreateDxfText, but the position comes from the insertion point and the text
        /// is always blue instead of the entity's colour.
        /// </summary>
        public Annotation3D CreateDxfMText(DxfMText dxfText, string tag, double fontSize, double layerHeight)
        {
            Annotation3D WellTitle = new Annotation3D();
            WellTitle.Tag = tag;
            WellTitle.Style = AnnotationStyle.SimpleToolTip;
            WellTitle.AllowUserInteraction = false;
            WellTitle.BorderVisible = false;
            WellTitle.Shadow.Visible = false;
            WellTitle.Visible = true;
            WellTitle.Fill.Style = RectFillStyle.None;
            WellTitle.TextStyle.Color = Colors.Blue;
            WellTitle.TextStyle.Font = new WpfFont("微软雅黑", fontSize);
            WellTitle.Text = dxfText.Text;
            WellTitle.LocationCoordinateSystem = CoordinateSystem.AxisValues;
            WellTitle.LocationAxisValues.SetValues(dxfText.InsertionPoint.X / Scale, layerHeight, dxfText.InsertionPoint.Y / Scale);
            WellTitle.Anchor.SetValues(0.5, 0.5);
            return WellTitle;
        }

        /// <summary>
        /// Dxf 颜色转换为WPF颜色
        /// </summary>
        public static Color Dc2Mc(EntityColor en)
        {
            EntityColor color = en;
            // Color.FromRgb sets alpha to 255, so the result is always opaque and only the R, G
            // and B bytes come from the entity colour.
            return Color.FromRgb(color.R, color.G, color.B);
        }

        /// <summary>
        /// Wraps ready-made points in a series that shows only the line: markers are hidden,
        /// MultiColorLine lets each point's own colour show, and the integer lineStyle becomes a
        /// LineOptimization by direct cast.
        /// </summary>
        public static PointLineSeries3D CreateDxfLwPolyline(string tag, string title,
            bool allowUser,
            int lineStyle,
            double lineWidth,
            SeriesPoint3D[] points,
            bool closeLine
            )
        {
            PointLineSeries3D line3D = new PointLineSeries3D();
            line3D.Tag = tag;
            line3D.Title.Text = title;

            line3D.MultiColorLine = true;
            line3D.AllowUserInteraction = allowUser;
            line3D.PointsVisible = false;
            line3D.LineStyle.LineOptimization = (Arction.Wpf.ChartingMVVM.LineOptimization)lineStyle;
            line3D.LineStyle.Width = lineWidth;

            line3D.Points = points;
            line3D.ClosedLine = closeLine;
            return line3D;
        }
    }
}
