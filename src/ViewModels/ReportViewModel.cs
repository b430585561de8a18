/*
 * Backs the microseismic report page: it queries events from the configured result table for a
 * time window plus optional magnitude, depth, east, north and energy ranges. For each event it
 * fills in dominant frequency, focal type and direction from a per-event JSON file, downloading
 * that file when it is absent. Results go to the bound list, an hourly frequency chart, a plan
 * canvas and a 3D chart. The search commands set SelectType, SelectResult, MiddleEnergyEvents and
 * SearchCount, which the export command reads to fill an Excel template; the day export also
 * embeds captured images of view elements.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Series3D;
using Arction.Wpf.Charting.Views.View3D;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.SS.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Series;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.Common.Enums;
using Zenrozo.EWS.Client.Common.Helpers;
using Zenrozo.EWS.Client.Common.MessageEvents;
using Zenrozo.EWS.Client.Entity;
using Zenrozo.EWS.Client.FocalMechanism.Model;
using Zenrozo.EWS.Client.Models;
using Zenrozo.EWS.Client.PageModule.Services;
using Zenrozo.EWS.Client.PageModule.Views;
using Zenrozo.Microseismic.BaseLib.Models;
using MessageBox = HandyControl.Controls.MessageBox;
using BorderStyle = NPOI.SS.UserModel.BorderStyle;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;
using VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment;
using LineStyle = OxyPlot.LineStyle;

namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    /// <summary>
    /// The navigation hooks at the end release both charts when the page is left, and each search
    /// builds fresh charts.
    /// </summary>
    public class ReportViewModel : BindableBase, INavigationAware
    {
        /// <summary>
        /// Used only by the constructor, which publishes one UpdateCanvasChildrenMessage through
        /// it.
        /// </summary>
        private IEventAggregator ea;

        public string dayFreqImagePath;

        /// <summary>
        /// Walls and primary axes for the 3D chart. CreateStereoChart rebuilds all nine on every
        /// call and hands them to the new chart, so values set on them between calls do not
        /// survive.
        /// </summary>
        private WallXZ _topWall;
        private WallYZ _leftWall;
        private WallYZ _rightWall;
        private WallXZ _bottomWall;
        private WallXY _backWall;
        private WallXY _frontWall;
        private AxisX3D _axisXPri3D;
        private AxisY3D _axisYPri3D;
        private AxisZ3D _axisZPri3D;

        /// <summary>
        /// Default sphere size for the 3D event series, a cube of GlobalConfig.eventDSize on each
        /// side. The series also enables individual point sizes and gives each point its own size
        /// from its magnitude.
        /// </summary>
        private SizeDoubleXYZ eventSize;

        /// <summary>
        /// FreeSql instance that SearchEvents runs its SQL text and parameters against.
        /// </summary>
        private IFreeSql fsqlTencent = FreeSqlTencent.tencentRemoteMySQL;

        private ReportFreqImage reportFreqImage = new ReportFreqImage();
        /// <summary>
        /// Chinese culture used for the "D" long-date and "d" short-date strings in sheet titles,
        /// chart subtitles and week labels.
        /// </summary>
        CultureInfo culture = new CultureInfo("zh-CN");

        /// <summary>
        /// These hold images captured from view elements. ExportEventListReport fills all four just
        /// before ExportDayEventsReport embeds them, so the day export depends on that order; it
        /// sets freqBytes, middleEventPlanBytes and legendBytes back to null after adding them to
        /// the workbook.
        /// </summary>
        byte[] freqBytes = null;
        byte[] middleEventPlanBytes= null;
        byte[] middleEventStereoBytes = null;
        byte[] legendBytes = null;

        /// <summary>
        /// Pixel size of the exported day frequency chart; both bitmap exports pass the height
        /// first, then the width.
        /// </summary>
        public int dayFreqImageWidth = 1485;

        public int dayFreqImageHeight = 585;

        /// <summary>
        /// Zero-based sheet row where the day report's event list starts: event i goes to row 35 +
        /// i, so event 0 lands in the 36th spreadsheet row.
        /// </summary>
        public int reportDayListFirstRow = 35;

        /// <summary>
        /// Zero-based index of the last column in the event list sheet. The event count goes into
        /// this column of row 1, and each data row's style loop covers columns 0 to 10, the eleven
        /// cells that row gets.
        /// </summary>
        public int reportEventListCols = 10;

        /// <summary>
        /// Set by the two search commands; ExportEventListReport uses it to pick both the default
        /// file name and which export runs.
        /// </summary>
        public int SelectType = 0;//0列表，1日报，2周报，3月报

        #region 立体图属性
        /*维度*/
        private int _widthRS = 100;

        /// <summary>
        /// Size of the 3D view box as given to View3D.Dimensions: 100 wide, 50 high and 100 deep,
        /// so the vertical extent is drawn at half the horizontal ones whatever the axis ranges
        /// are.
        /// </summary>
        private int _heightRS = 50;

        private int _depthRS = 100;
        /*视角*/
        private double _sideRotationRS = 0;

        /// <summary>
        /// Camera angles for the 3D view: CreateStereoChart sets RotationX from the vertical value,
        /// RotationY from the horizontal one and RotationZ from the side one.
        /// </summary>
        private double _horizontalRotationRS = -30;

        private double _verticalRotationRS = 30;
        /*距离和裁剪方向*/
        private double _distanceRS = 150;

        private bool _clipDispaly = false;

        private ProjectionType _projectionTypeRS = ProjectionType.Orthographic;
        #endregion

        /// <summary>
        /// Divisor for the 3D axis limits taken from the work area; at 1 the axes span the raw
        /// work-area coordinates.
        /// </summary>
        public double _scale = 1;

        private int middleEventCount = 0;
        /// <summary>
        /// Number of events in the last search whose energy is at or above MiddleEnergy.
        /// </summary>
        public int MiddleEventCount { get { return middleEventCount; } set { SetProperty(ref middleEventCount, value); } }


        /// <summary>
        /// Energy threshold for mid-energy events. The search commands keep events with Energy
        /// &gt;= this value, so with 200 an event of exactly 200 counts.
        /// </summary>
        private double middleEnergy =200;

        public double MiddleEnergy { get { return middleEnergy; } set { SetProperty(ref middleEnergy, value); } }

        private FilterCondition<DateTime> _timeFC;
        /// <summary>
        /// Time window switch and bounds. SelectEventListCommand passes Cond1 as the start and
        /// Cond2 as the end, and SearchEvents adds the time clause only when IsUse is set.
        /// </summary>
        public FilterCondition<DateTime> TimeFC
        {
            get { return _timeFC; }
            set { _timeFC = value; }
        }

        private FilterCondition<double> _mlFC;
        /// <summary>
        /// For the numeric filters Cond1 is the upper bound and Cond2 the lower one. SearchEvents
        /// keeps values in [Cond2, Cond1), which is why the constructor passes them in (max, min)
        /// order.
        /// </summary>
        public FilterCondition<double> MLFC
        {
            get { return _mlFC; }
            set { _mlFC = value; }
        }

        private FilterCondition<double> _energyFC;
        public FilterCondition<double> EnergyFC
        {
            get { return _energyFC; }
            set { _energyFC = value; }
        }

        private FilterCondition<double> _depthFC;
        /// <summary>
        /// Depth filter, applied to column Z. The constructor fills it with the work-area ZMax and
        /// ZMin and leaves it switched off.
        /// </summary>
        public FilterCondition<double> DepthFC
        {
            get { return _depthFC; }
            set { _depthFC = value; }
        }

        private FilterCondition<double> _eastFC;
        /// <summary>
        /// East filter; SearchEvents applies it to column Y.
        /// </summary>
        public FilterCondition<double> EastFC
        {
            get { return _eastFC; }
            set { _eastFC = value; }
        }

        private FilterCondition<double> _northFC;
        /// <summary>
        /// North filter; SearchEvents applies it to column X.
        /// </summary>
        public FilterCondition<double> NorthFC
        {
            get { return _northFC; }
            set { _northFC = value; }
        }

        private SelectSort _selectSortMode;

        public SelectSort SelectSortMode { get { return _selectSortMode; } set { SetProperty(ref _selectSortMode, value); } }


        private DateTime _startTime;

        public DateTime StartTime { get { return _startTime; } set { SetProperty(ref _startTime, value); } }

        private DateTime _endTime;

        public DateTime EndTime { get { return _endTime; } set { SetProperty(ref _endTime, value); } }

        private int _searchCount = 0;
        /// <summary>
        /// Number of events the last SearchEvents call returned, counted after the energy filter.
        /// ExportEventListReport shows a message instead of exporting while it is 0.
        /// </summary>
        public int SearchCount { get => _searchCount; set { SetProperty(ref _searchCount, value); } }

        private string _likeCondition;

        public string LikeCondition { get { return _likeCondition; } set { SetProperty(ref _likeCondition, value); } }

        private int _sortMode = 1;

        public int SortMode { get { return _sortMode; } set { SetProperty(ref _sortMode, value); } }

        private List<GridItemEventResult> middleEnergyEvents = new List<GridItemEventResult>();

        /// <summary>
        /// Mid-energy subset of the last search, replaced with a new list each time. It drives the
        /// plan canvas, the 3D chart and the day report's event rows.
        /// </summary>
        public List<GridItemEventResult> MiddleEnergyEvents { get { return middleEnergyEvents; } set { SetProperty(ref middleEnergyEvents, value); } }


        private ObservableCollection<GridItemEventResult> _selectResult;

        /// <summary>
        /// Every event of the last search. The list export writes its selected rows, and both
        /// exports compute totals and maxima over all of it.
        /// </summary>
        public ObservableCollection<GridItemEventResult> SelectResult { get => _selectResult; set => SetProperty(ref _selectResult, value); }

        /// <summary>
        /// 立体图
        /// </summary>
        private LightningChart stereoChart;

        /// <summary>
        /// 3D chart of the mid-energy events; CreateStereoChart replaces it on every search.
        /// </summary>
        public LightningChart StereoChart
        {
            get { return stereoChart; }
            set { SetProperty(ref stereoChart, value); }
        }

        private PlotModel freqChart;

        /// <summary>
        /// Hourly frequency chart; only the day search sets it, and OnNavigatedFrom clears it.
        /// </summary>
        public PlotModel FreqChart
        {
            get { return freqChart; }
            set { SetProperty(ref freqChart, value); }
        }

        #region 按钮命令
        /// <summary>
        /// 搜索
        /// </summary>
        public ICommand SelectEventListCommand
        {
            // Each read of the getter builds a new command. The parameter is the view, because the
            // command draws straight into its plan canvas.
            get
            {
                return new DelegateCommand<ReportView>((ReportView rView) =>
                {
                    SelectType = 0;

                    //调取数据
                    var EWSevents = SearchEvents(TimeFC.Cond1, TimeFC.Cond2);

                    // The search uses TimeFC's own Cond1 to Cond2 window, or all times when TimeFC
                    // is off. SearchEvents always returns a new list unless it throws.
                    if (EWSevents != null)
                    {
                        SelectResult = new ObservableCollection<GridItemEventResult>(EWSevents);

                        // Energy here is the value SearchEvents recomputed per event, and the
                        // comparison is inclusive.
                        List <GridItemEventResult> mies = EWSevents.Where(rs => rs.Energy >= MiddleEnergy).ToList();
                        MiddleEnergyEvents = mies;

                        MiddleEventCount = mies.Count();

                        // With no mid-energy event the plan and 3D views are drawn empty, so neither
                        // keeps the previous search's events.
                        //地震图
                        ReportPlanImage planImage = new ReportPlanImage();
                        // Draw sizes the picture from the canvas's ActualWidth and ActualHeight,
                        // which WPF leaves at 0 until the canvas has been laid out.
                        planImage.Draw(mies, rView.canvasPlan.ActualWidth, rView.canvasPlan.ActualHeight);
                        rView.canvasPlan.Children.Clear();
                        // The new drawing's host replaces whatever the canvas held, so only the
                        // latest search is shown.
                        rView.canvasPlan.Children.Add(planImage.host);

                        //中强事件 三维图
                        CreateStereoChart(mies);
                    }
                });
            }
        }

        /// <summary>
        /// 选择日报
        /// </summary>
        public ICommand SelectDayCommand
        {
            // Unlike the list search, this ignores TimeFC.Cond2 and always covers 24 hours.
            get
            {
                return new DelegateCommand<ReportView>((ReportView rView) =>
                {
                    SelectType = 1;

                    // The window start takes its date from TimeFC.Cond1 and its time of day from
                    // DailyReportStartTime. With a start time of 08:00:00 and Cond1 at 15:30 on
                    // some day, the window runs from 08:00:00 that day to 08:00:00 the next; a
                    // Cond1 at 07:00 still maps to 08:00 of its own day.
                    DateTime dailyST = GlobalConfig.DailyReportStartTime;
                    Console.WriteLine(GlobalConfig.DailyReportStartTime.ToString());
                    DateTime st = new DateTime(TimeFC.Cond1.Year, TimeFC.Cond1.Month, TimeFC.Cond1.Day, dailyST.Hour, dailyST.Minute, dailyST.Second);
                    // The day ends where the next one starts. SearchEvents compares with
                    // EventTime < end, which makes that bound exclusive.
                    var EWSevents = SearchEvents(st, st.AddDays(1));

                    // If TimeFC is switched off, SearchEvents drops the time clause, so the list
                    // holds events of any time while the chart still bins only this window.
                    if (EWSevents != null)
                    {
                        SelectResult = new ObservableCollection<GridItemEventResult>(EWSevents);

                        // The chart gets the whole result and bins it by hour from st; its
                        // subtitle is st as a long date in Chinese format.
                        FreqChart = CreateDayFreqImage(EWSevents, st, st.ToString("D", culture));

                        List<GridItemEventResult> mies = EWSevents.Where(rs => rs.Energy >= MiddleEnergy).ToList();
                        MiddleEnergyEvents = mies;

                        MiddleEventCount = mies.Count();

                        // With no mid-energy event the plan and 3D views are drawn empty, so neither
                        // keeps the previous search's events.
                        //地震图
                        ReportPlanImage planImage = new ReportPlanImage();

                        planImage.Draw(mies, rView.canvasPlan.ActualWidth, rView.canvasPlan.ActualHeight);

                        rView.canvasPlan.Children.Clear();
                        rView.canvasPlan.Children.Add(planImage.host);

                        //中强事件 三维图
                        CreateStereoChart(mies);
                    }
                });
            }
        }

        public ICommand ExportEventListFileExcelCmd
        {
            get
            {
                // Takes the view so that the day export can capture its chart, canvas and legend
                // elements as images.
                return new DelegateCommand<ReportView>((ReportView rView) =>
                {
                    ExportEventListReport(rView);
                });
            }
        }
        #endregion

        #region 列表属性
        private ObservableCollection<GridItemEventResult> _dataItems=new ObservableCollection<GridItemEventResult>();

        public ObservableCollection<GridItemEventResult> DataItems
        {
            get => _dataItems;
            set => SetProperty(ref _dataItems, value);
        }


        /// <summary>
        /// 添加一个数据列表分页数据的请求事件，根据用户选择的start和length范围地请求数据并显示到列表；
        /// </summary>
        public event Action<uint, uint> DataListPagingStartLengthChangeEvent;


        /// <summary>
        /// 实现界面跳转时的请求事件 指令
        /// </summary>
        public ICommand PageRefreshCmd
        {
            get
            {
                // Forwards the paging (start, length) pair to whoever subscribed to
                // DataListPagingStartLengthChangeEvent; with no subscriber nothing happens. The
                // tuple argument must not be null.
                return new RelayCommand<Tuple<uint, uint>>((tuple) =>
                {
                    if (DataListPagingStartLengthChangeEvent != null)
                    {
                        DataListPagingStartLengthChangeEvent(tuple.Item1, tuple.Item2);
                    }
                });
            }
        }

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ea">消息总线生成器</param>
        public ReportViewModel(IEventAggregator ea)
        {
            dayFreqImagePath = AppDomain.CurrentDomain.BaseDirectory + "\\resources\\dayFreqImage.png";

            int year = DateTime.Now.Year;
            int month = DateTime.Now.Month;
            int day = DateTime.Now.Day;
             
            // The default window is the last full report day, from yesterday at the daily start
            // time to today at that time. With a start time of 08:00:00, constructing at any hour
            // today gives yesterday 08:00:00 to today 08:00:00, even before 08:00 today has
            // passed.
            StartTime = new DateTime(year, month, day, GlobalConfig.DailyReportStartTime.Hour, GlobalConfig.DailyReportStartTime.Minute, GlobalConfig.DailyReportStartTime.Second).AddDays(-1);

            EndTime = new DateTime(year, month, day, GlobalConfig.DailyReportStartTime.Hour, GlobalConfig.DailyReportStartTime.Minute, GlobalConfig.DailyReportStartTime.Second);

            // Only the time filter starts enabled. The others start off but hold the work-area
            // extremes in (max, min) order, which SearchEvents reads as upper bound, then lower.
            TimeFC = new FilterCondition<DateTime>(true, StartTime, EndTime);

            EastFC = new FilterCondition<double>(false, GlobalConfig.ProjectConfig.WorkArea.EMax, GlobalConfig.ProjectConfig.WorkArea.EMin);

            NorthFC = new FilterCondition<double>(false, GlobalConfig.ProjectConfig.WorkArea.NMax, GlobalConfig.ProjectConfig.WorkArea.NMin);

            DepthFC = new FilterCondition<double>(false, GlobalConfig.ProjectConfig.WorkArea.ZMax, GlobalConfig.ProjectConfig.WorkArea.ZMin);

            // When switched on, these two keep ML in [-2, 0) and energy in [0, 20000).
            MLFC = new FilterCondition<double>(false, 0, -2);

            EnergyFC = new FilterCondition<double>(false, 20000, 0);

            SelectSortMode = SelectSort.Time;

            MiddleEnergy = 200;

            SelectResult = new ObservableCollection<GridItemEventResult>();

            // The field is assigned before the publish that follows, which goes out while the view
            // model is still being constructed.
            this.ea = ea;
            //发布消息
            this.ea.GetEvent<UpdateCanvasChildrenMessage>().Publish("updatecanvas");
        }

        public void CreateStereoChart(List<GridItemEventResult> events)
        {
            // Recomputed on every call, so a changed GlobalConfig.eventDSize takes effect at the
            // next search.
            eventSize = new SizeDoubleXYZ(GlobalConfig.eventDSize, GlobalConfig.eventDSize, GlobalConfig.eventDSize);

            _bottomWall = new WallXZ();
            // All six walls get diffuse and grid strip colours with alpha 0, so the walls and
            // their stripes are fully transparent and only axes, labels and points show.
            _bottomWall.Material = new Arction.Wpf.Charting.Views.View3D.Material3D
            {
                DiffuseColor = Color.FromArgb(0, 248, 248, 255)
            };

            _bottomWall.SetGridStripColor1(Color.FromArgb(0, 248, 248, 255));
            _bottomWall.SetGridStripColor2(Color.FromArgb(0, 248, 248, 255));

            _topWall = new WallXZ();
            _topWall.Material = new Arction.Wpf.Charting.Views.View3D.Material3D
            {
                DiffuseColor = Color.FromArgb(0, 248, 248, 255)
            };
            _topWall.SetGridStripColor1(Color.FromArgb(0, 248, 248, 255));
            _topWall.SetGridStripColor2(Color.FromArgb(0, 248, 248, 255));

            _leftWall = new WallYZ();
            _leftWall.Material = new Arction.Wpf.Charting.Views.View3D.Material3D
            {
                DiffuseColor = Color.FromArgb(0, 248, 248, 255)
            };
            _leftWall.SetGridStripColor1(Color.FromArgb(0, 248, 248, 255));
            _leftWall.SetGridStripColor2(Color.FromArgb(0, 248, 248, 255));

            _rightWall = new WallYZ();
            _rightWall.Material = new Arction.Wpf.Charting.Views.View3D.Material3D
            {
                DiffuseColor = Color.FromArgb(0, 248, 248, 255)
            };
            _rightWall.SetGridStripColor1(Color.FromArgb(0, 248, 248, 255));
            _rightWall.SetGridStripColor2(Color.FromArgb(0, 248, 248, 255));

            _frontWall = new WallXY();
            _frontWall.Material = new Arction.Wpf.Charting.Views.View3D.Material3D
            {
                DiffuseColor = Color.FromArgb(0, 248, 248, 255)
            };
            _frontWall.SetGridStripColor1(Color.FromArgb(0, 248, 248, 255));
            _frontWall.SetGridStripColor2(Color.FromArgb(0, 248, 248, 255));

            _backWall = new WallXY();
            _backWall.Material = new Arction.Wpf.Charting.Views.View3D.Material3D
            {
                DiffuseColor = Color.FromArgb(0, 248, 248, 255)
            };
            _backWall.SetGridStripColor1(Color.FromArgb(0, 248, 248, 255));
            _backWall.SetGridStripColor2(Color.FromArgb(0, 248, 248, 255));

            _axisXPri3D = new AxisX3D();
            // The X axis spans the work area's east range, with both limits divided by _scale.
            _axisXPri3D.Maximum = GlobalConfig.ProjectConfig.WorkArea.EMax / _scale;
            _axisXPri3D.Minimum = GlobalConfig.ProjectConfig.WorkArea.EMin / _scale;
            _axisXPri3D.Title.Text = "西东";
            _axisXPri3D.LabelsVisible = true;
            _axisXPri3D.LabelsColor = Colors.Black;
            _axisXPri3D.Orientation = PlaneXAxis3D.XZ;
            _axisXPri3D.Location = AxisXLocation3D.FrontBottom;
            // Fixed eight-digit, zero-padded labels. With AutoFormatLabels off, the chart keeps
            // this format instead of choosing its own.
            _axisXPri3D.LabelsNumberFormat = "00000000";
            _axisXPri3D.AutoFormatLabels = false;

            _axisYPri3D = new AxisY3D();
            _axisYPri3D.Title.Text = "海拔";
            // The vertical axis runs from ZMin to ZMax plus 50 and is reversed, so larger values
            // are drawn lower.
            _axisYPri3D.Minimum = (GlobalConfig.ProjectConfig.WorkArea.ZMin) / _scale;
            _axisYPri3D.Maximum = (GlobalConfig.ProjectConfig.WorkArea.ZMax + 50) / _scale;
            _axisYPri3D.Reversed = true;
            _axisYPri3D.LabelsColor = Colors.Black;

            _axisZPri3D = new AxisZ3D();
            // The Z axis spans the work area's north range; its labels below use seven zero-padded
            // digits.
            _axisZPri3D.Maximum = GlobalConfig.ProjectConfig.WorkArea.NMax / _scale;
            _axisZPri3D.Minimum = GlobalConfig.ProjectConfig.WorkArea.NMin / _scale;
            _axisZPri3D.Title.Text = "南北";
            _axisZPri3D.Orientation = PlaneZAxis3D.XZ;
            _axisZPri3D.Location = AxisZLocation3D.BottomRight;
            _axisZPri3D.LabelsColor = Colors.Black;
            _axisZPri3D.LabelsNumberFormat = "0000000";
            _axisZPri3D.AutoFormatLabels = false;

            // A new chart is created on every query; the old one is released here, and the last
            // one by OnNavigatedFrom.
            StereoChart?.Dispose();
            // Once this setter has run, the field and the property name the same chart, so the
            // mixed stereoChart and StereoChart calls below act on one object. BeginUpdate holds
            // drawing until the matching EndUpdate at the end of the method.
            StereoChart = new LightningChart();
            stereoChart.BeginUpdate();
            StereoChart.View3D.LegendBox.Visible = false;
            stereoChart.ChartBackground = new Arction.Wpf.Charting.Fill()
            {
                GradientFill = GradientFill.Solid,
                GradientColor = Colors.White
            };
            StereoChart.ActiveView = ActiveView.View3D;
            StereoChart.Name = "StereogramImage";
            StereoChart.Title.Text = "三维视图";
            StereoChart.View3D.Lights = (Arction.Wpf.Charting.Views.View3D.View3DBase.CreateDefaultLights());
            StereoChart.View3D.Dimensions = new SizeDoubleXYZ(_widthRS, _heightRS, _depthRS);
            StereoChart.View3D.Camera = new Arction.Wpf.Charting.Views.View3D.Camera3D()
            {
                RotationX = _verticalRotationRS,
                RotationY = _horizontalRotationRS,
                RotationZ = _sideRotationRS
            };
            StereoChart.View3D.OrientationArrows = new Arction.Wpf.Charting.Views.View3D.OrientationArrowsOptions3D()
            {
                ArrowLength = 50,
                Visible = true
            };
            StereoChart.View3D.ClipContents = true;

            //刻度显示
            StereoChart.View3D.WallOnBottom = _bottomWall;
            // The walls and axes built above are attached with their ranges and colours already
            // set.
            StereoChart.View3D.WallOnTop = _topWall;
            StereoChart.View3D.WallOnLeft = _leftWall;
            StereoChart.View3D.WallOnRight = _rightWall;
            StereoChart.View3D.WallOnFront = _frontWall;
            StereoChart.View3D.WallOnBack = _backWall;
            StereoChart.View3D.XAxisPrimary3D = _axisXPri3D;
            StereoChart.View3D.YAxisPrimary3D = _axisYPri3D;
            StereoChart.View3D.ZAxisPrimary3D = _axisZPri3D;

            //事件点图层
            PointLineSeries3D pointLineSeries1 = new PointLineSeries3D(StereoChart.View3D, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);
            // One series holds all events, with a colour and size per point and no connecting
            // line.
            pointLineSeries1.Title.Text = "微地震事件";
            pointLineSeries1.Tag = "mmevent";
            pointLineSeries1.IndividualPointColors = true;
            pointLineSeries1.IndividualPointSizes = true;
            pointLineSeries1.LineVisible = false;//连线
            pointLineSeries1.AllowUserInteraction = true;
            pointLineSeries1.PointsVisible = true;//是否显示微震事件点
                                                  //点的样式
            pointLineSeries1.PointStyle.Shape3D = PointShape3D.Sphere;
            pointLineSeries1.PointStyle.Size3D = eventSize;

            List<SeriesPoint3D> spList = new List<SeriesPoint3D>();
            foreach (GridItemEventResult result in events)
            {
                // This reduces to ML + 4.1, since (4 + ML) / 4 * 4 is 4 + ML. For example, ML -1.5
                // gives 2.6 and ML 0 gives 4.1.
                float size = (float)((4.0 + result.ML) / 4.0 * 4.0) + 0.1f;

                // Maps depth to a colour slot: the fraction of the work-area depth range times
                // ColorCountDefault. For example, Z halfway between ZMin and ZMax with 10 colours
                // gives index 5. A Z outside [ZMin, ZMax] takes the nearest end colour.
                int depthInx = Math.Clamp((int)((result.Z - GlobalConfig.ProjectConfig.WorkArea.ZMin) / Math.Abs(GlobalConfig.ProjectConfig.WorkArea.ZMax - GlobalConfig.ProjectConfig.WorkArea.ZMin) * GlobalConfig.ColorCountDefault), 0, GlobalConfig.ColorCountDefault);

              // eventDepthColor must hold at least ColorCountDefault + 1 colours, because the
              // clamp lets the index reach ColorCountDefault itself.
              Color color = GlobalConfig.eventDepthColor[depthInx];

                // Points are placed as (X, vertical, Z): result.X on the X axis,
                // GlobalConfig.BaseZ minus result.Z on the vertical axis and result.Y on the Z
                // axis. For example, BaseZ 100 and Z 30 put the point at 70 on the vertical axis.
                spList.Add(new SeriesPoint3D(result.X, GlobalConfig.BaseZ - result.Z, result.Y, color, size));
            }

            // The points go in as one array after the loop; an empty event list gives an empty
            // series and an empty view.
            pointLineSeries1.Points = spList.ToArray();

            StereoChart.View3D.PointLineSeries3D.Add(pointLineSeries1);

            // Ends the hold started by BeginUpdate, so the chart draws once with everything set.
            stereoChart.EndUpdate();

        }

        /// <summary>
        /// 查询事件
        /// </summary>
        public List<GridItemEventResult> SearchEvents(DateTime searchStartTime, DateTime searchEndTime)
        {
            // Builds SQL text, fetches the rows, then turns each row into a grid item, reading or
            // downloading its JSON file for focal data and dominant frequency, and finally drops
            // rows outside the energy filter. Everything, downloads included, runs synchronously
            // on the calling thread.
            List<GridItemEventResult> resEvents = new List<GridItemEventResult>();

            // "1=1" lets every filter append " and (...)" without checking whether it is the first
            // condition.
            string selectSQL = "select * from " + GlobalConfig.UseResultTable + " where 1=1";

            Dictionary<string, object> sqlParams = new Dictionary<string, object>();

            if (TimeFC.IsUse)
            {
                DateTime ts1 = searchStartTime;

                DateTime ts2 = searchEndTime;

                // Builds "yyyy-MM-ddTHH:mm:ss" text by hand and passes it as a parameter rather
                // than splicing it into the SQL. For 8:05:03 the time part reads T08:05:03; the
                // year is not padded.
                string tstr1 = ts1.Year.ToString() + "-" + ts1.Month.ToString("D2") + "-" + ts1.Day.ToString("D2") + "T" + ts1.Hour.ToString("D2") + ":" + ts1.Minute.ToString("D2") + ":" + ts1.Second.ToString("D2");
                string tstr2 = ts2.Year.ToString() + "-" + ts2.Month.ToString("D2") + "-" + ts2.Day.ToString("D2") + "T" + ts2.Hour.ToString("D2") + ":" + ts2.Minute.ToString("D2") + ":" + ts2.Second.ToString("D2");

                // Half-open window [start, end): an event exactly at the end time belongs to the
                // next window, so back-to-back daily windows never share an event.
                selectSQL += " and (EventTime>=@tstr1 and EventTime<@tstr2)";
                sqlParams.Add("tstr1", tstr1);
                sqlParams.Add("tstr2", tstr2);
            }

            // Each enabled numeric filter adds a half-open [Cond2, Cond1) clause. EnergyFC adds
            // nothing to the SQL; it is checked per row after the energy is recomputed.
            if ((MLFC.IsUse || EnergyFC.IsUse) || (DepthFC.IsUse || EastFC.IsUse) || NorthFC.IsUse)
            {
                if (MLFC.IsUse)
                {
                    // Example: with the constructor's ML bounds switched on, mlMin is -2 and mlMax
                    // is 0, so ML -2 passes and ML 0 does not.
                    selectSQL += " and (ML>=@mlMin and ML<@mlMax)";
                    sqlParams.Add("mlMin", MLFC.Cond2);
                    sqlParams.Add("mlMax", MLFC.Cond1);
                }

                if (DepthFC.IsUse)
                {
                    selectSQL += " and (Z>=@zMin and Z<@zMax)";
                    sqlParams.Add("zMin", DepthFC.Cond2);
                    sqlParams.Add("zMax", DepthFC.Cond1);
                }

                // East bounds filter column Y here, and north bounds filter column X below.
                if (EastFC.IsUse)
                {
                    selectSQL += " and (Y>=@yMin and Y<@yMax)";
                    sqlParams.Add("yMin", EastFC.Cond2);
                    sqlParams.Add("yMax", EastFC.Cond1);
                }

                if (NorthFC.IsUse)
                {
                    selectSQL += " and (X>=@xMin and X<@xMax)";
                    sqlParams.Add("xMin", NorthFC.Cond2);
                    sqlParams.Add("xMax", NorthFC.Cond1);
                }
            }

            // WithSql runs the assembled text with the dictionary as named parameters; ToList
            // fetches every matching row at once.
            List<RemoteRealtimeResultEntity> searchEntities = fsqlTencent.Select<RemoteRealtimeResultEntity>().WithSql(selectSQL, sqlParams).ToList();

            // Each row becomes a grid item, and its event files are named from its EventTime text.
            if (searchEntities != null)
                foreach (RemoteRealtimeResultEntity entity in searchEntities)
                {
                    GridItemEventResult griet = new GridItemEventResult(entity, true);

                    string tstr = griet.EventTime;

                    // Reads fixed positions in EventTime: characters 0-3, 5-6 and 8-9 give a
                    // yyyyMMdd folder name. EventTime must be at least 19 characters long, or
                    // Substring throws.
                    string subf = tstr.Substring(0, 4) + tstr.Substring(5, 2) + tstr.Substring(8, 2);

                    string datafolder = GlobalConfig.ProjectConfig.MseedFilePath + "\\" + subf + "\\";

                    // The file name is "HA.", the date digits, the character at index 10 with the
                    // two hour digits, then minutes, seconds, ".01" and
                    // GlobalConfig.DataTypeString. ComputeFM rebuilds the same name, so the two
                    // must stay in step.
                    string fn = "HA." + tstr.Substring(0, 4) + tstr.Substring(5, 2) + tstr.Substring(8, 2) + tstr.Substring(10, 3) + tstr.Substring(14, 2) + tstr.Substring(17, 2) + ".01" + GlobalConfig.DataTypeString;

                    string mstr = ".json";

                    //获取事件详情
                    MmEvent mmrst = new MmEvent();
                    // Only time, position and RMS are copied in; ComputeFM adds the phases and
                    // focal results. A frequency of 15 is kept when no usable JSON file is found.
                    mmrst.EventTimeStr = tstr;
                    mmrst.X = griet.X;
                    mmrst.Y = griet.Y;
                    mmrst.RMS = griet.RMS;
                    mmrst.DominantFreq = 15;
                    //判断文件是否存在，大小是否超过1kb
                    if (File.Exists(datafolder + fn + mstr))
                    {
                        // ComputeFM opens this same path, so it finds the file without downloading
                        // it again.
                        FileInfo fileInfo = new FileInfo(datafolder + fn + mstr);

                        // A file counts only if it is over 1024 bytes, whether it existed or was
                        // just downloaded below. Smaller files are treated as having no phase data.
                        if (fileInfo.Length > 1024)
                        {
                            ComputeFM(mmrst);

                            // GetDominFreq takes the event time string, and its result replaces
                            // the default of 15.
                            float freq = GlobalData.GetDominFreq(tstr);

                            mmrst.DominantFreq = freq;
                        }
                    }
                    else
                    {
                        DownloadJsonFile downloadJsonFile = new DownloadJsonFile();

                        // Download gets the event time, target folder, file name and wave data
                        // table; a return of -1 or lower counts as failure and leaves the defaults
                        // in place.
                        int retCode = downloadJsonFile.Download(tstr, datafolder, fn + mstr, GlobalConfig.UseWaveDataTable);

                        if (retCode > -1)
                        {
                            //判断文件大小是否超过1kb
                            FileInfo fileInfo = new FileInfo(datafolder + fn + mstr);

                            if (fileInfo.Length > 1024)
                            {
                                ComputeFM(mmrst);

                                float freq = GlobalData.GetDominFreq(tstr);

                                mmrst.DominantFreq = freq;
                            }
                        }
                    }



                    // The frequency is truncated toward zero: 15.9 becomes 15.
                    int freqc = (int)mmrst.DominantFreq;

                    griet.DominantFreq = freqc;

                    // FocalType is stored as its integer value; the day export turns 0, 1 and 2
                    // into labels.
                    griet.SourceChara = (int)mmrst.FocalType;

                    griet.Direction = mmrst.Direction;

                    // Energy is recomputed after the focal fields are filled, so callers get the
                    // value from SetEnergy rather than the raw entity value. The result table has
                    // no energy column, so the energy filter, [Cond2, Cond1) like the others, is
                    // applied here.
                    griet.SetEnergy();
                    // Example: with the constructor's energy bounds switched on, an event of 20000
                    // is dropped and one of 0 is kept.
                    if (EnergyFC.IsUse && (griet.Energy < EnergyFC.Cond2 || griet.Energy >= EnergyFC.Cond1)) continue;

                    resEvents.Add(griet);
                }

            // SearchCount counts only the kept events; the export checks it later.
            SearchCount = resEvents.Count;
            return resEvents;
        }

        public void ExportEventListReport(ReportView rView)
        {
            // The default name uses today's date; the day report uses TimeFC.Cond1's date, and the
            // week and month reports use TimeFC.Cond2's. The save dialog then offers this name.
            string fileName = "微震事件列表_" + DateTime.Now.ToString("yyyyMMdd");
            switch (SelectType)
            {
                case 1:
                    fileName = "微震预警日报表_" + TimeFC.Cond1.ToString("yyyyMMdd");
                    break;
                case 2:
                    fileName = "微震预警周报表_" + TimeFC.Cond2.ToString("yyyyMMdd");
                    break;
                case 3:
                    fileName = "微震预警月报表_" + TimeFC.Cond2.ToString("yyyyMMdd");
                    break;
            }

            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();

            saveFileDialog.Filter = "事件列表|*.xlsx";

            saveFileDialog.FileName = fileName;

            // No dialog opens while the last search returned nothing, which also keeps both
            // exports from running on an empty SelectResult.
            if (SearchCount == 0)
            {
                MessageBox.Show("请先选择数据");
            }
            else
              if (saveFileDialog.ShowDialog() == true)
            {
                string fn = saveFileDialog.FileName;
                switch (SelectType)
                {
                    case 0:
                        ExportEventList(fn);
                        break;
                    case 1:

                        // The four elements are captured here because ExportDayEventsReport reads
                        // the byte fields, not the view. The plan image comes from canvasMain and
                        // the legend from colorMap.
                        legendBytes = BitmapHelper.ElementToBytes(rView.colorMap);
                        freqBytes = BitmapHelper.ElementToBytes(rView.oxyplotDayFreq);
                        middleEventPlanBytes = BitmapHelper.ElementToBytes(rView.canvasMain);
                        middleEventStereoBytes = BitmapHelper.ElementToBytes(StereoChart);

                        ExportDayEventsReport(fn, MiddleEnergyEvents);
                        break;
                    case 2:
                        break;
                    case 3:
                        break;
                }
                MessageBox.Show(fn + "导出完成!");
            }
        }

        /// <summary>
        /// 导出EXCEL事件列表
        /// </summary>
        /// <param name="fn"></param>
        public void ExportEventList(string fn)
        {
            // The template ships beside the program; the save dialog may have moved the working
            // folder.
            string fileModule = AppDomain.CurrentDomain.BaseDirectory + "\\resources\\ReportEventListTemp.xlsx";
            // XSSFWorkbook reads the whole template in its constructor, so the file stream can
            // close right after.
            IWorkbook workbook = null;
            #region /*读取模板文件*/
            using (FileStream fs = new FileStream(fileModule, FileMode.Open, FileAccess.ReadWrite))
            {
                workbook = new XSSFWorkbook(fs);
            }
            #endregion 结束



            #region /*第一张工作表的数据写入*/
            ISheet sheet1 = workbook.GetSheet("Sheet1");

            ICellStyle cellStyle = workbook.CreateCellStyle();
            cellStyle.BorderBottom = BorderStyle.Thin;
            cellStyle.BorderTop = BorderStyle.Thin;
            cellStyle.BorderLeft = BorderStyle.Thin;
            cellStyle.BorderRight = BorderStyle.Thin;
            cellStyle.VerticalAlignment = VerticalAlignment.Center;
            cellStyle.WrapText = true;

            ICellStyle cellStyle2 = workbook.CreateCellStyle();
            cellStyle2.BorderBottom = BorderStyle.Thin;
            cellStyle2.BorderTop = BorderStyle.Thin;
            cellStyle2.BorderLeft = BorderStyle.Thin;
            cellStyle2.BorderRight = BorderStyle.Thin;
            cellStyle2.VerticalAlignment = VerticalAlignment.Center;
            cellStyle2.Alignment = HorizontalAlignment.Center;
            cellStyle2.WrapText = true;

            // The template must already have rows 0 and 1 and a first cell in row 0, because
            // GetRow returns null for rows that are absent.
            sheet1.GetRow(0).Cells[0].SetCellValue(GlobalConfig.WorkAreaName + "工作面地面微震事件列表");

            // Row 1 gets the end of the time window as a long date in column 1, and the total
            // count of results in column reportEventListCols.
            sheet1.GetRow(1).CreateCell(1).SetCellValue(TimeFC.Cond2.ToString("D", culture));

            sheet1.GetRow(1).CreateCell(reportEventListCols).SetCellValue(SelectResult.Count);

            // Rows keep their index: event i goes to row 3 + i with serial i + 1, and an
            // unselected event leaves its row untouched. With the second event unselected, rows 3
            // and 5 are written and the serials read 1 and 3.
            for (int i = 0; i < SelectResult.Count; i++)
            {
                GridItemEventResult rowData = SelectResult[i];
                if (rowData.IsSelected)
                {
                    IRow row = sheet1.CreateRow(3 + i);
                    row.Height = 400;
                    row.CreateCell(0).SetCellValue(i + 1);
                    row.CreateCell(1).SetCellValue(rowData.EventID);
                    row.CreateCell(2).SetCellValue(rowData.EventTime);
                    row.CreateCell(3).SetCellValue(Math.Round(rowData.X, 2));
                    row.CreateCell(4).SetCellValue(Math.Round(rowData.Y, 2));
                    row.CreateCell(5).SetCellValue(Math.Round(rowData.Z, 2));
                    row.CreateCell(6).SetCellValue(Math.Round(rowData.ML, 2));
                    row.CreateCell(7).SetCellValue(Math.Round(rowData.Energy, 2));
                    row.CreateCell(8).SetCellValue(rowData.DominantFreq);
                    row.CreateCell(9).SetCellValue(GlobalData.FocalMechanismIndex2String(rowData.SourceChara));
                    // A direction under 90 is written as NE plus the value, and 90 or more as NW
                    // plus 180 minus the value. For example, 45 gives NE45 and 120 gives NW60.
                    string direction = rowData.Direction < 90 ? "NE" + rowData.Direction.ToString() : "NW" + (180 - rowData.Direction).ToString();
                    row.CreateCell(10).SetCellValue(direction);
                    // Applies the centred, bordered style to all eleven cells just created.
                    for (int j = 0; j < reportEventListCols +1; j++)
                    {
                        row.GetCell(j).CellStyle = cellStyle2;
                    }

                }

            }
            #endregion /*第一张工作表的数据写入结束*/
            #region /*第二张工作表的数据写入*/
            ISheet sheet2 = workbook.GetSheet("Sheet2");


            //封面部份
            sheet2.GetRow(0).CreateCell(1).SetCellValue(GlobalConfig.WorkAreaName);

            // Cover sheet: row 0 holds the work area name, row 1 the window end date and row 2 the
            // total count over all results, selected or not.
            sheet2.GetRow(1).CreateCell(1).SetCellValue(TimeFC.Cond2.ToString("D", culture));

            sheet2.GetRow(2).CreateCell(1).SetCellValue(SelectResult.Count);

            // Energy bands are up to 100, above 100 to 1000, above 1000 to 10000, and above 10000.
            // Each count goes in row 5, and its share of the total goes in row 6 as text rounded
            // to two places; for example, 3 of 8 events gives "37.5%".
            int level1 = SelectResult.Count(sr => sr.Energy <= 100);
            sheet2.GetRow(5).CreateCell(1).SetCellValue(level1);
            sheet2.GetRow(5).Cells[1].CellStyle = cellStyle2;
            double level1Rate = (double)level1 / SelectResult.Count;
            sheet2.GetRow(6).CreateCell(1).SetCellValue(Math.Round((level1Rate * 100), 2) + "%");
            sheet2.GetRow(6).Cells[1].CellStyle = cellStyle2;
            int level2 = SelectResult.Count(sr => sr.Energy > 100 && sr.Energy <= 1000);
            sheet2.GetRow(5).CreateCell(2).SetCellValue(level2);
            sheet2.GetRow(5).Cells[2].CellStyle = cellStyle2;
            double level2Rate = (double)level2 / SelectResult.Count;
            sheet2.GetRow(6).CreateCell(2).SetCellValue(Math.Round((level2Rate * 100), 2) + "%");
            sheet2.GetRow(6).Cells[2].CellStyle = cellStyle2;
            int level3 = SelectResult.Count(sr => sr.Energy > 1000 && sr.Energy <= 10000);
            sheet2.GetRow(5).CreateCell(3).SetCellValue(level3);
            sheet2.GetRow(5).Cells[3].CellStyle = cellStyle2;
            double level3Rate = (double)level3 / SelectResult.Count;
            sheet2.GetRow(6).CreateCell(3).SetCellValue(Math.Round((level3Rate * 100), 2) + "%");
            sheet2.GetRow(6).Cells[3].CellStyle = cellStyle2;
            int level4 = SelectResult.Count(sr => sr.Energy > 10000);
            sheet2.GetRow(5).CreateCell(4).SetCellValue(level4);
            sheet2.GetRow(5).Cells[4].CellStyle = cellStyle2;
            double level4Rate = (double)level4 / SelectResult.Count;
            sheet2.GetRow(6).CreateCell(4).SetCellValue(Math.Round((level4Rate * 100), 2) + "%");
            sheet2.GetRow(6).Cells[4].CellStyle = cellStyle2;



            #endregion/*第二张工作表的数据写入结束*/

            // FileMode.Create replaces any existing file at the chosen path.
            using (FileStream fs = new FileStream(fn, FileMode.Create, FileAccess.Write, FileShare.Write))
            {
                workbook.Write(fs);
            }
        }

        /// <summary>
        /// 导出EXCEL日报表
        /// </summary>
        /// <param name="fn"></param>
        /// <param name="events"></param>
        public void ExportDayEventsReport(string fn, List<GridItemEventResult> events)
        {
            // Loads the day report template from the program folder, the same way as the list
            // export.
            string fileModule = AppDomain.CurrentDomain.BaseDirectory + "\\resources\\ReportDayTemp.xlsx";
            IWorkbook workbook = null;

            #region /*读取模板文件*/
            using (FileStream fs = new FileStream(fileModule, FileMode.Open, FileAccess.ReadWrite))
            {
                workbook = new XSSFWorkbook(fs);
            }
            #endregion 结束

            #region /*第一张工作表的数据写入*/
            ISheet sheet1 = workbook.GetSheet("Sheet1");

            ICellStyle cellStyle = workbook.CreateCellStyle();
            cellStyle.BorderBottom = BorderStyle.Thin;
            cellStyle.BorderTop = BorderStyle.Thin;
            cellStyle.BorderLeft = BorderStyle.Thin;
            cellStyle.BorderRight = BorderStyle.Thin;
            cellStyle.VerticalAlignment = VerticalAlignment.Center;
            cellStyle.WrapText = true;

            ICellStyle cellStyle2 = workbook.CreateCellStyle();
            cellStyle2.BorderBottom = BorderStyle.Thin;
            cellStyle2.BorderTop = BorderStyle.Thin;
            cellStyle2.BorderLeft = BorderStyle.Thin;
            cellStyle2.BorderRight = BorderStyle.Thin;
            cellStyle2.VerticalAlignment = VerticalAlignment.Center;
            cellStyle2.Alignment = HorizontalAlignment.Center;
            cellStyle2.WrapText = true;

            // The title uses the window start date. The maxima below run over all results, not
            // only mid-energy ones; Max throws on an empty list, which the SearchCount check in
            // ExportEventListReport prevents.
            sheet1.GetRow(1).Cells[0].SetCellValue(TimeFC.Cond1.ToString("D", culture) + "综合日报表");
            double maxML = SelectResult.Max(sr => sr.ML);
            double maxEnergy = SelectResult.Max(sr => sr.Energy);
            sheet1.GetRow(4).Cells[5].SetCellValue(Math.Round(maxML, 2));
            sheet1.GetRow(4).Cells[7].SetCellValue(Math.Round(maxEnergy, 2));
            // Anchors follow NPOI's (dx1, dy1, dx2, dy2, col1, row1, col2, row2) order, so the
            // frequency chart spans columns 0 to 9 and rows 9 to 19.
            int freqPicId = workbook.AddPicture(freqBytes, NPOI.SS.UserModel.PictureType.PNG);
            IDrawing freqGraphics = sheet1.CreateDrawingPatriarch();
            IClientAnchor freqAnchor = freqGraphics.CreateAnchor(5, 5, 5, 5, 0, 9, 9, 19);
            IPicture freqPicture = freqGraphics.CreatePicture(freqAnchor, freqPicId);
            freqBytes = null;

            // The plan image spans columns 0 to 3 over rows 21 to 34, and the 3D image sits beside
            // it at columns 3 to 8 over the same rows.
            int planPicId = workbook.AddPicture(middleEventPlanBytes, NPOI.SS.UserModel.PictureType.PNG);
            IDrawing planGraphics = sheet1.CreateDrawingPatriarch();
            IClientAnchor planAnchor = planGraphics.CreateAnchor(5, 5, 5, 5, 0,21, 3, 34);
            IPicture planPicture = planGraphics.CreatePicture(planAnchor, planPicId);
            middleEventPlanBytes = null;

            int stereoPicId = workbook.AddPicture(middleEventStereoBytes, NPOI.SS.UserModel.PictureType.PNG);
            IDrawing stereoGraphics = sheet1.CreateDrawingPatriarch();
            IClientAnchor stereoAnchor = stereoGraphics.CreateAnchor(5, 5, 5, 5, 3, 21, 8, 34);
            IPicture stereoPicture = stereoGraphics.CreatePicture(stereoAnchor, stereoPicId);

            //legend

            int legendPicId = workbook.AddPicture(legendBytes, NPOI.SS.UserModel.PictureType.PNG);
            // The legend sits at columns 8 to 9, rows 29 to 34, with no offsets.
            IDrawing legendGraphics = sheet1.CreateDrawingPatriarch();
            IClientAnchor legendAnchor = legendGraphics.CreateAnchor(0, 0, 0, 0, 8, 29, 9, 34);
            IPicture legendPicture = legendGraphics.CreatePicture(legendAnchor, legendPicId);
            legendBytes = null;


            // Rows come from the events argument, the mid-energy list, starting at
            // reportDayListFirstRow. As in the list export, an unselected event leaves its row
            // empty but still uses up a serial number.
            for (int i = 0; i < events.Count; i++)  
            {
                GridItemEventResult rowData = events[i];
                string cmpendStr = "未识别";
                // SourceChara 0, 1 and 2 get their own labels; any other value keeps the default
                // label.
                switch (rowData.SourceChara)
                {
                    case 0:
                        cmpendStr = "走滑";
                        break;
                    case 1:
                        cmpendStr = "倾滑";
                        break;
                    case 2:
                        cmpendStr = "张性";
                        break;
                }
                if (rowData.IsSelected)
                {
                    IRow row = sheet1.CreateRow(reportDayListFirstRow + i);
                    row.Height = 400;
                    row.CreateCell(0).SetCellValue(i + 1);
                    row.CreateCell(1).SetCellValue(rowData.EventTime);
                    row.CreateCell(2).SetCellValue(Math.Round(rowData.X, 2));
                    row.CreateCell(3).SetCellValue(Math.Round(rowData.Y, 2));
                    row.CreateCell(4).SetCellValue(Math.Round(rowData.Z, 2));
                    row.CreateCell(5).SetCellValue(Math.Round(rowData.ML, 2));
                    row.CreateCell(6).SetCellValue(Math.Round(rowData.Energy, 2));
                    row.CreateCell(7).SetCellValue(cmpendStr);
                    row.CreateCell(8).SetCellValue(rowData.DominantFreq);
                    // Styles the nine cells, 0 to 8, written above.
                    for (int j = 0; j < 9; j++)
                    {
                        row.GetCell(j).CellStyle = cellStyle2;
                    }

                }

            }
            #endregion /*第一张工作表的数据写入结束*/

            using (FileStream fs = new FileStream(fn, FileMode.Create, FileAccess.Write, FileShare.Write))
            {
                workbook.Write(fs);
            }
        }

        /// <summary>
        /// Returns an OxyPlot model of the day's hourly counts, with 24 category labels and one
        /// series per report event level.
        /// </summary>
        public PlotModel CreateDayFreqImage(List<GridItemEventResult> events, DateTime statDate, string subTitle = "")
        {
            ReportFreqImage reportFreqImage = new ReportFreqImage();

            reportFreqImage.PlotLegend = new Legend()
            {
                LegendOrientation = LegendOrientation.Horizontal,
                LegendPlacement = LegendPlacement.Inside,
                LegendPosition = LegendPosition.TopRight,
                LegendPadding = 0,
                AllowUseFullExtent = true
            };

            string title = "频度 - 能量变化趋势图";
            string[] legendStrings = new string[] { "<负2级", "负2级至负1级", "负1级至负0.5级", "负0.5级以上" };

            OxyColor textColor = OxyColors.Black;
            OxyColor borderColor = OxyColors.White;

            LabelPlacement labelPlacement = LabelPlacement.Middle;

            reportFreqImage.categoryAxes = new CategoryAxis()
            {
                Position = AxisPosition.Left,
            };

            string[] colorStrings = new string[4] { "#052d6e", "#284a7e", "#ffa200", "#a66a00" };
            //计算结果
            for (int i = 0; i < 24; i++)
            {
                // The labels take only the hour of DailyReportStartTime, so they match the bins
                // only when statDate has the same time of day, as SelectDayCommand's st does. With
                // a start of 08:00, the labels run 8时 to 23时 and then 0时 to 7时.
                DateTime dt = GlobalConfig.DailyReportStartTime.AddHours(i);
                reportFreqImage.categoryAxes.Labels.Add(dt.Hour + "时");
            }

            // Levels are added from last to first, so the series order is the reverse of
            // ReportEventLevelList.
            for(int elvelInx = GlobalData.ReportEventLevelList.Count-1; elvelInx >=0 ; elvelInx--)
            {
                ReportEventLevel reportEventLevel = GlobalData.ReportEventLevelList[elvelInx];

                List<double> eventCount = new List<double>();

                for (int j = 0; j < 24; j++)
                {
                    // An event counts in bin j when its parsed time lies in [statDate + j hours,
                    // statDate + j + 1 hours) and its ML in [lowerbound, upperbound). Each event
                    // time is parsed again for every bin and level, and unparseable text makes
                    // DateTime.Parse throw.
                    int count = events.FindAll(es => DateTime.Parse(es.EventTime).Ticks >= statDate.AddHours(j).Ticks
                    && DateTime.Parse(es.EventTime).Ticks < statDate.AddHours(j + 1).Ticks
                    && es.ML >= reportEventLevel.lowerbound && es.ML < reportEventLevel.upperbound
                    ).Count;

                    eventCount.Add(count);
                }

                reportFreqImage.AddSeries(reportEventLevel.describe, OxyColor.Parse(reportEventLevel.color), OxyColor.Parse(reportEventLevel.color), borderColor, labelPlacement, eventCount,0);
            }

            // Counts run along the bottom axis, with the hours on the left. MaximumPadding 0.5
            // leaves half the data range spare beyond the largest count, and an extra solid black
            // line marks zero.
            reportFreqImage.linearAxis = new LinearAxis()
            {
                Position = AxisPosition.Bottom,
                MinimumPadding = 0,
                MaximumPadding = 0.5,
                ExtraGridlines = new double[] { 0 },
                ExtraGridlineStyle = LineStyle.Solid,
                ExtraGridlineColor = OxyColors.Black,
                ExtraGridlineThickness = 1,
                MajorGridlineStyle = LineStyle.Solid,
            };

            reportFreqImage.SubTitle = subTitle;
            reportFreqImage.CreateModeWithValues(title, OxyColors.White, true, 20, "微软雅黑", 10);
            return reportFreqImage.plotModel;
        }


        /// <summary>
        /// 计算FM
        /// </summary>
        /// <param name="mmEvent"></param>
        public void ComputeFM(MmEvent mmEvent)
        {
            // Rebuilds the same folder and file name from EventTimeStr as SearchEvents does.
            string tstr = mmEvent.EventTimeStr;

            string subf = tstr.Substring(0, 4) + tstr.Substring(5, 2) + tstr.Substring(8, 2);

            string fn = "HA." + tstr.Substring(0, 4) + tstr.Substring(5, 2) + tstr.Substring(8, 2) + tstr.Substring(10, 3) + tstr.Substring(14, 2) + tstr.Substring(17, 2) + ".01" + GlobalConfig.DataTypeString + ".json";

            string datafolder = GlobalConfig.ProjectConfig.MseedFilePath + "\\" + subf + "\\";

            // Downloads the file when it is missing; if it still does not exist afterwards,
            // File.OpenText below throws FileNotFoundException.
            if (!File.Exists(datafolder + fn))
            {
                DownloadJsonFile downloadJsonFile = new DownloadJsonFile();

                int retCode = downloadJsonFile.Download(tstr, datafolder, fn, GlobalConfig.UseWaveDataTable);
            }

            using (StreamReader file = File.OpenText(datafolder + fn))
            {
                mmEvent.JsonFile = datafolder + fn;
                using (JsonTextReader reader = new JsonTextReader(file))
                {
                    // The JSON must be an array whose first object holds a "phases" array; any
                    // other shape throws on the casts.
                    JArray jsonArr = (JArray)JToken.ReadFrom(reader);

                    JObject jMsg = (JObject)jsonArr[0];

                    mmEvent.SetEnergy();
                    mmEvent.Phases = new Dictionary<string, int>();
                    JArray phasesArr = JArray.FromObject(jMsg["phases"]);
                    for (int j = 0; j < phasesArr.Count; j++)
                    {
                        // Only phases with a first_motion_direct value enter Phases. The key is
                        // characters 3 to 5 of the phase id, so "abcdefg" gives "def"; ids shorter
                        // than six characters throw, and two phases with the same key make
                        // Dictionary.Add throw.
                        if (phasesArr[j]["first_motion_direct"] != null)
                        {
                            mmEvent.Phases.Add(phasesArr[j]["id"].ToString().Substring(3, 3), int.Parse(phasesArr[j]["first_motion_direct"].ToString()));
                        }
                    }
                }
            }
            // Coordinates are taken relative to the work area's EMin and NMin before the
            // computation.
            FMMap fmMap = CreateFM(mmEvent, GlobalConfig.ProjectConfig.WorkArea.EMin, GlobalConfig.ProjectConfig.WorkArea.NMin);
            ComputationResult computationResult = GlobalConfig.fmCore.ComputeResult(fmMap);
            // A null result leaves FocalType and Direction as they were.
            if (computationResult == null) return;
            mmEvent.FocalType = computationResult.FocalType;
            mmEvent.Direction = computationResult.Direction;
        }

        public FMMap CreateFM(MmEvent mmEvent, double BaseX, double BaseY)
        {
            // Builds the focal input: the event's X and Y relative to the given base, RMS as R,
            // and the stations split by first motion.
            FMMap tempFmMap = new FMMap();

            tempFmMap.X = (mmEvent.X - BaseX);
            tempFmMap.Y = (mmEvent.Y - BaseY);
            tempFmMap.R = (mmEvent.RMS);
            foreach (var key in mmEvent.Phases)
            {
                // Only -1 counts as negative; 0, 1 or any other value goes to posStation. For
                // example, S1 at -1, S2 at 1 and S3 at 0 put S1 in negStation and S2 and S3 in
                // posStation.
                if (key.Value == -1)
                {
                    tempFmMap.negStation.Add(key.Key);
                }
                else
                {
                    tempFmMap.posStation.Add(key.Key);
                }
            }
            return tempFmMap;
        }

        public static void SetCellRangeAddress(ISheet sheet, int rowstart, int rowend, int colstart, int colend)
        {
            //施加行列合并
            CellRangeAddress region = new CellRangeAddress(rowstart, rowend, colstart, colend);//合并行列，设定开始行、结束行、开始列、结束列
            // Bounds are zero-based and inclusive: (0, 1, 2, 4) merges rows 0 to 1 and columns 2
            // to 4.
            sheet.AddMergedRegion(region);
        }

        private byte[] CreateReportFreqToBytes(List<GridItemEventResult> events, DateTime statDate, string subTitle = "")
        {
            // Builds the same hourly chart as CreateDayFreqImage but renders it to bytes instead
            // of returning the model; when rendering yields no bytes, it returns an empty array.
            ReportFreqImage reportFreqImage = new ReportFreqImage();

            reportFreqImage.PlotLegend = new Legend()
            {
                LegendOrientation = LegendOrientation.Horizontal,
                LegendPlacement = LegendPlacement.Inside,
                LegendPosition = LegendPosition.TopRight,
                AllowUseFullExtent = true
            };

            string title = "频度 - 能量变化趋势图";
            string[] legendStrings = new string[] { "<负2级", "负2级至负1级", "负1级至负0.5级", "负0.5级以上" };

            OxyColor textColor = OxyColors.Black;
            OxyColor borderColor = OxyColors.White;

            LabelPlacement labelPlacement = LabelPlacement.Middle;

            reportFreqImage.categoryAxes = new CategoryAxis()
            {
                Position = AxisPosition.Left,
            };

            string[] colorStrings = new string[4] { "#052d6e", "#284a7e", "#ffa200", "#a66a00" };
            //计算结果
            for (int i = 0; i < 24; i++)
            {
                // Same hour labels as the day chart, starting at the hour of DailyReportStartTime.
                DateTime dt = GlobalConfig.DailyReportStartTime.AddHours(i);
                reportFreqImage.categoryAxes.Labels.Add(dt.Hour + "时");
            }


            Random random = new Random((int)DateTime.Now.Ticks);
            for (int elvelInx = GlobalData.ReportEventLevelList.Count - 1; elvelInx >= 0; elvelInx--)
            {
                ReportEventLevel reportEventLevel = GlobalData.ReportEventLevelList[elvelInx];

                List<double> eventCount = new List<double>();

                for (int j = 0; j < 24; j++)
                {
                    int count = events.FindAll(es => DateTime.Parse(es.EventTime).Ticks >= statDate.AddHours(j).Ticks
                    && DateTime.Parse(es.EventTime).Ticks < statDate.AddHours(j + 1).Ticks
                    && es.ML >= reportEventLevel.lowerbound && es.ML < reportEventLevel.upperbound
                    ).Count;

                    eventCount.Add(count);
                }

                reportFreqImage.AddSeries(reportEventLevel.describe, OxyColor.Parse(reportEventLevel.color), OxyColor.Parse(reportEventLevel.color), borderColor, labelPlacement, eventCount, 0);
            }

            reportFreqImage.linearAxis = new LinearAxis()
            {
                Position = AxisPosition.Bottom,
                MinimumPadding = 0,
                MaximumPadding = 0.5,
                ExtraGridlines = new double[] { 0 },
                ExtraGridlineStyle = LineStyle.Solid,
                ExtraGridlineColor = OxyColors.Black,
                ExtraGridlineThickness = 1,
                MajorGridlineStyle = LineStyle.Solid,
            };


            reportFreqImage.SubTitle = subTitle;
            reportFreqImage.CreateModeWithValues(title, OxyColors.White, true, 20, "微软雅黑", 10);

            // The height goes first, then the width, as in the other day image export.
            byte[] bytes = BitmapHelper.ConvertToBytes(reportFreqImage.ExportToBitmap(dayFreqImageHeight, dayFreqImageWidth));
            if (bytes.Length != 0)
            {
                return bytes;
            }

            return new byte[0];
        }

        private void CreateDayReportToImage(List<GridItemEventResult> events, string fn, DateTime statDate, string subTitle = "")
        {
            ReportFreqImage reportFreqImage = new ReportFreqImage();

            reportFreqImage.PlotLegend = new Legend()
            {
                LegendOrientation = LegendOrientation.Horizontal,
                LegendPlacement = LegendPlacement.Inside,
                LegendPosition = LegendPosition.TopRight,
                AllowUseFullExtent = true
            };

            string title = "频度 - 能量变化趋势图";
            string[] legendStrings = new string[] { "<负2级", "负2级至负1级", "负1级至负0.5级", "负0.5级以上" };

            OxyColor textColor = OxyColors.Black;
            OxyColor borderColor = OxyColors.White;

            LabelPlacement labelPlacement = LabelPlacement.Middle;

            reportFreqImage.categoryAxes = new CategoryAxis()
            {
                Position = AxisPosition.Left,
            };

            string[] colorStrings = new string[4] { "#052d6e", "#284a7e", "#ffa200", "#a66a00" };
            //计算结果
            for (int i = 0; i < 24; i++)
            {
                // Same 24 hour labels as the day chart.
                DateTime dt = GlobalConfig.DailyReportStartTime.AddHours(i);
                reportFreqImage.categoryAxes.Labels.Add(dt.Hour + "时");
            }


            Random random = new Random((int)DateTime.Now.Ticks);
            for (int i = 0; i < 4; i++)
            {
                List<double> eventCount = new List<double>();
                for (int j = 0; j < 24; j++)
                {
                    eventCount.Add(random.Next(1, 20));
                }

                reportFreqImage.AddSeries(legendStrings[i], OxyColor.Parse(colorStrings[i]), OxyColor.Parse(colorStrings[i]), borderColor, labelPlacement, eventCount, 0);
            }


            reportFreqImage.linearAxis = new LinearAxis()
            {
                Position = AxisPosition.Bottom,
                MinimumPadding = 0,
                MaximumPadding = 0.05,
                ExtraGridlines = new double[] { 0 },
                ExtraGridlineStyle = LineStyle.Solid,
                ExtraGridlineColor = OxyColors.Black,
                ExtraGridlineThickness = 1,
                MajorGridlineStyle = LineStyle.Solid,
            };


            reportFreqImage.SubTitle = subTitle;
            reportFreqImage.CreateModeWithValues(title, OxyColors.White, true, 20, "微软雅黑", 10);

            // Writes the chart to fn at the day chart size.
            reportFreqImage.ExportPng(fn, dayFreqImageHeight, dayFreqImageWidth);
        }

        private void CreateWeekReportImage(string fn, DateTime startDate, string subTitle = "")
        {
            ReportFreqImage reportFreqImage = new ReportFreqImage();

            reportFreqImage.PlotLegend = new Legend()
            {
                LegendOrientation = LegendOrientation.Horizontal,
                LegendPlacement = LegendPlacement.Inside,
                LegendPosition = LegendPosition.TopRight,
                AllowUseFullExtent = true
            };

            string title = "频度 - 能量变化趋势图";
            string[] legendStrings = new string[] { "<负2级", "负2级至负1级", "负1级至负0.5级", "负0.5级以上" };

            OxyColor textColor = OxyColors.Black;
            OxyColor borderColor = OxyColors.White;

            LabelPlacement labelPlacement = LabelPlacement.Middle;

            reportFreqImage.categoryAxes = new CategoryAxis()
            {
                Position = AxisPosition.Left,
            };

            string[] colorStrings = new string[4] { "#052d6e", "#284a7e", "#ffa200", "#a66a00" };
            //计算结果
            for (int i = 0; i < 7; i++)
            {
                // One label per day for seven days from startDate, each a short date in Chinese
                // format.
                reportFreqImage.categoryAxes.Labels.Add(startDate.AddDays(i).ToString("d", culture));
            }


            Random random = new Random((int)DateTime.Now.Ticks);
            for (int i = 0; i < 4; i++)
            {
                List<double> eventCount = new List<double>();
                for (int j = 0; j < 7; j++)
                {
                    eventCount.Add(random.Next(1, 20));
                }

                reportFreqImage.AddSeries(legendStrings[i], OxyColor.Parse(colorStrings[i]), OxyColor.Parse(colorStrings[i]), borderColor, labelPlacement, eventCount, 0);
            }


            reportFreqImage.linearAxis = new LinearAxis()
            {
                Position = AxisPosition.Bottom,
                MinimumPadding = 0,
                MaximumPadding = 0.05,
                ExtraGridlines = new double[] { 0 },
                ExtraGridlineStyle = LineStyle.Solid,
                ExtraGridlineColor = OxyColors.Black,
                ExtraGridlineThickness = 1,
                MajorGridlineStyle = LineStyle.Solid,
            };


            reportFreqImage.SubTitle = subTitle;
            reportFreqImage.CreateModeWithValues(title, OxyColors.White, true, 20, "微软雅黑", 10);

            reportFreqImage.ExportPng(fn, 800, 1200);
        }

        private void CreateMonthReportImage(string fn, DateTime startDate, DateTime endDate, string subTitle = "")
        {
            ReportFreqImage reportFreqImage = new ReportFreqImage();

            reportFreqImage.PlotLegend = new Legend()
            {
                LegendOrientation = LegendOrientation.Horizontal,
                LegendPlacement = LegendPlacement.Inside,
                LegendPosition = LegendPosition.TopRight,
                AllowUseFullExtent = true
            };

            string title = "频度 - 能量变化趋势图";
            string[] legendStrings = new string[] { "<负2级", "负2级至负1级", "负1级至负0.5级", "负0.5级以上" };

            OxyColor textColor = OxyColors.Black;
            OxyColor borderColor = OxyColors.White;

            LabelPlacement labelPlacement = LabelPlacement.Middle;

            reportFreqImage.categoryAxes = new CategoryAxis()
            {
                Position = AxisPosition.Left,
            };

            string[] colorStrings = new string[4] { "#052d6e", "#284a7e", "#ffa200", "#a66a00" };
            //计算结果
            int dd = (endDate - startDate).Days;
            // dd counts whole days only: 30.5 days gives 30 labels, and an endDate that is not
            // after startDate gives none. Each label is the two-digit day of the month.
            for (int i = 0; i < dd; i++)
            {
                reportFreqImage.categoryAxes.Labels.Add(startDate.AddDays(i).ToString("dd"));
            }


            Random random = new Random((int)DateTime.Now.Ticks);
            for (int i = 0; i < 4; i++)
            {
                List<double> eventCount = new List<double>();
                for (int j = 0; j < dd; j++)
                {
                    eventCount.Add(random.Next(1, 20));
                }

                reportFreqImage.AddSeries(legendStrings[i], OxyColor.Parse(colorStrings[i]), OxyColor.Parse(colorStrings[i]), borderColor, labelPlacement, eventCount, 0);
            }


            reportFreqImage.linearAxis = new LinearAxis()
            {
                Position = AxisPosition.Bottom,
                MinimumPadding = 0,
                MaximumPadding = 0.05,
                ExtraGridlines = new double[] { 0 },
                ExtraGridlineStyle = LineStyle.Solid,
                ExtraGridlineColor = OxyColors.Black,
                ExtraGridlineThickness = 1,
                MajorGridlineStyle = LineStyle.Solid,
            };


            reportFreqImage.SubTitle = subTitle;
            reportFreqImage.CreateModeWithValues(title, OxyColors.White, true, 20, "微软雅黑", 10);

            // Rendered at a fixed 800 by 1200, the same as the week chart, rather than at the day
            // chart's size.
            reportFreqImage.ExportPng(fn, 800, 1200);
        }


        #region /*接口部分*/

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Returning false makes Prism create a new view and view model for each navigation to this
        /// page instead of reusing this one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Disposes the last 3D chart and drops both charts before forcing a full garbage
            // collection, so their memory is freed when the page is left.
            if (StereoChart != null)
            {
                StereoChart.Dispose();
                StereoChart = null;
            }

            if (FreqChart != null)
            {
                FreqChart = null;
            }

            GC.Collect();
        }
        #endregion
    }
}
