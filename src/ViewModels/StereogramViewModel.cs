/*
 * Backs a 3D chart view of microseismic events. Bindable properties hold the camera, walls, axes,
 * projection and background, and collections hold the lights, series and annotations the view
 * shows. The constructor makes all six walls transparent, creates default lights and sets the axis
 * ranges from the project work area in GlobalConfig. CreateEventList reads
 * GlobalData.QueryEventList and turns it into one sphere-point series, with each event coloured by
 * depth and sized by magnitude; unless GlobalData.AppendEvent is set, it first drops the earlier
 * event series. The remaining methods build single series or depth-layer rectangles for callers to
 * add to the collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Prism.Events;
using Prism.Mvvm;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.Models;
using Zenrozo.Microseismic.BaseLib.Models;
using WW.Geometry;

namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    public class StereogramViewModel : BindableBase
    {
        #region 参数
        private IEventAggregator _ea;
        private ChartTitle _chartTitle;
        public ChartTitle ChartTitle
        {
            get { return _chartTitle; }
            set => SetProperty(ref _chartTitle, value);
        }

        /// <summary>
        /// Divisor for axis limits and event coordinates. The axes read it only once, in the
        /// constructor, while it is still 1, so a later change affects only points built afterwards
        /// by CreateEventList.
        /// </summary>
        private double _scale = 1;
        public double Scale
        {
            set => SetProperty(ref _scale, value);
            get => _scale;
        }

        /// <summary>
        /// View-box and camera settings bound by the 3D view; the defaults give a box 100 wide, 50
        /// high and 100 deep, seen at horizontal rotation -30 and vertical rotation 30 from
        /// distance 200.
        /// </summary>
        private int _widthRS = 100;
        public int WidthRS
        {
            get => _widthRS;
            set => SetProperty(ref _widthRS , value);
        }
        private int _heightRS = 50;
        public int HeightRS
        {
            get => _heightRS;
            set => SetProperty(ref _heightRS, value);
        }
        private int _depthRS = 100;
        public int DepthRS
        {
            get => _depthRS;
            set => SetProperty(ref _depthRS, value);
        }
        private double _sideRotationRS = 0;
        public double SideRotationRS
        {
            get => _sideRotationRS;
            set => SetProperty(ref _sideRotationRS, value);
        }
        private double _horizontalRotationRS = -30;
        public double HorizontalRotationRS
        {
            get => _horizontalRotationRS;
            set => SetProperty(ref _horizontalRotationRS, value);
        }
        private double _verticalRotationRS = 30;
        public double VerticalRotationRS
        {
            get => _verticalRotationRS;
            set => SetProperty(ref _verticalRotationRS, value);
        }
        private double _distanceRS = 200;

        public double DistanceRS
        {
            get => _distanceRS;
            set => SetProperty(ref _distanceRS, value);
        }
        private bool _clipDispaly = false;

        public bool ClipDispaly
        {
            get => _clipDispaly;
            set => SetProperty(ref _clipDispaly, value);
        }
        /// <summary>
        /// Six walls, each created in the constructor with a fully transparent material and grid
        /// strips.
        /// </summary>
        private WallXZ _bottomWall;
        public WallXZ BottomWall
        {
            get => _bottomWall;
            set => SetProperty(ref _bottomWall, value);
        }
        private WallXZ _topWall;
        public WallXZ TopWall
        {
            get => _topWall;
            set => SetProperty(ref _topWall, value);
        }
        private WallYZ _leftWall;
        public WallYZ LeftWall
        {
            get => _leftWall;
            set => SetProperty(ref _leftWall, value);
        }
        private WallYZ _rightWall;
        public WallYZ RightWall
        {
            get => _rightWall;
            set => SetProperty(ref _rightWall, value);
        }
        private WallXY _frontWall;
        public WallXY FrontWall
        {
            get => _frontWall;
            set => SetProperty(ref _frontWall, value);
        }
        private WallXY _backWall;
        public WallXY BackWall
        {
            get => _backWall;
            set => SetProperty(ref _backWall, value);
        }
        /// <summary>
        /// Axis objects are configured once in the constructor; replacing one through its setter
        /// raises a change notification but does not reapply that configuration.
        /// </summary>
        private AxisX3D _axisXPri3D;

        public AxisX3D AxisXPri3D
        {
            get => _axisXPri3D;
            set => SetProperty(ref _axisXPri3D, value);
        }
        private AxisY3D _axisYPri3D;
        public AxisY3D AxisYPri3D
        {
            get => _axisYPri3D;
            set => SetProperty(ref _axisYPri3D, value);
        }
        private AxisZ3D _axisZPri3D;

        public AxisZ3D AxisZPri3D
        {
            get => _axisZPri3D;
            set => SetProperty(ref _axisZPri3D, value);
        }
        private ProjectionType _projectionTypeRS = ProjectionType.Perspective;
        public ProjectionType ProjectionTypeRS
        {
            get => _projectionTypeRS;
            set => SetProperty(ref _projectionTypeRS, value);
        }
        /// <summary>
        /// Created at declaration so the constructor can set it to a solid white fill before any
        /// binding reads it.
        /// </summary>
        private Fill _chartBackGround = new Fill();
        public Fill ChartBackGround
        {
            get => _chartBackGround;
            set => SetProperty(ref _chartBackGround, value);
        }
        /// <summary>
        /// These are plain auto-properties without change notification, so a whole collection
        /// replaced after binding would not be announced to the view; CreateEventList edits
        /// ChartPointLineCollection in place for that reason.
        /// </summary>
        public Light3DCollection Lights { get; set; }
        public PointLineSeries3DCollection ChartPointLineCollection { get; set; }
        public Annotation3DCollection ChartAnnotationCollection { get; set; }
        public Rectangle3DCollection ChartDepthLayerCollection { get; set; }
        public List<PointLineSeries3D> eventList;
        public System.Windows.Media.Color eventLayerColor = System.Windows.Media.Colors.Red;
        public double eventLayerLineWeight = 1;
        /// <summary>
        /// Sphere size shared by every event series, built in the constructor from
        /// GlobalConfig.eventDSize on all three axes.
        /// </summary>
        public SizeDoubleXYZ EventSize;
        public System.Windows.Media.Color eventColor = System.Windows.Media.Colors.Red;
        public double eventSize = 10;
        public System.Windows.Media.Color eventTextColor = System.Windows.Media.Colors.Blue;
        public double eventTextSize = 12;
        #endregion
        public StereogramViewModel(IEventAggregator ea)
        {
            _ea = ea;
            _chartBackGround.GradientFill = Arction.Wpf.ChartingMVVM.GradientFill.Solid;
            _chartBackGround.GradientColor = System.Windows.Media.Colors.White;
            _chartTitle = new ChartTitle { Visible = false, Text = "三维视图" };
            // Alpha 0 in each FromArgb call makes the wall material and both grid strip colours
            // fully transparent, so no wall surface or stripe is drawn visibly.
            _bottomWall = new WallXZ()
            {
                Material = new Material3D { DiffuseColor = System.Windows.Media.Color.FromArgb(0, 248, 248, 255) }
            };
            _bottomWall.SetGridStripColor1(System.Windows.Media.Color.FromArgb(0, 248, 248, 255));
            _bottomWall.SetGridStripColor2(System.Windows.Media.Color.FromArgb(0, 248, 248, 255));
            _topWall = new WallXZ()
            {
                Material = new Material3D { DiffuseColor = System.Windows.Media.Color.FromArgb(0, 248, 248, 255) }
            };
            _topWall.SetGridStripColor1(System.Windows.Media.Color.FromArgb(0, 248, 248, 255));
            _topWall.SetGridStripColor2(System.Windows.Media.Color.FromArgb(0, 248, 248, 255));
            _leftWall = new WallYZ()
            {
                Material = new Material3D { DiffuseColor = System.Windows.Media.Color.FromArgb(0, 248, 248, 255) }
            };
            _leftWall.SetGridStripColor1(System.Windows.Media.Color.FromArgb(0, 248, 248, 255));
            _leftWall.SetGridStripColor2(System.Windows.Media.Color.FromArgb(0, 248, 248, 255));
            _rightWall = new WallYZ()
            {
                Material = new Material3D { DiffuseColor = System.Windows.Media.Color.FromArgb(0, 248, 248, 255) }
            };
            _rightWall.SetGridStripColor1(System.Windows.Media.Color.FromArgb(0, 248, 248, 255));
            _rightWall.SetGridStripColor2(System.Windows.Media.Color.FromArgb(0, 248, 248, 255));
            _frontWall = new WallXY()
            {
                Material = new Material3D { DiffuseColor = System.Windows.Media.Color.FromArgb(0, 248, 248, 255) }
            };
            _frontWall.SetGridStripColor1(System.Windows.Media.Color.FromArgb(0, 248, 248, 255));
            _frontWall.SetGridStripColor2(System.Windows.Media.Color.FromArgb(0, 248, 248, 255));
            _backWall = new WallXY()
            {
                Material = new Material3D { DiffuseColor = System.Windows.Media.Color.FromArgb(0, 248, 248, 255) }
            };
            _backWall.SetGridStripColor1(System.Windows.Media.Color.FromArgb(0, 248, 248, 255));
            _backWall.SetGridStripColor2(System.Windows.Media.Color.FromArgb(0, 248, 248, 255));
            // 设置灯光
            Lights = View3DBase.CreateDefaultLights();
            AxisXPri3D = new AxisX3D();
            // Axis limits come straight from the work area divided by Scale, which is still 1
            // here; for example, EMin 0 and EMax 1000 give an X range of 0 to 1000.
            AxisXPri3D.Maximum = GlobalConfig.ProjectConfig.WorkArea.EMax / Scale;
            AxisXPri3D.Minimum = GlobalConfig.ProjectConfig.WorkArea.EMin / Scale;
            AxisXPri3D.Title.Text = "西东";
            AxisXPri3D.LabelsVisible = true;
            AxisXPri3D.LabelsColor = System.Windows.Media.Colors.Black;
            AxisXPri3D.Orientation = PlaneXAxis3D.XZ;
            AxisXPri3D.Location = AxisXLocation3D.Top;
            // With AutoFormatLabels off, the fixed format pads each label with leading zeros to
            // eight digits, so 1234 shows as 00001234; the Z axis below pads to seven.
            AxisXPri3D.LabelsNumberFormat = "00000000";
            AxisXPri3D.AutoFormatLabels = false;
            AxisYPri3D = new AxisY3D();
            AxisYPri3D.Title.Text = "海拔";
            AxisYPri3D.Minimum = GlobalConfig.ProjectConfig.WorkArea.ZMin / Scale;
            // The maximum is raised 50 above ZMax before scaling, and Reversed flips the axis
            // direction.
            AxisYPri3D.Maximum = (GlobalConfig.ProjectConfig.WorkArea.ZMax + 50) / Scale;
            AxisYPri3D.Reversed = true;
            AxisYPri3D.LabelsColor = System.Windows.Media.Colors.Black;
            AxisZPri3D = new AxisZ3D();
            AxisZPri3D.Maximum = GlobalConfig.ProjectConfig.WorkArea.NMax / Scale;
            AxisZPri3D.Minimum = GlobalConfig.ProjectConfig.WorkArea.NMin / Scale;
            AxisZPri3D.Title.Text = "南北";
            AxisZPri3D.Orientation = PlaneZAxis3D.XY;
            AxisZPri3D.Location = AxisZLocation3D.Left;
            AxisZPri3D.LabelsColor = System.Windows.Media.Colors.Black;
            AxisZPri3D.LabelsNumberFormat = "0000000";
            AxisZPri3D.AutoFormatLabels = false;
            ChartPointLineCollection = new PointLineSeries3DCollection();
            ChartAnnotationCollection = new Annotation3DCollection();
            EventSize = new SizeDoubleXYZ(GlobalConfig.eventDSize, GlobalConfig.eventDSize, GlobalConfig.eventDSize);
        }
       
        /// <summary>
        /// 创建事件数据
        /// </summary>
        public void CreateEventList()
        {
            //删除之前的数据
            if (GlobalData.AppendEvent == false)
            {

                // Filters a copy, then clears and refills the same collection instance rather than
                // replacing the property, so the view keeps its bound reference. Any series whose
                // title contains the event title text is removed.
                var list = ChartPointLineCollection.ToList();
                list.RemoveAll(x => x.Title.Text.Contains("微地震事件"));
                ChartPointLineCollection.Clear();
                ChartPointLineCollection.AddRange(list);
                ChartPointLineCollection.ToList().RemoveAll(x => x.Title.Text.Contains("微地震事件"));
            }

            // With an empty query list nothing is added, so when AppendEvent is false the chart is
            // left with no event series.
            if (GlobalData.QueryEventList.Count > 0)
            {
                //创建事件，初始化

                eventList = new List<PointLineSeries3D>();
                // 生成事件集合的散点数据 类似所有事件的总折线事件
                PointLineSeries3D eventSeries = new PointLineSeries3D();

                //初始化生成三维散点
                eventSeries.Title.Text = "微地震事件";
                // Both event-series builders in this class set this same tag.
                eventSeries.Tag = "mm-event";
                // Per-point colours and sizes let each SeriesPoint3D carry its own depth colour
                // and magnitude size instead of the series-wide style.
                eventSeries.IndividualPointColors = true;
                eventSeries.IndividualPointSizes = true;
                eventSeries.LineVisible = false;
                eventSeries.AllowUserInteraction = true;
                eventSeries.PointsVisible = true;
                eventSeries.PointStyle.Shape3D = PointShape3D.Sphere;
                // Points built below map the event's Y, offset by BaseX, to the chart X axis, and
                // its X, offset by BaseY, to the chart Z axis. BaseZ minus Z goes to the vertical
                // axis, and all three values are divided by Scale; for example, with Scale 1,
                // BaseZ 500 and Z 300 the height is 200.
                eventSeries.PointStyle.Size3D = EventSize;

                //存储数据点
                List<SeriesPoint3D> eventPoints = new List<SeriesPoint3D>();
                // Point size is (4 + ML) / 4 * 2 + 0.1, so ML 0 gives 2.1 and ML -4 gives 0.1. The
                // colour index is the event's Z position within ZMin..ZMax scaled to
                // ColorCountDefault, truncated and clamped to 0..ColorCountDefault; for example,
                // ZMin 0, ZMax 1000, 10 colours and Z 250 give index 2. Because the upper clamp
                // equals ColorCountDefault, an event at ZMax reaches that index, so
                // eventDepthColor needs ColorCountDefault + 1 entries.
                foreach (GridItemEventResult mm in GlobalData.QueryEventList)
                {
                    // 换成MM震级
                    float finalMagnitude = (float)((4 + mm.ML) / 4 * 2) + 0.1f;
                    // 当前事件深度级别
                    var colorLevel = Math.Clamp((int)((mm.Z - GlobalConfig.ProjectConfig.WorkArea.ZMin) / Math.Abs(GlobalConfig.ProjectConfig.WorkArea.ZMax - GlobalConfig.ProjectConfig.WorkArea.ZMin) * GlobalConfig.ColorCountDefault), 0, GlobalConfig.ColorCountDefault);
                    // 当前深度对应的颜色
                    System.Windows.Media.Color finalColor = GlobalConfig.eventDepthColor[colorLevel];
                    // 将事件添加到数据里
                    eventPoints.Add(
                        new SeriesPoint3D(
                            (mm.Y - GlobalConfig.BaseX) / Scale,
                            (GlobalConfig.BaseZ - mm.Z) / Scale,
                            (mm.X - GlobalConfig.BaseY) / Scale,
                            finalColor,
                            finalMagnitude)
                    );
                }

                // 事件深度 微地震事件的图 
                eventSeries.AddPoints(eventPoints.ToArray(), true);
                //加载到三维缓存对象里
                ChartPointLineCollection.Add(eventSeries);
            }
        }

        /// <summary>
        /// 生成深度图层方法
        /// </summary>
        /// <param name="depth"></param>
        public Rectangle3D GetRectangle(double depth)
        {
            // Builds a 50 by 50 rectangle centred at x 1 and z 1, placed at the given depth on the
            // vertical axis, with a dark grey material at alpha 150 of 255 so it is partly
            // transparent. The depth is used as given, not offset by BaseZ or divided by Scale as
            // event points are. The caller must add the returned layer to a collection itself.
            Rectangle3D layer = new Rectangle3D();
            layer.Center.SetValues(1, depth, 1);
            layer.Size.Width = 50;
            layer.Size.Height = 50;
            layer.Fill.UseImage = false;
            layer.Fill.Material.DiffuseColor = System.Windows.Media.Color.FromArgb(Convert.ToByte(150), Convert.ToByte(50), Convert.ToByte(50), Convert.ToByte(50));
            layer.Rotation.SetValues(0, 0, 0);
            layer.Highlight = Highlight.EmphasisMaterial;
            return layer;
        }

        // 将dxf对象转换成点位
        public static PointLineSeries3D CreateDxfLwPolyline(string tag, string title, bool allowUser, int lineStyle, double lineWidth, SeriesPoint3D[] points, bool closeLine)
        {
            // Static builder for a line-only series with hidden points. The int lineStyle is cast
            // straight to LineOptimization without a range check, so callers must pass a defined
            // enum value. The points array is assigned as given, and closeLine set to true joins
            // the last point back to the first.
            PointLineSeries3D s = new PointLineSeries3D();
            s.Tag = tag;
            s.Title.Text = title;
            s.MultiColorLine = true;
            s.AllowUserInteraction = allowUser;
            s.PointsVisible = false;
            s.LineStyle.LineOptimization = (LineOptimization)lineStyle;
            s.LineStyle.Width = lineWidth;
            s.Points = points;
            s.ClosedLine = closeLine;
            return s;
        }


        // 空间事件转折线
        public PointLineSeries3D EventModel2Pls3d(MmEvent mm)
        {
            // Returns an empty series styled like the one in CreateEventList but titled with the
            // event's time string; the event's coordinates and magnitude are not turned into
            // points here, so the caller must add them. Because this title lacks the event series
            // title text, the removal step in CreateEventList does not drop these series.
            PointLineSeries3D eventSeries = new PointLineSeries3D();

            //初始化生成三维散点
            eventSeries.Title.Text = mm.EventTimeStr;
            eventSeries.Tag = "mm-event";
            eventSeries.IndividualPointColors = true;
            eventSeries.IndividualPointSizes = true;
            eventSeries.LineVisible = false;
            eventSeries.AllowUserInteraction = true;

            eventSeries.PointsVisible = true;
            eventSeries.PointStyle.Shape3D = PointShape3D.Sphere;
            eventSeries.PointStyle.Size3D = EventSize;

            return eventSeries;
        }
    }
}
