/*
 * Draws a focal-mechanism map for one microseismic event with OxyPlot, as a Prism navigation view
 * model. The constructor copies the work-area bounds, builds two axes that start at 0, and builds
 * a station grid that ProcessCore and Factory both receive. Showing an event asks searchMsEventBLL
 * for the waveform when the local mseed file is missing, then reads the event's JSON to fill
 * first-motion polarities and a dominant value. It then clears the plot and adds fault-line
 * symbols chosen by FocalType, followed by outline rectangles, the event dot and one square per
 * station. Every drawing method subtracts EAxisMin and NAxisMin so shapes land in the axes'
 * zero-based frame, and the Json2MmEvent methods and CreateFM turn the same JSON layout into event
 * objects and lists of positive and negative stations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Prism.Mvvm;
using Prism.Events;
using Unity;
using Prism.Services.Dialogs;
using Prism.Regions;
using System.Windows;
using Microsoft.Win32;
using System.IO;
using Zenrozo.Microseismic.BaseLib.Models;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.ILog;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using OxyPlot.Annotations;
using System.Data;
using Zenrozo.EWS.Client.IBLL;
using MySqlX.XDevAPI.Relational;
using Zenrozo.EWS.Client.FocalMechanism.Model;
using Zenrozo.EWS.Client.FocalMechanism.Core;

namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    public class FocalMechanismViewModel : BindableBase, INavigationAware
    {
        #region 公共相关属性
        private Dispatcher _dispatcher;
        IFreeSql fsqlTencent = global::Zenrozo.EWS.Client.Common.FreeSqlTencent.tencentRemoteMySQL;
        IFreeSql fsqlSqLite = global::Zenrozo.EWS.Client.Common.FreeSqlLocalSqLite.freeLocalSqLite;
        private readonly IEventAggregator _ea;
        /// <summary>
        /// Used only by CheckEventShowWave, to write waveform data into the day folder when the
        /// local .mseed file is absent.
        /// </summary>
        private readonly ISearchMsEventBLL searchMsEventBLL;
        
        private string pageName = "震源机制页面";

        /// <summary>
        /// 页面名称
        /// </summary>
        public string PageName
        {
            get => pageName;
            set => SetProperty(ref pageName, value);
        }

        /// <summary>
        /// Measured in data units, not pixels. It is half the side of each station square, the
        /// width and height of the event dot, and the scale for label font sizes, so symbols grow
        /// and shrink with zoom.
        /// </summary>
        private double _stationSize = 20;

        /// <summary>
        /// 台站Size
        /// </summary>
        public double StationSize
        {
            get => _stationSize;
            set => SetProperty(ref _stationSize, value);
        }

        /// <summary>
        /// Read only by CreateStationModel, which converts it to an OxyColor channel by channel.
        /// The squares drawn for an event use fixed red or transparent fills instead.
        /// </summary>
        private System.Drawing.Color _stationColor;

        /// <summary>
        /// 台站颜色
        /// </summary>
        public System.Drawing.Color StationColor
        {
            get => _stationColor;
            set => SetProperty(ref _stationColor, value);
        }

        /// <summary>
        /// The four work-area bounds are copied in the constructor. Each drawn coordinate has the
        /// minimums subtracted, so both plot axes start at 0 and run to the area's width and
        /// height.
        /// </summary>
        private double _eAxisMin;

        /// <summary>
        /// E轴Min
        /// </summary>
        public double EAxisMin
        {
            get => _eAxisMin;
            set => SetProperty(ref _eAxisMin, value);
        }

        private double _eAxisMax;

        /// <summary>
        /// E轴Max
        /// </summary>
        public double EAxisMax
        {
            get => _eAxisMax;
            set => SetProperty(ref _eAxisMax, value);
        }

        private double _nAxisMin;

        /// <summary>
        /// N轴Min
        /// </summary>
        public double NAxisMin
        {
            get => _nAxisMin;
            set => SetProperty(ref _nAxisMin, value);
        }

        private double _nAxisMax;

        /// <summary>
        /// N轴Max
        /// </summary>
        public double NAxisMax
        {
            get => _nAxisMax;
            set => SetProperty(ref _nAxisMax, value);
        }

        /// <summary>
        /// 初始化启动核心方法：主要是进行数据初始化，包括对台站的初始化操作 
        /// </summary>
        public ProcessCore pCore { get; set; }
        /// <summary> 
        /// 消息计算和输出
        /// </summary>
        public Factory factory { get; set; }

        /// <summary>
        /// fmMap微震事件的坐标位置存储信息
        /// </summary>
        public FMMap fmMap { get; set; }

        /// <summary>
        /// FM图实现函数
        /// </summary>
        public PlotModel PlotModel { get; set; }

        public const int NumberOfItems = 10;

        /// <summary>
        /// 点数
        /// </summary>
        private int _amplitudePointCount = 361;

        /// <summary>
        /// 点数
        /// </summary>
        public int AplitudePointCount
        {
            get => _amplitudePointCount;
            // This is a plain field assignment. Unlike the other properties, the setter raises no
            // change notification, so a bound view does not see new values.
            set => _amplitudePointCount = value;
        }

        private AxisPolarCollection _axisPolar;

        /// <summary>
        /// 极轴坐标系
        /// </summary>
        public AxisPolarCollection AxisPolar
        {
            get => _axisPolar;
            set => SetProperty(ref _axisPolar, value);
        }


        #region 波形图属性绑定

        //下面的方法主要针对波形部分 也统一放在这里这个地方
        //点与点的距离
        public OxyRect n1105Rect = new OxyRect(3.839883572E7, 4030097.0, 305.4, 2168);
        /// <summary>
        /// Each rectangle is given as left, top, width and height in the same absolute coordinates
        /// as the work area. Right is Left + Width and Bottom is Top + Height, and CreateStationOxy
        /// shifts both corners by EAxisMin and NAxisMin.
        /// </summary>
        public OxyRect n1100Rect = new OxyRect(38397556.72, 4029613.0, 328, 1397);
        public OxyRect n1103Rect = new OxyRect(38398539.02, 4029605.0, 307, 1567);


        public int fontSize = 16;
        #endregion
        #endregion

        public FocalMechanismViewModel(IUnityContainer unityContainer, IEventAggregator ea, ISearchMsEventBLL searchMsEventBLL)
        {
            _dispatcher = unityContainer.Resolve<Dispatcher>();
            _ea = ea;
            this.searchMsEventBLL = searchMsEventBLL;
            #region 震源机制图

            // The bounds are copied once here. Later changes to the project's WorkArea do not move
            // the axes or the offsets that the drawing methods subtract.
            EAxisMin = GlobalConfig.ProjectConfig.WorkArea.EMin;
            EAxisMax = GlobalConfig.ProjectConfig.WorkArea.EMax;
            NAxisMin = GlobalConfig.ProjectConfig.WorkArea.NMin;
            NAxisMax = GlobalConfig.ProjectConfig.WorkArea.NMax;

            PlotModel = new PlotModel { Title = "震源机制" };

            // The axes run from 0 to the area's extent, not from EMin to EMax. With EMin 1000 and
            // EMax 3000 the X axis spans 0 to 2000, and an event at E 1500 is drawn at 500 after
            // the EAxisMin shift used everywhere below.
            LinearAxis xAxis0 = new LinearAxis
            {
                Minimum = 0,
                Maximum = EAxisMax - EAxisMin,
                MajorGridlineColor = OxyColor.FromArgb(40, 0, 0, 139),
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineColor = OxyColor.FromArgb(20, 0, 0, 139),
                MinorGridlineStyle = LineStyle.Solid,
                Position = AxisPosition.Bottom,
                Title = "X-axis"
            };
            PlotModel.Axes.Add(xAxis0);

            // No Position is set, so OxyPlot's default puts this axis on the left as the vertical
            // axis. Its range is the north extent of the work area.
            LinearAxis xAxis1 = new LinearAxis
            {
                Minimum = 0,
                Maximum = NAxisMax - NAxisMin,
                MajorGridlineColor = OxyColor.FromArgb(40, 0, 0, 139),
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineColor = OxyColor.FromArgb(20, 0, 0, 139),
                MinorGridlineStyle = LineStyle.Solid,
                Title = "Y-axis"
            };
            PlotModel.Axes.Add(xAxis1);


            // Builds the station grid in the same zero-based frame as the axes. It must run after
            // the bounds are assigned, because it takes both extents from them.
            SetFacotry(EAxisMax - EAxisMin, NAxisMax - NAxisMin, GlobalConfig.ProjectConfig.StationDic);

            #endregion


        }


        #region 震源机制图
        /// <summary>
        /// Builds one FmGrid spanning 0..XMax by 0..YMax and adds one FMStation per dictionary
        /// entry. It prepares the grid with initZeroCenter and then computeDistance, and passes the
        /// same grid instance to both ProcessCore and Factory. Calling it again replaces pCore and
        /// factory with objects built on a fresh grid.
        /// </summary>
        public void SetFacotry(double XMax, double YMax, Dictionary<string, StationModel> StationDic)
        {

            //第一步：设置initGrid和stationList的值，得到对应的FmGrid
            FmGrid grid_Polygonl = new FmGrid();
            grid_Polygonl.xmin = 0;

            grid_Polygonl.xmax = XMax;

            grid_Polygonl.ymin = 0;

            grid_Polygonl.ymax = YMax;


            // StationCount is set from the dictionary before the list is filled. An empty
            // dictionary gives a count of 0 and an empty list.
            grid_Polygonl.StationCount = StationDic.Count;
            grid_Polygonl.StationList = new List<FMStation>();
            int i = 0;
            foreach (var kvp in StationDic)
            {
                // The index i follows the order in which StationDic yields its entries, so station
                // numbering depends on that enumeration order and not on the keys.
                grid_Polygonl.StationList.Add(new FMStation(i, kvp.Key, XMax, YMax));
                i++;
            }
            grid_Polygonl.initZeroCenter();
            grid_Polygonl.computeDistance();

            //第二步：核心计算对象实例化
            pCore = new ProcessCore(grid_Polygonl);

            ///第三步：计算工厂实例化
            factory = new Factory(grid_Polygonl);





        }




        #endregion

        #region 绘制震源机制图

        private void ConverterData(object obj)
        {


        }

        /// <summary>
        /// Makes sure the event's waveform file is on disk. The file name is cut from fixed
        /// positions of EventTimeStr, which must be at least 19 characters: yyyy-MM-dd, one
        /// separator character, then HH:mm:ss. A shorter string makes Substring throw.
        /// </summary>
        private void CheckEventShowWave(MmEvent mmEvent)
        {
            string event_sDateTimeUTC = mmEvent.EventTimeStr;
            string event_Year = event_sDateTimeUTC.Substring(0, 4);
            string event_Month = event_sDateTimeUTC.Substring(5, 2);
            string event_Day = event_sDateTimeUTC.Substring(8, 2);

            string event_Date = event_Year + event_Month + event_Day;

            // Characters 10 to 12 are taken together, so the separator between date and time stays
            // in the name ahead of the hour. Minutes come from 14-15 and seconds from 17-18, which
            // skips the colons. The stem is HA., then yyyyMMdd, the separator and HHmmss, then .01
            // and GlobalConfig.DataTypeString.
            string fileName = $"HA." + event_Year + event_Month + event_Day + event_sDateTimeUTC.Substring(10, 3) +
                event_sDateTimeUTC.Substring(14, 2) + event_sDateTimeUTC.Substring(17, 2) + "." + $"01{GlobalConfig.DataTypeString}";

            // Both folders are per day under their configured roots. SetEventPhases builds the
            // same day folder under MseedFilePath to find the JSON that sits beside the waveform.
            string data12folderPath = GlobalConfig.ProjectConfig.MseedFilePath + "\\" + event_Date + "\\";
            string txtFileName = GlobalConfig.ProjectConfig.TxtFilePath + "\\" + event_Date + "\\" + fileName + ".txt";

            if (!File.Exists(data12folderPath + fileName + ".mseed"))
            {
                if (!Directory.Exists(data12folderPath))
                {
                    Directory.CreateDirectory(data12folderPath);
                }

                //从数据库获取波形并且写到data12文件下
                searchMsEventBLL.DownLoadWavedata(event_sDateTimeUTC, data12folderPath, fileName, GlobalConfig.UseWaveDataTable);

                // Only the folder for the text file is created here. This method does not write
                // the .txt file itself.
                if (!File.Exists(txtFileName))
                {
                    if (!Directory.Exists(Path.GetDirectoryName(txtFileName)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(txtFileName));
                    }
                }
            }
        }

        /// <summary>
        /// 绘制震源机制图
        /// </summary>
        /// <param name="obj"></param>
        private void ShowEventFocalMechanism(object obj)
        {

            #region 震源机制图 将point的坐标转化为对应的地理坐标

            // These are the offsets for the fault symbols in plot units. Strike-slip lines sit 10
            // units on either side of the event, and every line reaches 50 units each way along
            // its length before rotation.
            double point_X_r2Center = 10;
            double point_Y_r2Center = 50;

            FracturePoint p1 = new FracturePoint(0, 0);
            FracturePoint p2 = new FracturePoint(0, 0);

            // Drops every annotation, including the station squares and rectangles from the
            // previous event, so each call draws one event from scratch.
            PlotModel.Annotations.Clear();
            //MmEvent.Direction位置为0或者180都为南北走向，位置为90或者270都为东西走向
            MmEvent CurMmEvent = (MmEvent)obj;
            // Runs before SetEventPhases, which reads the JSON from the same day folder.
            // CreateStationOxy later colours the stations from the Phases that SetEventPhases
            // fills.
            CheckEventShowWave(CurMmEvent);
            //根据走向角验证当前位置
            //转化为圆心位置为(0,0)的平面直角坐标系

            //根据FocalType==0 1 2 来判定走滑，倾滑 张裂
            SetEventPhases(CurMmEvent);
            ComputeFM(CurMmEvent);
            // Each case adds line annotations in the zero-based frame, turned clockwise by
            // Direction degrees about the event. A FocalType that matches none of these cases adds
            // no fault symbol, so only the rectangles, the event dot and the stations are drawn.
            switch (CurMmEvent.FocalType)
            {
                case FocalMechanismType.strikeslip://走滑
                                                   //计算两个端点坐标
                    FractureLine fractureLine1 = new FractureLine();
                    // Worked example with Direction 90: the offsets (10, -50) and (10, 50) from
                    // the event turn to (-50, -10) and (50, -10). A line that ran north-south now
                    // runs east-west, 10 units south of the event.
                    fractureLine1.p1 = new FracturePoint((float)(CurMmEvent.X - EAxisMin + point_X_r2Center), (float)(CurMmEvent.Y - point_Y_r2Center - NAxisMin));
                    fractureLine1.p2 = new FracturePoint((float)(CurMmEvent.X - EAxisMin + point_X_r2Center), (float)(CurMmEvent.Y + point_Y_r2Center - NAxisMin));

                    p1 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine1.p1, CurMmEvent.Direction);
                    p2 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine1.p2, CurMmEvent.Direction);

                    fractureLine1.p1 = new FracturePoint(p1.X, p1.Y);
                    fractureLine1.p2 = new FracturePoint(p2.X, p2.Y);

                    //目前由于旋转出来的坐标不会在一个点，所以只能取一部分拟合

                    PlotModel.Annotations.Add(CreateStrikeSlipModel(fractureLine1));
                    //绘制另一个点的走滑线条

                    FractureLine fractureLine2 = new FractureLine();
                    // The mirror segment, 10 units on the other side, is built and turned the same
                    // way. With Direction 90 it ends up 10 units north, so the two black lines
                    // stay parallel.
                    fractureLine2.p1 = new FracturePoint((float)(CurMmEvent.X - EAxisMin - point_X_r2Center), (float)(CurMmEvent.Y - point_Y_r2Center - NAxisMin));
                    fractureLine2.p2 = new FracturePoint((float)(CurMmEvent.X - EAxisMin - point_X_r2Center), (float)(CurMmEvent.Y + point_Y_r2Center - NAxisMin));

                    p1 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine2.p1, CurMmEvent.Direction);
                    p2 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine2.p2, CurMmEvent.Direction);

                    fractureLine2.p1 = new FracturePoint(p1.X, p1.Y);
                    fractureLine2.p2 = new FracturePoint(p2.X, p2.Y);

                    PlotModel.Annotations.Add(CreateStrikeSlipModel(fractureLine2));

                    break;
                case FocalMechanismType.dipslip://倾滑
                    // Dip-slip draws one segment through the event itself, with no sideways
                    // offset, in blue through CreateDipSlipModel.
                    FractureLine fractureLine3 = new FractureLine();
                    fractureLine3.p1 = new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - point_Y_r2Center - NAxisMin));
                    fractureLine3.p2 = new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y + point_Y_r2Center - NAxisMin));

                    p1 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine3.p1, CurMmEvent.Direction);
                    p2 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine3.p2, CurMmEvent.Direction);

                    fractureLine3.p1 = new FracturePoint(p1.X, p1.Y);
                    fractureLine3.p2 = new FracturePoint(p2.X, p2.Y);

                    PlotModel.Annotations.Add(CreateDipSlipModel(fractureLine3));
                    break;
                case FocalMechanismType.Tensile://张裂
                                                //柱状走滑带走滑  圆

                    FractureLine fractureLine4 = new FractureLine();
                    // Tensile adds a red circle 10 units wide at the event first. It then adds one
                    // red line through the event, built like the dip-slip segment.
                    PlotModel.Annotations.Add(CreateTensileModel(CurMmEvent, EAxisMin, NAxisMin));

                    fractureLine4.p1 = new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - point_Y_r2Center - NAxisMin));
                    fractureLine4.p2 = new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y + point_Y_r2Center - NAxisMin));

                    p1 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine4.p1, CurMmEvent.Direction);
                    p2 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine4.p2, CurMmEvent.Direction);

                    fractureLine4.p1 = new FracturePoint(p1.X, p1.Y);
                    fractureLine4.p2 = new FracturePoint(p2.X, p2.Y);

                    PlotModel.Annotations.Add(CreateLineModel(fractureLine4));

                    break;
                // Tensile_strikeslip draws the same two offset black lines as strikeslip, with
                // nothing extra for the tensile part.
                case FocalMechanismType.Tensile_strikeslip:

                    FractureLine fractureLine6 = new FractureLine();
                    fractureLine6.p1 = new FracturePoint((float)(CurMmEvent.X - EAxisMin + point_X_r2Center), (float)(CurMmEvent.Y - point_Y_r2Center - NAxisMin));
                    fractureLine6.p2 = new FracturePoint((float)(CurMmEvent.X - EAxisMin + point_X_r2Center), (float)(CurMmEvent.Y + point_Y_r2Center - NAxisMin));

                    p1 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine6.p1, CurMmEvent.Direction);
                    p2 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine6.p2, CurMmEvent.Direction);

                    fractureLine6.p1 = new FracturePoint(p1.X, p1.Y);
                    fractureLine6.p2 = new FracturePoint(p2.X, p2.Y);

                    //目前由于旋转出来的坐标不会在一个点，所以只能取一部分拟合

                    PlotModel.Annotations.Add(CreateStrikeSlipModel(fractureLine6));
                    //绘制另一个点的走滑线条

                    FractureLine fractureLine8 = new FractureLine();
                    fractureLine8.p1 = new FracturePoint((float)(CurMmEvent.X - EAxisMin - point_X_r2Center), (float)(CurMmEvent.Y - point_Y_r2Center - NAxisMin));
                    fractureLine8.p2 = new FracturePoint((float)(CurMmEvent.X - EAxisMin - point_X_r2Center), (float)(CurMmEvent.Y + point_Y_r2Center - NAxisMin));

                    p1 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine8.p1, CurMmEvent.Direction);
                    p2 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine8.p2, CurMmEvent.Direction);

                    fractureLine8.p1 = new FracturePoint(p1.X, p1.Y);
                    fractureLine8.p2 = new FracturePoint(p2.X, p2.Y);

                    PlotModel.Annotations.Add(CreateStrikeSlipModel(fractureLine8));

                    break;


            }

            //增加台站位置绘制
            CreateStationOxy(CurMmEvent);

            //点击Events列表里面的事件更新图片显示number
            PlotModel.InvalidatePlot(true);

            #endregion
        }
        /// <summary>
        /// 更新事件参数 FM
        /// </summary>
        public void ShowEventInfo()
        {
            //点击Events列表里面的事件更新图片显示number
            PlotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// 绕指定点旋转
        /// </summary>
        /// <param name="origin">旋转点</param>
        /// <param name="rePoint">被旋转点</param>
        /// <param name="angle">被旋转角度</param>
        /// <returns></returns>
        private System.Drawing.PointF PointRotate(System.Drawing.PointF origin, System.Drawing.PointF rePoint, double angle)
        {

            // The angle goes straight into Math.Cos and Math.Sin, so it is in radians, and the
            // turn is counterclockwise. Origin (0, 0), point (10, 0) and angle π/2 give (0, 10).
            // The FracturePoint overload below takes degrees and turns the other way.
            float X = (float)((rePoint.X - origin.X) * Math.Cos(angle) - (rePoint.Y - origin.Y) * Math.Sin(angle) + origin.X); float Y = (float)((rePoint.X - origin.X) * Math.Sin(angle) + (rePoint.Y - origin.Y) * Math.Cos(angle) + origin.Y);
            return new System.Drawing.PointF(X, Y);

        }

        /// <summary>
        /// 绕原点旋转点
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="rePoint"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        private FracturePoint PointRotate(FracturePoint origin, FracturePoint rePoint, double angle)
        {
            // Degrees are converted to radians and negated, which gives a clockwise turn in the
            // y-up plot frame. With origin (0, 0), point (0, 50) and angle 90, cos(-θ) is 0 and
            // sin(-θ) is -1. So x1 = 0·0 - 50·(-1) = 50 and y1 = 0, which turns north into east.
            FracturePoint pr = new FracturePoint();
            double theta = angle * Math.PI / 180;
            double x1 = (rePoint.X - origin.X) * Math.Cos(-theta) - (rePoint.Y - origin.Y) * Math.Sin(-theta) + origin.X;
            double y1 = (rePoint.X - origin.X) * Math.Sin(-theta) + (rePoint.Y - origin.Y) * Math.Cos(-theta) + origin.Y;
            pr.X = (float)x1;
            pr.Y = (float)y1;
            return pr;
        }


        /// <summary>
        /// 用二项分布讨论震源机制解
        /// </summary>
        /// <param name="mmEvent"></param>
        /// <param name="BaseX"></param>
        /// <param name="BaseY"></param>
        public ComputationResult MmEventCalFocalMechanism(MmEvent mmEvent, double BaseX, double BaseY)
        {

            FMMap t_fmMap = new FMMap();

            t_fmMap.X = mmEvent.X - BaseX;
            t_fmMap.Y = mmEvent.Y - BaseY;
            t_fmMap.R = mmEvent.RMS;

            // Stations are split by polarity the same way CreateFM does. A value of exactly -1
            // goes to negStation, and any other value, 0 included, goes to posStation.
            foreach (var item in mmEvent.Phases)
            {
                if (item.Value == -1) t_fmMap.negStation.Add(item.Key);
                else t_fmMap.posStation.Add(item.Key);
            }


            return null;
        }

        public void SetShowWaveModelFromSqLite(MmEvent cm)
        {

        }

        public void SetShowWaveModel(MmEvent cm)
        {


        }

        #endregion

        #region PlotModel相关
        /// <summary>
        ///  绘制台站分布
        /// </summary>
        /// <param name="cm"></param>
        public void CreateStationOxy(MmEvent cm)
        {
            // The two outlines come from the fixed n1100Rect and n1103Rect fields, shifted into
            // the zero-based frame. They are added on every call, so calling this method without
            // clearing the annotations first adds a second copy of each.
            RectangleAnnotation new1100 = new RectangleAnnotation();
            new1100.MinimumX = n1100Rect.Left - EAxisMin;
            new1100.MaximumX = n1100Rect.Right - EAxisMin;

            // OxyRect.Bottom is Top plus Height, so for n1100Rect the Y values are Top + 1397 and
            // Top. Both are shifted by NAxisMin.
            new1100.MinimumY = n1100Rect.Bottom - NAxisMin;
            new1100.MaximumY = n1100Rect.Top - NAxisMin;

            // Alpha 0 makes the inside transparent, leaving only the magenta stroke and the label.
            new1100.Fill = OxyColor.FromArgb(0, 0, 0, 0);
            new1100.StrokeThickness = 2;
            new1100.Stroke = OxyColor.FromArgb(255, 255, 0, 255);
            new1100.Text = "N1100";
            PlotModel.Annotations.Add(new1100);

            RectangleAnnotation new1103 = new RectangleAnnotation();
            new1103.MinimumX = n1103Rect.Left - EAxisMin;
            new1103.MaximumX = n1103Rect.Right - EAxisMin;

            new1103.MinimumY = n1103Rect.Bottom - NAxisMin;
            new1103.MaximumY = n1103Rect.Top - NAxisMin;

            new1103.Fill = OxyColor.FromArgb(0, 0, 0, 0);
            new1103.StrokeThickness = 2;
            new1103.Stroke = OxyColor.FromArgb(255, 255, 0, 255);
            new1103.Text = "N1103";
            PlotModel.Annotations.Add(new1103);
            ///增加事件位置绘制
            PlotModel.Annotations.Add(CreateEventModelOxy(cm));


            // Each phase entry whose upper-cased key matches a StationDic key gets one square at
            // that station's E and N. Phases for stations missing from the dictionary are skipped.
            foreach (var item in cm.Phases)
            {
                // The search scans the whole dictionary for every phase. It compares keys exactly
                // after upper-casing only the phase key; the dictionary's own keys are not
                // case-folded.
                IEnumerable<KeyValuePair<string, StationModel>> ke = global::Zenrozo.EWS.Client.Common.GlobalConfig.ProjectConfig.StationDic.Where(sd => sd.Key == item.Key.ToUpper());
                if (ke.Count() > 0)
                {
                    var sm = ke.First().Value;

                    // A positive first motion, 0 included as the solver counts it, is filled red.
                    // A value of -1 gives a transparent square that shows only its black outline.
                    if (item.Value != -1)
                    {

                        PlotModel.Annotations.Add(CreatePolygon(sm.Name, sm.E - EAxisMin, sm.N - NAxisMin, StationSize, OxyColors.Red));
                    }
                    else
                    {
                        PlotModel.Annotations.Add(CreatePolygon(sm.Name, sm.E - EAxisMin, sm.N - NAxisMin, StationSize, OxyColors.Transparent));
                    }

                }
            }


        }

        public void CreateStationLv(MmEvent cm)
        {

        }

        public void ShowStationLv(object o)
        {

        }
        /// <summary>
        ///  绘制一个微剧活动产生的震源机制解图形对象
        /// </summary>
        /// <param name="mm"></param>
        /// <returns></returns>
        public EllipseAnnotation CreateEventModelOxy(MmEvent mm)
        {
            // Width and Height are in data units and share StationSize with the station squares.
            // With the default 20 the green dot is 20 units across, while the squares are 40 units
            // wide.
            EllipseAnnotation annotation = new EllipseAnnotation();
            annotation.X = mm.X - EAxisMin;
            annotation.Y = mm.Y - NAxisMin;
            annotation.Width = StationSize;
            annotation.Height = StationSize;
            annotation.Fill = OxyColor.FromArgb(255, 0, 128, 0);

            return annotation;
        }
        /// <summary>
        ///  在PlotModel加对应图形
        /// </summary>
        /// <param name="text"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="size"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public PolygonAnnotation CreatePolygon(string text, double x, double y, double size, OxyColor color)
        {
            // Builds a square with sides of 2·size, centred on (x, y). The corners are listed
            // counterclockwise from the lower left, and the label sits at the centre.
            PolygonAnnotation annotation = new PolygonAnnotation();

            // The label is the name without its first character. A one-character name gives an
            // empty label, and an empty name makes Substring(1) throw.
            annotation.Text = text.Substring(1);
            annotation.TextPosition = new DataPoint(x, y);
            annotation.TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Center;
            annotation.TextVerticalAlignment = OxyPlot.VerticalAlignment.Middle;
            // The font size follows the square: a size of 20 gives 14.
            annotation.FontSize = size * 0.7;
            annotation.Font = "Arail";

            annotation.Fill = color;
            annotation.StrokeThickness = 2;
            annotation.Stroke = OxyColors.Black;

            annotation.Points.Add(new DataPoint(x - size, y - size));
            annotation.Points.Add(new DataPoint(x + size, y - size));
            annotation.Points.Add(new DataPoint(x + size, y + size));
            annotation.Points.Add(new DataPoint(x - size, y + size));

            return annotation;
        }

        /// <summary>
        /// 添加FM并绘制形状
        /// </summary>
        /// <param name="mmEvent"></param>
        /// <returns></returns>
        public PolygonAnnotation AddFocalMechaismModel(MmEvent mmEvent)
        {
            // The ellipse is centred on the event in the zero-based frame, with semi-axes of 50
            // and 30 units. Before rotation the major axis points east.
            double x = mmEvent.X - EAxisMin;
            double y = mmEvent.Y - NAxisMin;
            // Direction is in degrees; the outline is turned in radians.
            double AngleOfRotation = mmEvent.Direction * Math.PI / 180;
            double MajorAxisLength = 50f;
            double MinorAxisLength = 30f;

            return GeneratePolygonAsEllipse(x, y, AngleOfRotation, MajorAxisLength, MinorAxisLength);

        }
        /// <summary>
        ///  绘制震源机制图形 
        /// </summary>
        /// <param name="xCenter"></param>
        /// <param name="yCenter"></param>
        /// <param name="AngleOfRotation"></param>
        /// <param name="MajorAxisLength"></param>
        /// <param name="MinorAxisLength"></param>
        /// <returns></returns>
        private PolygonAnnotation GeneratePolygonAsEllipse(double xCenter, double yCenter, double AngleOfRotation, double MajorAxisLength, double MinorAxisLength)
        {
            PolygonAnnotation newAnnotation = new PolygonAnnotation();
            newAnnotation.Fill = OxyColor.FromArgb(0, 0, 0, 0);
            newAnnotation.Stroke = OxyColors.Blue;
            newAnnotation.StrokeThickness = 2;
            // Steps by 2π/200 radians, so the outline has about 200 vertices, and the polygon
            // closes back onto its first point.
            double t = Math.PI * 2 / 200;
            double a = MajorAxisLength;
            double b = MinorAxisLength;



            double x = xCenter;
            double y = yCenter;
            for (double theta = 0d; theta < 2 * Math.PI; theta += t)
            {
                // AngleOfRotation is used directly in Math.Cos and Math.Sin, so it is taken as
                // radians here, not degrees. The outline is turned clockwise, as PointRotate turns
                // the fault lines.
                var X = a * Math.Cos(AngleOfRotation) * Math.Cos(theta) + b * Math.Sin(AngleOfRotation) * Math.Sin(theta) + x;

                var Y = b * Math.Cos(AngleOfRotation) * Math.Sin(theta) - a * Math.Sin(AngleOfRotation) * Math.Cos(theta) + y;
                // Worked example with a = 50, b = 30 and AngleOfRotation π/2: at theta 0 the point
                // is (x, y - 50), and at theta π/2 it is (x + 30, y). The major axis now points
                // south and the minor axis east.
                newAnnotation.Points.Add(new DataPoint(X, Y));
            }
            return newAnnotation;
        }

        /// <summary>
        /// Draws a smaller strike-slip pair than ShowEventFocalMechanism does, turned by Direction
        /// degrees through the FracturePoint overload of PointRotate. It adds to PlotModel without
        /// clearing or redrawing, so the lines appear only after InvalidatePlot is called.
        /// </summary>
        public void DrawStrikeSlip(MmEvent CurMmEvent)
        {
            FractureLine fractureLine1 = new FractureLine();
            // These segments are shifted to the work-area corner like the other symbols, ±2 units
            // across and ±10 units along.
            fractureLine1.p1 = new FracturePoint((float)(CurMmEvent.X - EAxisMin + 2f), (float)(CurMmEvent.Y - NAxisMin - 10));
            fractureLine1.p2 = new FracturePoint((float)(CurMmEvent.X - EAxisMin + 2f), (float)(CurMmEvent.Y - NAxisMin + 10));

            var t1 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine1.p1, CurMmEvent.Direction);
            var t2 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine1.p2, CurMmEvent.Direction);

            fractureLine1.p1 = new FracturePoint(t1.X, t1.Y);
            fractureLine1.p2 = new FracturePoint(t2.X, t2.Y);
            PlotModel.Annotations.Add(CreateStrikeSlipModel(fractureLine1));

            FractureLine fractureLine2 = new FractureLine();
            fractureLine2.p1 = new FracturePoint((float)(CurMmEvent.X - EAxisMin - 2f), (float)(CurMmEvent.Y - NAxisMin - 10));
            fractureLine2.p2 = new FracturePoint((float)(CurMmEvent.X - EAxisMin - 2f), (float)(CurMmEvent.Y - NAxisMin + 10));

            t1 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine2.p1, CurMmEvent.Direction);
            t2 = PointRotate(new FracturePoint((float)(CurMmEvent.X - EAxisMin), (float)(CurMmEvent.Y - NAxisMin)), fractureLine2.p2, CurMmEvent.Direction);

            fractureLine2.p1 = new FracturePoint(t1.X, t1.Y);
            fractureLine2.p2 = new FracturePoint(t2.X, t2.Y);

            PlotModel.Annotations.Add(CreateStrikeSlipModel(fractureLine2));
        }
        /// <summary>
        ///  绘制走滑线条
        /// </summary>
        /// <param name="fractureLine"></param>
        /// <returns></returns>
        public LineAnnotation CreateStrikeSlipModel(FractureLine fractureLine)
        {
            // The line is stored as slope and intercept, clipped to the segment between p1 and p2
            // (SetSegment). If both end points share the same X, the division gives infinity or
            // NaN, and SetSegment draws the segment as a vertical line instead.
            double k = (fractureLine.p2.Y - fractureLine.p1.Y) / (fractureLine.p2.X - fractureLine.p1.X);
            // Worked example: p1 (0, 0) and p2 (10, 20) give k = 20/10 = 2 and b = 20 - 2·10 = 0.
            // The line is y = 2x, clipped by SetSegment to x from 0 to 10.
            double b = fractureLine.p2.Y - k * fractureLine.p2.X;
            LineAnnotation annotation = new LineAnnotation();

            LinearAxis newAxis = new LinearAxis();
            annotation.Intercept = b;
            annotation.Slope = k;
            annotation.Color = OxyColors.Black;
            SetSegment(annotation, fractureLine);
            annotation.LineStyle = OxyPlot.LineStyle.Solid;
            annotation.StrokeThickness = 2;

            return annotation;
        }

        /// <summary>
        /// 绘制倾滑线条
        /// </summary>
        /// <param name="fractureLine"></param>
        /// <returns></returns>
        public LineAnnotation CreateDipSlipModel(FractureLine fractureLine)
        {
            // Uses the same slope-intercept construction and clipping as CreateStrikeSlipModel;
            // only the colour differs, blue instead of black.
            double k = (fractureLine.p2.Y - fractureLine.p1.Y) / (fractureLine.p2.X - fractureLine.p1.X);
            double b = fractureLine.p2.Y - k * fractureLine.p2.X;

            LineAnnotation annotation = new LineAnnotation();

            LinearAxis newAxis = new LinearAxis();

            annotation.Intercept = b;
            annotation.Slope = k;
            annotation.Color = OxyColors.Blue;
            SetSegment(annotation, fractureLine);
            annotation.LineStyle = OxyPlot.LineStyle.Solid;
            annotation.StrokeThickness = 2;

            return annotation;
        }
        /// <summary>
        /// 绘制张裂模型
        /// </summary>
        /// <param name="mmEvent"></param>
        /// <param name="baseX"></param>
        /// <param name="baseY"></param>
        /// <returns></returns>
        public EllipseAnnotation CreateTensileModel(MmEvent mmEvent, double baseX, double baseY)
        {
            EllipseAnnotation annotation = new EllipseAnnotation();
            // baseX and baseY act as EAxisMin and NAxisMin. The circle lands in the zero-based
            // frame only when those values are passed, as ShowEventFocalMechanism does.
            annotation.X = mmEvent.X - baseX;
            annotation.Y = mmEvent.Y - baseY;
            annotation.StrokeThickness = 2;
            annotation.Stroke = OxyColors.Red;
            annotation.Fill = OxyColor.FromArgb(0, 0, 0, 0);
            // The circle is a fixed 10 data units wide and high, unlike the event dot, whose size
            // follows StationSize.
            annotation.Width = 10;
            annotation.Height = 10;

            return annotation;
        }
        /// <summary>
        /// 绘制线条
        /// </summary>
        /// <param name="fractureLine"></param>
        /// <returns></returns>
        private LineAnnotation CreateLineModel(FractureLine fractureLine)
        {
            // Uses the same construction as CreateDipSlipModel but draws in red. It is used for
            // the line through a tensile event.
            double k = (fractureLine.p2.Y - fractureLine.p1.Y) / (fractureLine.p2.X - fractureLine.p1.X);
            double b = fractureLine.p2.Y - k * fractureLine.p2.X;
            LineAnnotation annotation = new LineAnnotation();
            LinearAxis newAxis = new LinearAxis();
            annotation.Intercept = b;
            annotation.Slope = k;
            annotation.Color = OxyColors.Red;
            SetSegment(annotation, fractureLine);
            annotation.LineStyle = OxyPlot.LineStyle.Solid;
            annotation.StrokeThickness = 2;
            return annotation;
        }

        /// <summary>
        /// Clips the line to the X range of the segment, whichever end lies further east. A
        /// segment with both ends at the same X, a north-south strike, has no slope and is drawn
        /// as a vertical line between its two Y values.
        /// </summary>
        private static void SetSegment(LineAnnotation annotation, FractureLine fractureLine)
        {
            // Without MinimumX and MaximumX, OxyPlot would extend the line across the whole plot
            // area. Taking Max and Min means it does not matter which end point is p1.
            annotation.MaximumX = Math.Max(fractureLine.p1.X, fractureLine.p2.X);
            annotation.MinimumX = Math.Min(fractureLine.p1.X, fractureLine.p2.X);
            if (fractureLine.p1.X == fractureLine.p2.X)
            {
                // Direction 0 is the plain case that reaches this branch: cos 0 is 1 and sin 0 is
                // 0, so both rotated ends keep the same X.
                annotation.Type = LineAnnotationType.Vertical;
                annotation.X = fractureLine.p1.X;
                annotation.MaximumY = Math.Max(fractureLine.p1.Y, fractureLine.p2.Y);
                annotation.MinimumY = Math.Min(fractureLine.p1.Y, fractureLine.p2.Y);
            }
        }
        #endregion

        /// <summary>
        /// 为事件生成震源机制波形 
        /// </summary>
        /// <param name="mmEvent"></param>
        public void SetEventPhases(MmEvent mmEvent)
        {
            #region 根据后台计算的json文件计算震源 数据样式 json文件中的这部分数据
            //"phases": [
            //{
            //  "corner_freq": 20.02463500591391,
            //  "first_motion": 1,//1:表示相同，-1表示相反 不清楚
            //  "first_motion_direct": 1,
            //   "fmd_dip": 1.523768989532132,
            //   "fmd_semi_period": 4.764000000004424,
            //   "fmd_type": "detected",
            //   "id": "WW1103",
            //   "pt_type": "P"
            ///在这里需要获取两个参数 DominantFreq 主频率 矩震级需要  ;Phases里面的值 first_motion_direct 相同为-1插值为1
            ///修改Event_Time:SearchMsEvent()->SearchMsEventBackgroundWorker_DoWork()->结果集合
            #endregion

            var event_sDateTimeUTC = mmEvent.EventTimeStr;
            // Uses the same fixed-position parse of EventTimeStr as CheckEventShowWave, so the
            // JSON name is the waveform name with .json after the data type suffix.
            var event_Year = event_sDateTimeUTC.Substring(0, 4);
            var event_Month = event_sDateTimeUTC.Substring(5, 2);
            var event_Day = event_sDateTimeUTC.Substring(8, 2);

            string event_Date = event_Year + event_Month + event_Day;

            ///需要根据波形文件的路径设置该文件的json文件路径
            string filename = $"HA." + event_Year + event_Month + event_Day + event_sDateTimeUTC.Substring(10, 3) +
              event_sDateTimeUTC.Substring(14, 2) + event_sDateTimeUTC.Substring(17, 2) + "." + $"01{GlobalConfig.DataTypeString}.json";

            // The JSON is looked for in the waveform's day folder under MseedFilePath.
            var mseedFiletempPath = GlobalConfig.ProjectConfig.MseedFilePath + "\\" + event_Date + "\\" + filename;
          
            //Step1:先判断对应的JSON文件是否存在，如果存在则读取计算，如果不存在则等着读取计算
            if (File.Exists(mseedFiletempPath))
            {

              
                // When the file is absent nothing on mmEvent changes. Phases and DominantFreq keep
                // the values they held before, and CreateStationOxy colours stations from those.
                using (StreamReader sr = File.OpenText(mseedFiletempPath))
                {
                    mmEvent.JsonFile = mseedFiletempPath;
                    JsonTextReader reader = new JsonTextReader(sr);
                    // The file must hold a JSON array whose first element is the event object with
                    // a phases array. Any other top-level shape makes these casts throw.
                    var obj = (JArray)JToken.ReadFrom(reader);

                    JObject phasesObje = (JObject)obj[0];

                    mmEvent.SetEnergy();
                    // DominantFreq is reset to 15 before the phase loop. It stays 15 when no phase
                    // carries fmd_semi_period.
                    mmEvent.DominantFreq = 15;

               
                    // Phases is replaced with a new dictionary, so polarities from an earlier read
                    // of the same event do not carry over.
                    mmEvent.Phases = new Dictionary<string, int>();

                    List<double> semi_periods = new List<double>();

                    var phasesArray = JArray.FromObject(phasesObje["phases"]);
                    List<double> doubleList = new List<double>();

                    for (int i = 0; i < phasesArray.Count; i++)
                    {
                        if (phasesArray[i]["first_motion_direct"] != null)
                        {
                            // The key is characters 3 to 5 of the id, so the sample id WW1103
                            // gives 103. Dictionary.Add throws ArgumentException when two phases
                            // share those three characters and both have first_motion_direct, and
                            // int.Parse rejects a value such as 1.0.
                            mmEvent.Phases.Add(phasesArray[i]["id"].ToString().Substring(3, 3), int.Parse(phasesArray[i]["first_motion_direct"].ToString()));
                        }
                        if (phasesArray[i]["fmd_semi_period"] != null)
                        {
                            // Each fmd_semi_period is parsed with double.Parse in the current
                            // culture. Phases without one add nothing here, but can still add a
                            // polarity above.
                            semi_periods.Add(double.Parse(phasesArray[i]["fmd_semi_period"].ToString()));
                        }

                    }

                    //去掉最大值和最小值 然后求平均值获取主频率
                    if (semi_periods.Count > 0)
                    {
                        // With more than three values, one smallest and one largest are removed
                        // and the rest are averaged: 4, 5, 6, 9 leaves 5 and 6, giving 5.5.
                        // List.Remove drops only the first match, so 4, 4, 6, 9 keeps one 4 and
                        // gives 5. With one to three values the result is 0.
                        if (semi_periods.Count > 3)
                        {
                            double maxValue = semi_periods.Min();
                            double minValue = semi_periods.Max();
                            semi_periods.Remove(maxValue);
                            semi_periods.Remove(minValue);
                            mmEvent.DominantFreq = semi_periods.Sum() / semi_periods.Count;
                        }
                        else
                        {
                            mmEvent.DominantFreq = 0;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// JSON格式数据转化为震源解类型 包含了震源机制里面求解数据的时候的几个参数变量
        /// </summary>
        /// <param name="jsonFile"></param>
        /// <returns></returns>
        public MmEvent Json2MmEvent(string jsonFile)
        {
            // Builds a new MmEvent from a JSON file with the layout SetEventPhases reads. It also
            // takes time, position, magnitude and RMS from the event object, and applies the same
            // polarity and dominant-value rules as SetEventPhases.
            using (StreamReader sr = File.OpenText(jsonFile))
            {
                var mmEvent = new MmEvent();

                mmEvent.JsonFile = jsonFile;

                //同时还可以通过对Json文件的获取获取到对应的waveform图的绝对路径
                //拼接使用字符串去除波形的后缀.向左和向右截掉最后一个字符，然后再拼接上.txt
                string fileDirectoryPath = System.IO.Path.GetDirectoryName(jsonFile);
                // TrimEnd removes every trailing B and then every trailing A, so a stem ending in
                // A, B or AB loses those letters before .txt is added. The text path points into
                // the JSON's own folder.
                string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(jsonFile).TrimEnd('B').TrimEnd('A');

                string txtFilePath = fileDirectoryPath + "\\" + fileNameWithoutExtension + ".txt";

                //赋值震源解的路径信息
                mmEvent.AsciiFile = txtFilePath;

                //来自与json文件的内容，去除了文件夹GeoDateTime、Degrees、DefocusingRadius、Amplitude  这几个属性
                JsonTextReader reader = new JsonTextReader(sr);
                var obj = (JArray)(JToken.ReadFrom(reader));

                JObject phasesObje = (JObject)obj[0];


                //Event_Time:2021-04-01 11:27:50,Latitude:2924213.762,Longitude:39398072.191,Altitude:-342,Ml:null,Source:mm/fp/zx2/01_FP_UTC.true.xml

                var sDateTimeUTC = phasesObje["otime"].ToString();
                // DateTime.Parse uses the current culture. The raw otime string is also kept as
                // EventTimeStr, which CheckEventShowWave and SetEventPhases later cut at fixed
                // positions.
                mmEvent.EventTime = DateTime.Parse(sDateTimeUTC);
                mmEvent.EventTimeStr = sDateTimeUTC;
                // X and Y come from lon and lat, and the drawing methods later subtract EAxisMin
                // and NAxisMin from them, so they must be in the work area's units. A missing key
                // makes the indexer return null and ToString throw, and a JSON null ml gives an
                // empty string that double.Parse rejects.
                mmEvent.X = double.Parse(phasesObje["lon"].ToString());
                mmEvent.Y = double.Parse(phasesObje["lat"].ToString());
                mmEvent.Z = double.Parse(phasesObje["depth"].ToString());
                mmEvent.ML = double.Parse(phasesObje["ml"].ToString());
                mmEvent.RMS = double.Parse(phasesObje["rms"].ToString());
                mmEvent.SetEnergy();
                mmEvent.DominantFreq = 15;

                mmEvent.Phases = new Dictionary<string, int>();

                List<double> semi_periods = new List<double>();

                var phasesArray = JArray.FromObject(phasesObje["phases"]);
                List<double> doubleList = new List<double>();

                for (int i = 0; i < phasesArray.Count; i++)
                {
                    if (phasesArray[i]["first_motion_direct"] != null)
                    {
                        // Same key rule and duplicate behaviour as in SetEventPhases: characters 3
                        // to 5 of the id, and Add throws on a repeated key.
                        mmEvent.Phases.Add(phasesArray[i]["id"].ToString().Substring(3, 3), int.Parse(phasesArray[i]["first_motion_direct"].ToString()));
                    }
                    if (phasesArray[i]["fmd_semi_period"] != null)
                    {
                        semi_periods.Add(double.Parse(phasesArray[i]["fmd_semi_period"].ToString()));
                    }

                }

                //去掉最大值和最小值 然后求平均值获取主频率
                if (semi_periods.Count > 0)
                {
                    // Same trimmed mean as in SetEventPhases. One to three values give 0, and none
                    // leave the 15 set above.
                    if (semi_periods.Count > 3)
                    {
                        double maxValue = semi_periods.Min();
                        double minValue = semi_periods.Max();
                        semi_periods.Remove(maxValue);
                        semi_periods.Remove(minValue);
                        mmEvent.DominantFreq = semi_periods.Sum() / semi_periods.Count;
                    }
                    else
                    {
                        mmEvent.DominantFreq = 0;
                    }
                }

                return mmEvent;
            }
        }

        /// <summary>
        /// JSON格式的震源解波形文件读取
        /// </summary>
        /// <param name="jsonFile"></param>
        /// <returns></returns>
        public MmEvent Json2MmEventWithPara(string jsonFile)
        {
            // Unlike Json2MmEvent, this sets no time, position, magnitude or RMS. DominantFreq is
            // not set to 15 here, and the method also reads the amps array.
            using (StreamReader sr = File.OpenText(jsonFile))
            {
                var mmEvent = new MmEvent();

                mmEvent.JsonFile = jsonFile;

                //同时还可以通过对Json文件的获取获取到对应的waveform图的绝对路径
                //拼接使用字符串去除波形的后缀.向左和向右截掉最后一个字符，然后再拼接上.txt
                string fileDirectoryPath = System.IO.Path.GetDirectoryName(jsonFile);
                string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(jsonFile).TrimEnd('B').TrimEnd('A');

                string txtFilePath = fileDirectoryPath + "\\" + fileNameWithoutExtension + ".txt";

                //赋值震源解的路径信息
                mmEvent.AsciiFile = txtFilePath;



                //来自与json文件的内容，去除了文件夹GeoDateTime、Degrees、DefocusingRadius、Amplitude  这几个属性
                JsonTextReader reader = new JsonTextReader(sr);
                var obj = (JArray)(JToken.ReadFrom(reader));

                JObject phasesObje = (JObject)obj[0];


                //Event_Time:2021-04-01 11:27:50,Latitude:2924213.762,Longitude:39398072.191,Altitude:-342,Ml:null,Source:mm/fp/zx2/01_FP_UTC.true.xml

                var sDateTimeUTC = phasesObje["otime"].ToString();

                mmEvent.Phases = new Dictionary<string, int>();

                List<double> semi_periods = new List<double>();


                var phasesArray = JArray.FromObject(phasesObje["phases"]);
                List<double> doubleList = new List<double>();
                for (int i = 0; i < phasesArray.Count; i++)
                {
                    if (phasesArray[i]["first_motion_direct"] != null)
                    {
                        mmEvent.Phases.Add(phasesArray[i]["id"].ToString().Substring(3, 3), int.Parse(phasesArray[i]["first_motion_direct"].ToString()));
                    }
                    if (phasesArray[i]["fmd_semi_period"] != null)
                    {
                        semi_periods.Add(double.Parse(phasesArray[i]["fmd_semi_period"].ToString()));
                    }
                }
                //去掉最大值和最小值 然后求平均值获取主频率
                if (semi_periods.Count > 0)
                {
                    // With no semi-periods, DominantFreq keeps whatever value the new MmEvent was
                    // created with.
                    if (semi_periods.Count > 3)
                    {
                        double maxValue = semi_periods.Min();
                        double minValue = semi_periods.Max();
                        semi_periods.Remove(maxValue);
                        semi_periods.Remove(minValue);
                        mmEvent.DominantFreq = semi_periods.Sum() / semi_periods.Count;
                    }
                    else
                    {
                        mmEvent.DominantFreq = 0;
                    }
                }

                //制作一个振幅数组传入事件类当中去
                var ampObj = JArray.FromObject(phasesObje["amps"]);
                // The object must have an amps array. Entries without an amp key are skipped, and
                // the rest are parsed as float in order.
                List<float> ampFloatList = new List<float>();
                for (int i = 0; i < ampObj.Count; i++)
                {
                    if (ampObj[i]["amp"] != null)
                    {
                        ampFloatList.Add(float.Parse(ampObj[i]["amp"].ToString()));
                    }
                }
                // SetAmp is called on the MmEvent type, not on the mmEvent being returned.
                MmEvent.SetAmp(ampFloatList);

                return mmEvent;
            }
        }

        /// <summary>
        /// JSON格式波形文件生成相关FM文件
        /// </summary>
        /// <param name="mmEvent"></param>
        /// <param name="BaseX"></param>
        /// <param name="BaseY"></param>
        /// <returns></returns>
        public FMMap CreateFM(MmEvent mmEvent, double BaseX, double BaseY)
        {
            // X and Y are shifted by BaseX and BaseY, so passing EAxisMin and NAxisMin puts the
            // map in the plot's zero-based frame. R carries the event's RMS.
            FMMap t_fmMap = new FMMap();

            t_fmMap.X = mmEvent.X - BaseX;
            t_fmMap.Y = mmEvent.Y - BaseY;
            t_fmMap.R = mmEvent.RMS;

            // Phases must be set before this call. A value of exactly -1 goes to negStation and
            // any other value to posStation, so {103: 1, 100: -1, 105: 0} puts 103 and 105 in
            // posStation and 100 in negStation.
            foreach (var item in mmEvent.Phases)
            {
                if (item.Value == -1) t_fmMap.negStation.Add(item.Key);
                else t_fmMap.posStation.Add(item.Key);
            }

            return t_fmMap;
        }

        /// <summary>
        /// 绘制台站模型
        /// </summary>
        /// <param name="sm"></param>
        /// <returns></returns>
        public PolygonAnnotation CreateStationModel(StationModel sm)
        {

            PolygonAnnotation annotation = new PolygonAnnotation();

            // The System.Drawing colour is converted channel by channel and alpha is kept, so a
            // colour with alpha 0 fills nothing.
            OxyColor t_OxyColor = OxyColor.FromArgb(StationColor.A, StationColor.R, StationColor.G, StationColor.B);
            annotation.Text = sm.Name;
            // The square and label sit at the station's raw E and N, not shifted by EAxisMin and
            // NAxisMin as in CreatePolygon, and the full name is shown.
            annotation.TextPosition = new DataPoint(sm.E, sm.N);
            annotation.TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Center;
            annotation.TextVerticalAlignment = OxyPlot.VerticalAlignment.Middle;
            // The font size is 1.5 × StationSize, which is 30 at the default 20, against 0.7 ×
            // size in CreatePolygon.
            annotation.FontSize = StationSize*1.5;
            annotation.Font = "Arail";
            
            annotation.Fill = t_OxyColor;
            annotation.StrokeThickness = 2;
            annotation.Stroke = OxyColors.Black;

            annotation.Points.Add(new DataPoint(sm.E - StationSize, sm.N - StationSize));
            annotation.Points.Add(new DataPoint(sm.E + StationSize, sm.N - StationSize));
            annotation.Points.Add(new DataPoint(sm.E + StationSize, sm.N + StationSize));
            annotation.Points.Add(new DataPoint(sm.E - StationSize, sm.N + StationSize));

            return annotation;
        }

        public void ComputeFM(MmEvent mmEvent)
        {
        }

        public void UpdateFocalMechanismWithSourceParaDirection(object o)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {

            // Returning false tells Prism not to reuse this instance, so navigating to this view
            // again creates a new view model.
            return false;

        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {


        }
    }
}
