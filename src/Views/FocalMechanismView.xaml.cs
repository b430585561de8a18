/*
 * Shows one microseismic event's focal mechanism on a WPF map made of a CAD background, a
 * coordinate grid, the event marker, a mechanism symbol and the stations whose first motions were
 * used. The constructor sets the world-to-pixel scale from the project work area, loads the CAD
 * layers, builds the solver over the station grid and subscribes to ShowWavesEvent. Each event
 * time received there is resolved to an MmEvent from the local SQLite store or the event service.
 * Its first-motion phases are read from a per-event JSON file, which is downloaded when absent,
 * the solver classifies it, and Draw repaints the single visual held by the VisualHost. Mouse drag
 * and the wheel move or resize the view without redrawing it.
 */
using System.IO;
using System.Linq;

namespace Zenrozo.EWS.Client.PageModule.Views
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using WW.Cad.IO;
    using WW.Cad.Model;
    using WW.Cad.Model.Entities;
    using System.IO;
    using Point = System.Windows.Point;
    using Zenrozo.EWS.Client.Entity;
    using System.Windows.Input;
    using Zenrozo.EWS.Client.FocalMechanism.Core;
    using Zenrozo.EWS.Client.Common.Helpers;
    using Zenrozo.EWS.Client.Common.MessageEvents;
    using Zenrozo.EWS.Client.Common;
    using Zenrozo.EWS.Client.IBLL;
    using Zenrozo.EWS.Client.Models;
    using Zenrozo.Microseismic.BaseLib.Entitys;
    using Zenrozo.Microseismic.BaseLib.Models;
    using Unity;
    using Prism.Events;
    using Zenrozo.EWS.Client.PageModule.Services;
    using System.Linq;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json;
    using Zenrozo.EWS.Client.FocalMechanism.Model;

    /// <summary>
    /// FocalMechanismView.xaml 的交互逻辑
    /// </summary>
    public partial class FocalMechanismView : UserControl
    {
        #region 属性和字段
        private Dispatcher _dispatcher;
        private readonly IEventAggregator _ea;
        private readonly ISearchMsEventBLL searchMsEventBLL;
        VisualHost host;
        /// <summary>
        /// Local SQLite handle; the ShowWavesEvent handler checks it first for the event before
        /// asking searchMsEventBLL.
        /// </summary>
        IFreeSql fsqlSqLite = FreeSqlLocalSqLite.freeLocalSqLite;

        //主体画图区域
        private double width = 700;//实际外框像素宽
        /// <summary>
        /// Canvas pixel size, copied from canvas.Width and canvas.Height in the constructor and
        /// again on SizeChanged; Draw uses it for the background rectangle.
        /// </summary>
        private double height = 700;//实际外框像素高
        /// <summary>
        /// Margins in pixels between the canvas edge and the plotted area; every world-to-screen
        /// conversion adds canvasLeft and canvasTop.
        /// </summary>
        private double canvasLeft = 80;//内部起始X
        private double canvasTop = 50;//内部起始Y
        private double canvasRight = 50;//内部结束X
        private double canvasBottom = 50;//内部结束Y
        /// <summary>
        /// World extent of the plot, replaced in the constructor by the work-area span rounded up
        /// to a multiple of 100.
        /// </summary>
        private double canvasWidthRange = 2000;//最大X-最小X
        private double canvasHeightRange = 2000;//最大Y-最小Y
        /// <summary>
        /// World distance between labelled grid lines; with unit 100, every fifth grid line is
        /// drawn thicker and gets a coordinate label.
        /// </summary>
        private double gridTextSpacing = 500;//格网显示间距(以tile为单位)

        /// <summary>
        /// Grid cell size in world units; Draw divides the ranges by it to get the number of grid
        /// lines.
        /// </summary>
        public double unit = 100;//单元大小(绘制格网线，tile)
        public double fontSize = 12;//文字大小
        public double stationSize = 20;//台站大小
        public double stationFontSize = 10;//台站文字大小

        /// <summary>
        /// World coordinates of the plot's lower-left corner, overwritten in the constructor with
        /// the work area's EMin and NMin; each world point is drawn relative to them.
        /// </summary>
        private double baseX = 3.9701e+7;//坐标系原点X
        private double baseY = 4.352e+6;//坐标系原点Y

        /// <summary>
        /// Pixels per world unit along each axis before they are merged into drawUnit.
        /// </summary>
        private double xDrawUnit = 1;//X方向占据实际屏幕的比例
        private double yDrawUnit = 1;//Y方向占据实际屏幕的比例
        /// <summary>
        /// Taking the smaller of the two factors gives both axes the same pixels per world unit, so
        /// shapes keep their proportions and the larger extent still fits. Example: 570 usable
        /// pixels over 1300 units and 600 pixels over 1000 units give 0.438 and 0.6, so drawUnit is
        /// 0.438.
        /// </summary>
        private double drawUnit = 1;//统一屏幕(canvasWidthRange<-->width-canvasLeft-canvasRight) 与 (canvasHeightRange<-->height-canvasTop-canvasBottom) 的比例,所有数-->像素用这个进行转换

        /// <summary>
        /// Pointer position on the last left-button press on the canvas.
        /// </summary>
        private Point _downPoint = new Point(0, 0);
        //本身是否可操作
        private bool _isMoving = false;

        private double left = 0;
        private double top = 0;

        //绘图
        public bool IsShowGridText = true;//Y格网显示坐标
        /// <summary>
        /// Draw settings read by DrawGrid and Draw on every repaint; a change needs a new Draw call
        /// to show.
        /// </summary>
        public bool IsShowGrid = true;//绘制格网
        public Color BackGroundColor = Colors.White;//画布背景
        public Brush GridLineBrush = Brushes.Gray;//格网线颜色
        public double GridLineWidth = 0.2;//格网线宽

        /// <summary>
        /// Fill or stroke colours of the three mechanism symbols, chosen in Draw by FocalType.
        /// </summary>
        public Brush BrushStrikeSlip = Brushes.Black;
        public Brush BrushDipSlip = Brushes.Blue;
        public Brush BrushTensile = Brushes.Red;
        /// <summary>
        /// Draw replaces BrushEvent with a depth colour each time an event is drawn, so a value set
        /// here does not last past the next Draw.
        /// </summary>
        public Brush BrushEvent = Brushes.Green;
        public double EventSize = 3;
        public bool IsShowEvent = true;

        private double _scale = 1;

        private ReportPlanImage rpi = new ReportPlanImage();

        /// <summary>
        /// Solver built by SetFacotry; ComputeFM calls it, so SetFacotry has to run before the
        /// first event arrives.
        /// </summary>
        public ProcessCore pCore { get; set; }
        public Factory factory { get; set; }
        /// <summary>
        /// Map of the event most recently passed to ComputeFM: its offset from the work-area origin
        /// and its positive and negative stations.
        /// </summary>
        public FMMap fmMap { get; set; }
        public double Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        /// <summary>
        /// CAD layers filled by CreateBackgroudByDwg and redrawn by DrawDwg on every Draw.
        /// </summary>
        public List<CadLayer> CadLayers { get; set; }

        /// <summary>
        /// Event being shown; null until the first ShowWavesEvent finds an event, and until then
        /// Draw paints only the background, grid and CAD layers.
        /// </summary>
        public MmEvent curMmEvent { get; set; }

        /// <summary>
        /// Child 0 must stay a ScaleTransform and child 1 a TranslateTransform, because ZoomImage
        /// and Canvas_MouseMove reach them by index.
        /// </summary>
        public TransformGroup transGroup;
        #endregion

        public FocalMechanismView(IUnityContainer unityContainer, IEventAggregator ea, ISearchMsEventBLL searchMsEventBLL)
        {
            InitializeComponent();

            // Dependencies come from the container; the VisualHost added right after holds the one
            // DrawingVisual that Draw replaces.
            _dispatcher = unityContainer.Resolve<Dispatcher>();
            _ea = ea;
            this.searchMsEventBLL = searchMsEventBLL;

            host = new VisualHost();
            canvas.Children.Add(host);

            #region 数据初始化
            // The plot origin is the work area's minimum corner, and each range is rounded up to a
            // whole hundred. Example: EMax − EMin = 1234 gives ceil(12.34) × 100 = 1300.
            baseX = GlobalConfig.ProjectConfig.WorkArea.EMin;
            baseY = GlobalConfig.ProjectConfig.WorkArea.NMin;
            canvasWidthRange = Math.Ceiling((GlobalConfig.ProjectConfig.WorkArea.EMax - GlobalConfig.ProjectConfig.WorkArea.EMin) / 100) * 100;
            canvasHeightRange = Math.Ceiling((GlobalConfig.ProjectConfig.WorkArea.NMax - GlobalConfig.ProjectConfig.WorkArea.NMin) / 100) * 100;
            gridTextSpacing = 500;

            // The scale factors come from the canvas size set in XAML at construction time;
            // SizeChanged updates width and height but does not recompute drawUnit.
            width = canvas.Width;
            height = canvas.Height;
            xDrawUnit = (width - canvasLeft - canvasRight) / canvasWidthRange;
            yDrawUnit = (height - canvasTop - canvasBottom) / canvasHeightRange;
            drawUnit = xDrawUnit < yDrawUnit ? xDrawUnit : yDrawUnit;
            // The list must exist before CreateBackgroudByDwg, which appends one entry for each
            // CAD layer that is shown.
            CadLayers = new List<CadLayer>();

            CreateBackgroudByDwg();
            #endregion

            // Called after baseX and baseY are set, because SetFacotry places the stations
            // relative to them; it also creates pCore, which the event handler needs.
            this.SizeChanged += SystemMonitor_SizeChanged;

            //初始化因子关系
            SetFacotry(GlobalConfig.ProjectConfig.WorkArea.EMax - GlobalConfig.ProjectConfig.WorkArea.EMin, GlobalConfig.ProjectConfig.WorkArea.NMax - GlobalConfig.ProjectConfig.WorkArea.NMin, GlobalConfig.ProjectConfig.StationDic);
            #region 消息

            // Each published event time is resolved to an MmEvent: first the local realtime result
            // table, then the event service. When neither has it, curMmEvent keeps the event shown
            // before, and that one is recomputed and redrawn.
            _ea.GetEvent<ShowWavesEvent>().Subscribe(eventTimeStr =>
            {
                // First() on the FreeSql select yields null when no row matches, which selects the
                // service lookup below.
                var obj = fsqlSqLite.Select<LocalRealtimeResultEntity>().Where(re => re.EventTime == eventTimeStr).First();
                if (obj == null)
                {
                    var eventDbInfo = this.searchMsEventBLL.GetEvent(eventTimeStr);
                    if (eventDbInfo != null)
                    {
                        // Event from the service: the energy is copied from the record as stored.
                        curMmEvent = new MmEvent();
                        curMmEvent.EventID = eventDbInfo.EventID;
                        curMmEvent.EventTimeStr = eventDbInfo.EventTimeStr;
                        curMmEvent.EventTime = eventDbInfo.EventTime;
                        curMmEvent.X = eventDbInfo.X;
                        curMmEvent.Y = eventDbInfo.Y;
                        curMmEvent.Z = eventDbInfo.Z;
                        curMmEvent.ML = eventDbInfo.ML;
                        curMmEvent.LocSta = eventDbInfo.LocSta;
                        curMmEvent.MLSta = eventDbInfo.MLSta;
                        curMmEvent.Energy = eventDbInfo.Energy;
                    }

                }
                else
                {
                    // Event from the local table: the time string is parsed with DateTime.Parse,
                    // and the energy is computed by SetEnergy rather than copied.
                    curMmEvent = new MmEvent();
                    curMmEvent.EventID = obj.RTEventID;
                    curMmEvent.EventTimeStr = obj.EventTime;
                    curMmEvent.EventTime = DateTime.Parse(obj.EventTime);
                    curMmEvent.X = obj.X;
                    curMmEvent.Y = obj.Y;
                    curMmEvent.Z = obj.Z;
                    curMmEvent.ML = obj.ML;
                    curMmEvent.LocSta = obj.LocSta;
                    curMmEvent.MLSta = obj.MLSta;
                    curMmEvent.SetEnergy();
                }
                // With no event found and none shown before there is nothing to draw.
                if (curMmEvent == null) return;
                //计算震源机制
                ComputeFM(curMmEvent);
                // ComputeFM fills Phases, FocalType and Direction, all of which Draw reads for the
                // symbol and the stations.
                Draw();//由于EventTimeStr在数据库中所以可以画图
            });
            #endregion

            // Starting view: scaled by 1.1 and shifted 270 pixels left and 50 pixels up. The zoom
            // and pan handlers change these two transforms in place.
            this.transGroup = new TransformGroup();
            transGroup.Children.Add(new ScaleTransform(1.1, 1.1));
            transGroup.Children.Add(new TranslateTransform(-270, -50));
            this.canvas.RenderTransform = this.transGroup;
            // First paint with no event, showing only the background, the grid and the CAD layers.
            Draw();
        }

        /// <summary>
        /// choose an event name an show its focal mechanism 
        /// </summary>
        /// <param name="curEvent"></param>
        private void ShowEventFocalMechanism(MmEvent curEvent)
        {
            // Reads the event's first-motion phases and then classifies it; ComputeFM reads the
            // same JSON file again and rebuilds Phases itself.
            FracturePoint nA = new FracturePoint(0, 0);
            FracturePoint nT = new FracturePoint(0, 0);

            //compute now event phases
            SetEventPhases(curEvent);
            //compute event focalmechanism
            ComputeFM(curEvent);
        }



        #region 震源机制代码

        public void CheckJsonFile(string eventTimeStr)
        {
            // The event time is cut at fixed character positions, so the string must be at least
            // 19 characters long. For text laid out as yyyy-MM-dd HH:mm:ss, the folder is yyyyMMdd
            // and the file is "HA.yyyyMMdd HHmmss.01" plus DataTypeString plus ".json", with the
            // character at index 10 kept.
            string folderName = eventTimeStr.Substring(0, 4) + eventTimeStr.Substring(5, 2) + eventTimeStr.Substring(8, 2);
            string fileName = "HA." + eventTimeStr.Substring(0, 4) + eventTimeStr.Substring(5, 2) + eventTimeStr.Substring(8, 2) + eventTimeStr.Substring(10, 3) + eventTimeStr.Substring(14, 2) + eventTimeStr.Substring(17, 2) + ".01" + GlobalConfig.DataTypeString + ".json";
            var localPath = GlobalConfig.ProjectConfig.MseedFilePath + "\\" + folderName + "\\" + fileName;
        }

        /// <summary>
        /// Fills mmEvent.Phases from the event's JSON file, mapping station code to first-motion
        /// value, and records the file path in JsonFile.
        /// </summary>
        public void SetEventPhases(MmEvent mmEvent)
        {
            //json文件的名称

            string eventTimeStr = mmEvent.EventTimeStr;
            // Same path rule as CheckJsonFile: a folder per date under MseedFilePath and one file
            // per event second.
            string folderName = eventTimeStr.Substring(0, 4) + eventTimeStr.Substring(5, 2) + eventTimeStr.Substring(8, 2);
            string fileName = "HA." + eventTimeStr.Substring(0, 4) + eventTimeStr.Substring(5, 2) + eventTimeStr.Substring(8, 2) + eventTimeStr.Substring(10, 3) + eventTimeStr.Substring(14, 2) + eventTimeStr.Substring(17, 2) + ".01" + GlobalConfig.DataTypeString + ".json";
            string localPath = GlobalConfig.ProjectConfig.MseedFilePath + "\\" + folderName + "\\";
            // The JSON file is fetched only when it is not yet on disk; after that it is opened
            // directly, so it has to exist by then.
            if (!File.Exists(localPath + fileName))
            {
                new DownloadJsonFile().Download(eventTimeStr, localPath, fileName, GlobalConfig.UseWaveDataTable);
            }

            using (StreamReader sr = File.OpenText(localPath + fileName))
            {
                mmEvent.JsonFile = localPath + fileName;
                JsonTextReader jsonTextReader = new JsonTextReader(sr);
                // The file has to hold a JSON array whose first element is an object with a
                // "phases" array; a different shape throws at these casts.
                var jarr = (JArray)JToken.ReadFrom(jsonTextReader);
                var jobj = (JObject)jarr[0];
                mmEvent.SetEnergy();
            // The dictionary is recreated, so phases from an earlier read are dropped.
            mmEvent.Phases = new Dictionary<string, int>();

            var phases = JArray.FromObject(jobj["phases"]);
            // Only phases with a "first_motion_direct" field are kept. The key is characters 3–5
            // of the phase id, so an id shorter than 6 characters throws, and two phases with the
            // same key throw on Add. The value must parse as an integer.
            for (int j = 0; j < phases.Count; j++)
            {
                if (phases[j]["first_motion_direct"] != null)
                {
                    mmEvent.Phases.Add(phases[j]["id"].ToString().Substring(3,3), int.Parse(phases[j]["first_motion_direct"].ToString()));
                }
            }
            }
        }

        /// <summary>
        /// Classifies the event's focal mechanism. It reloads the phases just as SetEventPhases
        /// does, builds an FMMap relative to the work-area origin, and stores the solver's type and
        /// direction on the event.
        /// </summary>
        public void ComputeFM(MmEvent mmEvent)
        {
            //json文件的名称
            string eventTimeStr = mmEvent.EventTimeStr;
            string folderName = eventTimeStr.Substring(0, 4) + eventTimeStr.Substring(5, 2) + eventTimeStr.Substring(8, 2);
            string fileName = "HA." + eventTimeStr.Substring(0, 4) + eventTimeStr.Substring(5, 2) + eventTimeStr.Substring(8, 2) + eventTimeStr.Substring(10, 3) + eventTimeStr.Substring(14, 2) + eventTimeStr.Substring(17, 2) + ".01" + GlobalConfig.DataTypeString + ".json";
            string localPath = GlobalConfig.ProjectConfig.MseedFilePath + "\\" + folderName + "\\";
            // Missing JSON is downloaded first; File.OpenText below throws if it is still absent.
            if (!File.Exists(localPath + fileName))
            {
                new DownloadJsonFile().Download(eventTimeStr, localPath, fileName, GlobalConfig.UseWaveDataTable);
            }

            using (StreamReader sr = File.OpenText(localPath + fileName))
            {
                mmEvent.JsonFile = localPath + fileName;
                JsonTextReader jsonTextReader = new JsonTextReader(sr);
                var jarr = (JArray)JToken.ReadFrom(jsonTextReader);
                var jobj = (JObject)jarr[0];
                mmEvent.SetEnergy();
                mmEvent.Phases = new Dictionary<string, int>();

                var phases = JArray.FromObject(jobj["phases"]);
                for (int j = 0; j < phases.Count; j++)
                {
                    if (phases[j]["first_motion_direct"] != null)
                    {
                        // Key is the three-character station code from the phase id; Draw later
                        // matches it against StationDic after upper-casing it.
                        mmEvent.Phases.Add(phases[j]["id"].ToString().Substring(3, 3), int.Parse(phases[j]["first_motion_direct"].ToString()));
                    }
                }
            }

            //目标工区新建因子关系
            fmMap = CreateFM(mmEvent, GlobalConfig.ProjectConfig.WorkArea.EMin, GlobalConfig.ProjectConfig.WorkArea.NMin);

            var cr = pCore.ComputeResult(fmMap);
            // When the solver returns nothing, FocalType and Direction keep whatever the event
            // already held.
            if (cr == null)
                return;
            mmEvent.FocalType = cr.FocalType;
            mmEvent.Direction = cr.Direction;
        }
        /// <summary>
        /// Builds the solver input: the event position minus the given origin, the event RMS as R,
        /// and the stations split by first-motion sign.
        /// </summary>
        public FMMap CreateFM(MmEvent mmEvent, double BaseX, double BaseY)
        {
            FMMap FMMap = new FMMap();
            FMMap.X = mmEvent.X - BaseX;
            FMMap.Y = mmEvent.Y - BaseY;
            FMMap.R = mmEvent.RMS;
            foreach (var item in mmEvent.Phases)
            {
                // Only −1 counts as negative; every other value, including 0, goes to posStation.
                // Example: {S01: 1, S02: −1, S03: 0} gives positive S01 and S03 and negative S02.
                if (item.Value == -1)
                {
                    FMMap.negStation.Add(item.Key);
                }
                else
                {
                    FMMap.posStation.Add(item.Key);
                }
            }
            return FMMap;
        }

        #endregion

        #region Draw


        /// <summary>
        /// Repaints everything into a fresh DrawingVisual in a fixed order, so later items cover
        /// earlier ones: background, grid, CAD layers, event marker, mechanism symbol, stations.
        /// </summary>
        public void Draw()
        {
            // Each Draw adds exactly one visual, so removing the first one drops the previous
            // picture before the new one is added.
            if (host.visuals.Count > 0)
            {
                host.RemoveVisual(host.visuals[0]);
            }

            DrawingVisual parent = new DrawingVisual();
            using (DrawingContext dc = parent.RenderOpen())
            {
                Pen pen = new Pen(Brushes.White, 0);
                pen.Freeze();
                // Background rectangle covering the plotted area inside the margins; the
                // zero-width pen draws no border.
                dc.DrawRectangle(new SolidColorBrush(BackGroundColor), pen, new Rect(canvasLeft, canvasTop, width - canvasLeft - canvasRight, height - canvasTop - canvasBottom));
                //设置横纵线的数量
                int lineXCount = (int)Math.Ceiling(canvasHeightRange / unit);
                int lineYCount = (int)Math.Ceiling(canvasWidthRange / unit);

                //DrawGrid
                DrawGrid(dc, lineXCount, lineYCount, unit);
                DrawDwg(dc);

                if (curMmEvent != null)
                {
                    if (IsShowEvent)
                    {
                        // Marker size grows with magnitude: ML 0 gives 2.1 and ML 2 gives 3.1,
                        // then EventSize 3 turns these into radii of 6.3 and 9.3 pixels.
                        var size = (float)((4 + curMmEvent.ML) / 4 * 2) + 0.1f;
                        // Depth picks a colour index: the event's fraction of the Z range times
                        // ColorCountDefault, truncated, then clamped to 0..ColorCountDefault.
                        // Example: ZMin 0, ZMax 1000, Z 250 and 10 colours give 2.5, so index 2.
                        int depthIndex = Math.Clamp((int)((curMmEvent.Z - GlobalConfig.ProjectConfig.WorkArea.ZMin) / Math.Abs(GlobalConfig.ProjectConfig.WorkArea.ZMax - GlobalConfig.ProjectConfig.WorkArea.ZMin) * GlobalConfig.ColorCountDefault), 0, GlobalConfig.ColorCountDefault);
                        Color centerColor = GlobalConfig.eventDepthColor[depthIndex];
                        BrushEvent = new SolidColorBrush(centerColor);
                        Pen p = new Pen(BrushEvent, 0);
                        p.Freeze();
                        // World to screen: X grows to the right from baseX; Y is flipped by
                        // subtracting from canvasHeightRange so north is up. A point at baseY
                        // lands on the bottom edge of the plotted area.
                        dc.DrawEllipse(BrushEvent, p, new Point(canvasLeft + (curMmEvent.X - baseX) * drawUnit, canvasTop + (canvasHeightRange - (curMmEvent.Y - baseY)) * drawUnit), EventSize * size, EventSize * size);
                    }

                    // The solver's direction is turned by a further 90 degrees before being used
                    // as the symbol's rotation.
                    double directionM = curMmEvent.Direction + 90;
                    switch (curMmEvent.FocalType)
                    {
                        case FocalMechanismType.StrikeSlip:
                            // The symbol methods take the point without the canvas margins and add
                            // canvasLeft and canvasTop themselves.
                            DrawStrikeSlip(dc, new Point((curMmEvent.X - baseX) * drawUnit, (canvasHeightRange - (curMmEvent.Y - baseY)) * drawUnit), directionM, BrushStrikeSlip);
                            break;
                        case FocalMechanismType.DipSlip:
                            DrawDipSlip(dc, new Point((curMmEvent.X - baseX) * drawUnit, (canvasHeightRange - (curMmEvent.Y - baseY)) * drawUnit), directionM, BrushDipSlip);
                            break;
                        case FocalMechanismType.Tensile:
                            DrawTensile(dc, new Point((curMmEvent.X - baseX) * drawUnit, (canvasHeightRange - (curMmEvent.Y - baseY)) * drawUnit), directionM, BrushTensile);
                            break;
                        // BothDip draws no symbol.
                        case FocalMechanismType.BothDip:
                            break;
                    }

                    // Stations are looked up by upper-cased phase key; a phase whose code is not
                    // in StationDic is not drawn.
                    foreach (var item in curMmEvent.Phases)
                    {
                        //获取台站
                        var phase = GlobalConfig.ProjectConfig.StationDic.Where(sd => sd.Key == item.Key.ToUpper());
                        if (phase.Count() > 0)
                        {
                            StationModel station = phase.First().Value;
                            // Stations are drawn as the solver counts them (CreateFM): red for a
                            // positive first motion, 0 included, black for -1.
                            if (item.Value != -1)
                            {
                                // Station positions use the same flipped-Y mapping as the event,
                                // also without margins, because DrawStation adds them.
                                DrawStation(dc, new Point((station.E - baseX) * drawUnit, (canvasHeightRange - (station.N - baseY)) * drawUnit), station.Name, stationSize, Brushes.Red);
                            }
                            else
                            {
                                DrawStation(dc, new Point((station.E - baseX) * drawUnit, (canvasHeightRange - (station.N - baseY)) * drawUnit), station.Name, stationSize, Brushes.Black);
                            }
                        }
                    }
                }
            }
            host.AddVisual(parent);
        }

        /// <summary>
        /// Loads the project DWG and, for each CAD layer config marked to show, turns that layer's
        /// entities into CadLayer geometry and text kept in world coordinates. DrawDwg converts
        /// them to pixels on each repaint.
        /// </summary>
        public void CreateBackgroudByDwg()
        {
            string cadPathAndName = GlobalConfig.ProjectConfig.CadFileName;
            DxfModel dxfModel = DwgReader.Read(cadPathAndName);
            List<string> entityTypes = new List<string>();
            Typeface typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

            foreach (var clc in GlobalConfig.CadLayerConfigs)
            {
                if (clc.isShow)
                {
                    // Entities are matched to a config by exact layer name.
                    var layerEntities = dxfModel.Entities.FindAll(et => et.Layer.Name == clc.name);
                    CadLayer cadLayer = new CadLayer(clc.name, clc.lineColor, clc.linewidth, true);
                    foreach (DxfEntity entity in layerEntities)
                    {
                        List<Point> points = new List<Point>();
                        // Each entity type is printed to the console the first time it is met.
                        if (!entityTypes.Contains(entity.EntityType))
                        {
                            entityTypes.Add(entity.EntityType);
                            Console.WriteLine(entity.EntityType);
                        }

                        switch (entity.EntityType)
                        {

                            case "LINE":
                                // Lines are kept only when the start X is positive; unlike the
                                // other types, they are not clipped to the work area.
                                if (((DxfLine)entity).Start.X > 0)
                                {
                                    var line = (DxfLine)entity;
                                    points.Add(new Point(line.Start.X, line.Start.Y));
                                    points.Add(new Point(line.End.X, line.End.Y));
                                    CadGeometry cadGeometry = new CadGeometry();
                                    cadGeometry.originPoints = points;
                                    cadGeometry.IsClose = clc.lineClose;
                                    cadGeometry.IsFill = clc.isFill;
                                    cadLayer.GeometryCollection.Add(cadGeometry);
                                }
                                break;
                            case "POLYLINE":
                                // Vertices outside the work-area box are dropped one by one, so a
                                // polyline that leaves the area is joined straight across the gap
                                // between its kept vertices.
                                foreach (DxfVertex3D point in ((DxfPolyline3D)entity).Vertices)
                                {
                                    if (point.X >= GlobalConfig.ProjectConfig.WorkArea.EMin && point.X <= GlobalConfig.ProjectConfig.WorkArea.EMax && point.Y >= GlobalConfig.ProjectConfig.WorkArea.NMin && point.Y <= GlobalConfig.ProjectConfig.WorkArea.NMax)
                                    {
                                        points.Add(new Point(point.X, point.Y));
                                    }
                                }
                                // Polylines with no vertex inside the work area add no geometry.
                                if (points.Count > 0)
                                {
                                    CadGeometry cadGeometry = new CadGeometry();
                                    cadGeometry.originPoints = points;
                                    cadGeometry.IsClose = clc.lineClose;
                                    cadGeometry.IsFill = clc.isFill;
                                    cadLayer.GeometryCollection.Add(cadGeometry);
                                }
                                break;
                            case "LWPOLYLINE":
                                foreach (DxfLwPolyline.Vertex point in ((DxfLwPolyline)entity).Vertices)
                                {
                                    if (point.X >= GlobalConfig.ProjectConfig.WorkArea.EMin && point.X <= GlobalConfig.ProjectConfig.WorkArea.EMax && point.Y >= GlobalConfig.ProjectConfig.WorkArea.NMin && point.Y <= GlobalConfig.ProjectConfig.WorkArea.NMax)
                                    {
                                        points.Add(new Point(point.X, point.Y));
                                    }
                                }

                                if (points.Count > 0)
                                {
                                    CadGeometry cadGeometry = new CadGeometry();
                                    cadGeometry.originPoints = points;
                                    cadGeometry.IsClose = clc.lineClose;
                                    cadGeometry.IsFill = clc.isFill;
                                    cadLayer.GeometryCollection.Add(cadGeometry);
                                }
                                break;
                            case "MTEXT":
                                DxfMText mText = (DxfMText)entity;
                                // Text containing "N" is skipped, and the rest is kept only when
                                // its insertion point lies inside the work area.
                                if (!mText.Text.Contains("N"))
                                {
                                    if (mText.InsertionPoint.X >= GlobalConfig.ProjectConfig.WorkArea.EMin && mText.InsertionPoint.X <= GlobalConfig.ProjectConfig.WorkArea.EMax && mText.InsertionPoint.Y >= GlobalConfig.ProjectConfig.WorkArea.NMin && mText.InsertionPoint.Y <= GlobalConfig.ProjectConfig.WorkArea.NMax)
                                    {
                                        string mTextStr = mText.Text;

                                        // Formatted right to left and right-aligned in the layer's
                                        // colour and font size; the stored point is the world
                                        // insertion point.
                                        var mTextFormatted = new FormattedText(mTextStr, new System.Globalization.CultureInfo("zh-CN"), FlowDirection.RightToLeft, typeface, clc.fontSize, new SolidColorBrush(clc.lineColor), 1);
                                        mTextFormatted.TextAlignment = TextAlignment.Right;

                                        var mTextPoint = new Point(mText.InsertionPoint.X, mText.InsertionPoint.Y);

                                        cadLayer.TextCollection.Add(new CadText(mTextFormatted, mTextPoint, true));
                                    }
                                }

                                break;
                            case "TEXT":
                                DxfText text = (DxfText)entity;
                                // Same rule as MTEXT, but placed at AlignmentPoint1.
                                if (!text.Text.Contains("N"))
                                {
                                    if (text.AlignmentPoint1.X >= GlobalConfig.ProjectConfig.WorkArea.EMin && text.AlignmentPoint1.X <= GlobalConfig.ProjectConfig.WorkArea.EMax && text.AlignmentPoint1.Y >= GlobalConfig.ProjectConfig.WorkArea.NMin && text.AlignmentPoint1.Y <= GlobalConfig.ProjectConfig.WorkArea.NMax)
                                    {
                                        string textStr = text.Text;
                                        var textFormatted = new FormattedText(textStr, new System.Globalization.CultureInfo("zh-CN"), FlowDirection.RightToLeft, typeface, clc.fontSize, new SolidColorBrush(clc.lineColor), 1);
                                        textFormatted.TextAlignment = TextAlignment.Right;
                                        var textPoint = new Point(text.AlignmentPoint1.X, text.AlignmentPoint1.Y);

                                        cadLayer.TextCollection.Add(new CadText(textFormatted, textPoint, true));
                                    }
                                }
                                break;
                            case "CIRCLE":
                                // Circles add nothing to the layer.
                                DxfCircle circle = (DxfCircle)entity;
                                break;
                            case "HATCH":
                                DxfHatch hatch = (DxfHatch)entity;
                                // Only the first boundary path is used, and only its line edges;
                                // an arc or other edge type is skipped.
                                foreach (var edge in hatch.BoundaryPaths[0].Edges)
                                {
                                    if (!(edge is DxfHatch.BoundaryPath.LineEdge s)) continue;
                                    points.Add(new Point(s.Start.X, s.Start.Y));
                                    points.Add(new Point(s.End.X, s.End.Y));
                                }
                                if (points.Count > 0)
                                {
                                    CadGeometry cadGeometry = new CadGeometry();
                                    cadGeometry.originPoints = points;
                                    cadGeometry.IsClose = clc.lineClose;
                                    cadGeometry.IsFill = clc.isFill;
                                    cadLayer.GeometryCollection.Add(cadGeometry);
                                }
                                break;
                        }
                    }
                    // The layer is added even when no entity passed the filters.
                    CadLayers.Add(cadLayer);
                }
            }

        }



        /// <summary>
        /// Builds the solver's station grid in coordinates relative to the work-area origin: the
        /// box is 0..XMax by 0..YMax, and each station gets its index in StationDic order and its E
        /// and N minus baseX and baseY.
        /// </summary>
        public void SetFacotry(double XMax, double YMax, Dictionary<string, StationModel> StationDic)
        {
            FmGrid area = new FmGrid();
            area.xmin = 0.0;
            area.xmax = XMax;
            area.ymin = 0.0;
            area.ymax = YMax;
            area.StationCount = StationDic.Count;
            area.StationList = new List<FMStation>();
            int i = 0;
            foreach (KeyValuePair<string, StationModel> s in StationDic)
            {
                area.StationList.Add(new FMStation(i, s.Key, s.Value.E - baseX, s.Value.N - baseY));
                i++;
            }
            // Both set-up calls run before the grid is given to ProcessCore and Factory, and both
            // of those share the same FmGrid instance.
            area.initZeroCenter();
            area.computeDistance();

            pCore = new ProcessCore(area);
            factory = new Factory(area);
        }

        #region 绘制资源



        //创建CAD几何资源
        public PathGeometry CreateCadGeometry(List<Point> points, bool isClose, bool isFill)
        {
            // Turns a point list into a single-figure path. points[0] is both the start point and
            // the first segment point, and an empty list throws at points[0].
            PolyLineSegment polyLineSegment1 = new PolyLineSegment();
            foreach (var p in points)
            {
                polyLineSegment1.Points.Add(p);
            }

            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
            pathSegmentCollection.Add(polyLineSegment1);
            PathFigure pathFigure_0 = new PathFigure();
            pathFigure_0.IsClosed = isClose;
            pathFigure_0.IsFilled = isFill;
            pathFigure_0.StartPoint = points[0];
            pathFigure_0.Segments = pathSegmentCollection;
            PathFigureCollection pathFigureCollection = new PathFigureCollection();
            pathFigureCollection.Add(pathFigure_0);
            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = pathFigureCollection;

            return pathGeometry;
        }

        /// <summary>
        /// Each geometry, text and line is mapped from world to pixels on every call, so a change
        /// to drawUnit, baseX or baseY shows at the next Draw.
        /// </summary>
        private void DrawDwg(DrawingContext dc)
        {
            if (CadLayers != null)
            {
                foreach (var cadlayer in CadLayers)
                {
                    // One frozen pen per layer, shared by its geometry outlines and its lines.
                    Pen centerPen = new Pen(new SolidColorBrush(cadlayer.Color), cadlayer.LineWidth);
                    centerPen.Freeze();
                    foreach (var item in cadlayer.GeometryCollection)
                    {
                        item.drawPoints = new Point[item.originPoints.Count];
                        for (int i = 0; i < item.drawPoints.Length; i++)
                        {
                            item.drawPoints[i] = new Point(canvasLeft + (item.originPoints[i].X - baseX) * drawUnit, canvasTop + (canvasHeightRange - (item.originPoints[i].Y - baseY)) * drawUnit);
                        }
                        // The fill brush is always the layer colour; the IsFill flag on the
                        // geometry decides whether it is used.
                        dc.DrawGeometry(new SolidColorBrush(cadlayer.Color), centerPen, CadGeometry.CreateCadGeometry(item.drawPoints, item.IsClose, item.IsFill));
                    }
                    foreach (var item in cadlayer.TextCollection)
                    {
                        item.drawPoint = new Point(canvasLeft + (item.origin.X - baseX) * drawUnit, canvasTop + (canvasHeightRange - (item.origin.Y - baseY)) * drawUnit);
                        dc.DrawText(item.formattedText, item.drawPoint);
                    }

                    foreach (var item in cadlayer.LineCollection)
                    {
                        item.drawPoint0 = new Point(canvasLeft + (item.originPoint0.X - baseX) * drawUnit, canvasTop + (canvasHeightRange - (item.originPoint0.Y - baseY)) * drawUnit);
                        item.drawPoint1 = new Point(canvasLeft + (item.originPoint1.X - baseX) * drawUnit, canvasTop + (canvasHeightRange - (item.originPoint1.Y - baseY)) * drawUnit);
                        dc.DrawLine(centerPen, item.drawPoint0, item.drawPoint1);
                    }
                }
            }
        }

        private void Canvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel resizes the Viewbox by the wheel delta instead of changing the transform.
            // The size is kept at no less than 700 in both directions and recentred horizontally.
            // Locals: the width and height fields keep the canvas size that Draw uses.
            double width = mainView.ActualWidth + e.Delta;
            // Example: an ActualWidth of 800 and a wheel delta of 120 give 920; a delta of −120 on
            // 750 gives 630, which is raised to 700.
            double height = mainView.ActualHeight + e.Delta;
            if (height < 700)
                height = 700;
            if (width < 700)
                width = 700;
            mainView.Width = width;
            mainView.Height = height;
            // Recentres the view horizontally within the control.
            mainView.SetValue(Canvas.LeftProperty, (this.RenderSize.Width - mainView.Width) / 2);

            e.Handled = true;
        }

        //绘制张性资源
        private void DrawTensile(DrawingContext dc, Point center, double angle, Brush brush)
        {
            // The symbol geometry is built unrotated around canvasCenter, then turned about it by the
            // given angle.
            Point canvasCenter = new Point(center.X + canvasLeft, center.Y + canvasTop);
            // The rotation centre is the symbol centre, so the symbol turns in place.
            RotateTransform rotateTransform1 = new RotateTransform();
            rotateTransform1.Angle = angle;
            rotateTransform1.CenterX = canvasCenter.X;
            rotateTransform1.CenterY = canvasCenter.Y;

            // Ellipse with semi-axes 10 and 5 pixels and a line along its long axis, both stroked
            // 1.5 pixels wide with a transparent fill.
            double semimajorAxis = 10;
            double semiminorAxis = 5;

            // canvasTop + center.Y equals canvasCenter.Y, so the ellipse is centred on the same
            // point as the line.
            EllipseGeometry ellipseGeometry1 = new EllipseGeometry(new Point(canvasCenter.X, canvasTop + center.Y), semimajorAxis, semiminorAxis);
            LineGeometry lineGeometry = new LineGeometry(new Point(canvasCenter.X - semimajorAxis, canvasCenter.Y), new Point(canvasCenter.X + semimajorAxis, canvasCenter.Y));
            ellipseGeometry1.Transform = rotateTransform1;
            lineGeometry.Transform = rotateTransform1;

            Pen centerPen = new Pen(brush, 1.5);
            centerPen.Freeze();
            dc.DrawGeometry(Brushes.Transparent, centerPen, ellipseGeometry1);
            dc.DrawGeometry(Brushes.Transparent, centerPen, lineGeometry);
        }

        //绘制纵滑资源
        private void DrawDipSlip(DrawingContext dc, Point center, double angle, Brush brush)
        {
            // Nine-point closed polygon within 10 pixels of the centre, filled with the brush and
            // rotated about the centre by the given angle.
            Point canvasCenter = new Point(center.X + canvasLeft, center.Y + canvasTop);
            RotateTransform rotateTransform1 = new RotateTransform();
            rotateTransform1.Angle = angle;
            rotateTransform1.CenterX = canvasCenter.X;
            rotateTransform1.CenterY = canvasCenter.Y;

            // Half the polygon's horizontal span in pixels; points 1–4 form the upper bar and
            // points 5–9 the part below it.
            var halfLength = 10.0;

            Point point1 = new Point(canvasCenter.X - halfLength, canvasCenter.Y);
            Point point2 = new Point(canvasCenter.X - halfLength, canvasCenter.Y - 4);
            Point point3 = new Point(canvasCenter.X + halfLength, canvasCenter.Y - 4);
            Point point4 = new Point(canvasCenter.X + halfLength, canvasCenter.Y);
            Point point5 = new Point(canvasCenter.X + halfLength - 8, canvasCenter.Y);
            Point point6 = new Point(canvasCenter.X + halfLength - 8, canvasCenter.Y + halfLength);
            Point point7 = new Point(canvasCenter.X - 4, canvasCenter.Y + 4.5);
            Point point8 = new Point(canvasCenter.X - halfLength + 8, canvasCenter.Y + 4.5);
            Point point9 = new Point(canvasCenter.X - halfLength + 8, canvasCenter.Y);


            PolyLineSegment polyLineSegment1 = new PolyLineSegment();
            polyLineSegment1.Points.Add(point1);
            polyLineSegment1.Points.Add(point2);
            polyLineSegment1.Points.Add(point3);
            polyLineSegment1.Points.Add(point4);
            polyLineSegment1.Points.Add(point5);
            polyLineSegment1.Points.Add(point6);
            polyLineSegment1.Points.Add(point7);
            polyLineSegment1.Points.Add(point8);
            polyLineSegment1.Points.Add(point9);
            PathFigure pathFigure = new PathFigure();
            pathFigure.IsClosed = true;
            pathFigure.IsFilled = true;
            pathFigure.StartPoint = point1;
            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
            pathSegmentCollection.Add(polyLineSegment1);
            pathFigure.Segments = pathSegmentCollection;
            PathFigureCollection pathFigureCollection = new PathFigureCollection();
            pathFigureCollection.Add(pathFigure);
            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = pathFigureCollection;
            pathGeometry.Transform = rotateTransform1;

            // A zero-thickness pen, so only the fill shows.
            Pen centerPen = new Pen(Brushes.White, 0);
            centerPen.Freeze();
            dc.DrawGeometry(brush, centerPen, pathGeometry);
        }

        //绘制走滑资源
        private void DrawStrikeSlip(DrawingContext dc, Point center, double angle, Brush brush)
        {
            // Two filled half-arrows that mirror each other through the centre, rotated together
            // by one shared transform.
            Point canvasCenter = new Point(center.X + canvasLeft, center.Y + canvasTop);
            RotateTransform rotateTransform1 = new RotateTransform();
            rotateTransform1.Angle = angle;
            rotateTransform1.CenterX = canvasLeft + center.X;
            rotateTransform1.CenterY = canvasTop + center.Y;

            // Upper shape: a bar from x −9 to 3 between y −5 and −2, with a head rising to y −9
            // and ending in a point at x 9, y −2.
            Point point1 = new Point(canvasCenter.X - 9, canvasCenter.Y - 2);
            Point point2 = new Point(canvasCenter.X - 9, canvasCenter.Y - 5);
            Point point3 = new Point(canvasCenter.X + 3, canvasCenter.Y - 5);
            Point point4 = new Point(canvasCenter.X + 3, canvasCenter.Y - 9);
            Point point5 = new Point(canvasCenter.X + 9, canvasCenter.Y - 2);
            PolyLineSegment polyLineSegment1 = new PolyLineSegment();
            polyLineSegment1.Points.Add(point1);
            polyLineSegment1.Points.Add(point2);
            polyLineSegment1.Points.Add(point3);
            polyLineSegment1.Points.Add(point4);
            polyLineSegment1.Points.Add(point5);
            PathFigure pathFigure = new PathFigure();
            pathFigure.IsClosed = true;
            pathFigure.IsFilled = true;
            pathFigure.StartPoint = point1;
            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
            pathSegmentCollection.Add(polyLineSegment1);
            pathFigure.Segments = pathSegmentCollection;
            PathFigureCollection pathFigureCollection = new PathFigureCollection();
            pathFigureCollection.Add(pathFigure);
            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = pathFigureCollection;
            pathGeometry.Transform = rotateTransform1;

            Pen centerPen = new Pen(Brushes.White, 0);
            centerPen.Freeze();
            dc.DrawGeometry(brush, centerPen, pathGeometry);

            // Lower shape: the upper shape's points with both offsets negated, so it points the
            // opposite way below the centre.
            Point point6 = new Point(canvasCenter.X - 9, canvasCenter.Y + 2);
            Point point7 = new Point(canvasCenter.X + 9, canvasCenter.Y + 2);
            Point point8 = new Point(canvasCenter.X + 9, canvasCenter.Y + 5);
            Point point9 = new Point(canvasCenter.X - 3, canvasCenter.Y + 5);
            Point point10 = new Point(canvasCenter.X - 3, canvasCenter.Y + 9);
            PolyLineSegment polyLineSegment2 = new PolyLineSegment();
            polyLineSegment2.Points.Add(point6);
            polyLineSegment2.Points.Add(point7);
            polyLineSegment2.Points.Add(point8);
            polyLineSegment2.Points.Add(point9);
            polyLineSegment2.Points.Add(point10);
            PathFigure pathFigure1 = new PathFigure();
            pathFigure1.IsClosed = true;
            pathFigure1.IsFilled = true;
            pathFigure1.StartPoint = point6;
            PathSegmentCollection pathSegmentCollection1 = new PathSegmentCollection();
            pathFigure1.Segments = pathSegmentCollection1;
            pathSegmentCollection1.Add(polyLineSegment2);
            PathFigureCollection pathFigureCollection1 = new PathFigureCollection();
            pathFigureCollection1.Add(pathFigure1);
            PathGeometry pathGeometry1 = new PathGeometry();
            pathGeometry1.Figures = pathFigureCollection1;
            pathGeometry1.Transform = rotateTransform1;

            dc.DrawGeometry(brush, centerPen, pathGeometry1);
        }

        //绘制台站资源
        private void DrawStation(DrawingContext dc, Point center, string text, double size, Brush brush)
        {
            // Adds the canvas margins, then draws a square of side size centred on the point and
            // writes the label just inside its top-left corner in the same brush.
            Point point = new Point(center.X + canvasLeft, center.Y + canvasTop);
            Rect rect = new Rect(point.X - size / 2, point.Y - size / 2, size, size);

            Pen centerPen = new Pen(brush, 1);
            centerPen.Freeze();
            dc.DrawRectangle(Brushes.Transparent, centerPen, rect);

            FormattedText formattedText = new FormattedText(text, new System.Globalization.CultureInfo("zh-CN"), FlowDirection.LeftToRight, new Typeface("Arial"), stationFontSize, brush, 1);
            dc.DrawText(formattedText, new Point(point.X - size / 2 + 1, point.Y - size / 2 + 5));
        }

        //绘制格网资源
        private void DrawGrid(DrawingContext dc, int xLines, int yLines, double unit)
        {
            // Grid extent in whole pixels: the world ranges times drawUnit, truncated to int.
            Point point = new Point(canvasLeft, canvasTop);
            int width = (int)(drawUnit * canvasWidthRange);
            int height = (int)(drawUnit * canvasHeightRange);
            //绘制网格
            if (IsShowGrid)
            {
                Pen cline = new Pen(GridLineBrush, GridLineWidth);
                Pen centerPen = cline;
                Pen centerPen2 = new Pen(GridLineBrush, 0.5);
                for (int i = 0; i < xLines + 1; i++)
                {
                    if ((i % (gridTextSpacing / unit)) == 0)
                    {
                        centerPen = centerPen2;
                    }
                    else
                    {
                        centerPen = cline;
                    }
                    centerPen.Freeze();
                    dc.DrawLine(centerPen, new Point(point.X + 0, point.Y + i * drawUnit * unit), new Point(point.X + width, point.Y + i * drawUnit * unit));
                }
                // Vertical lines run rightward from canvasLeft with the same thick-line rule.
                for (int i = 0; i < yLines + 1; i++)
                {
                    if ((i % (gridTextSpacing / unit)) == 0)
                    {
                        centerPen = centerPen2;
                    }
                    else
                    {
                        centerPen = cline;
                    }
                    dc.DrawLine(centerPen, new Point(point.X + i * drawUnit * unit, point.Y + 0), new Point(point.X + i * drawUnit * unit, point.Y + height));
                }
            }

            //绘制原点文字
            if (IsShowGridText)
            {
                // The width of this sample label, the easting one unit past the origin with no
                // decimals, is measured from Arial glyph advance widths. Half of it shifts every
                // easting label. Without an Arial glyph typeface this throws.
                string eastString = (baseX + unit).ToString("F0");
                var typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

                if (!typeface.TryGetGlyphTypeface(out var glyphTypeface)) throw new InvalidOperationException("No glyphtypeface found");

                ushort[] glyphIndexes = new ushort[eastString.Length];
                double[] advanceWidths = new double[eastString.Length];
                double textWidth = 0;

                for (int n = 0; n < eastString.Length; n++)
                {
                    ushort glyphIndex = glyphTypeface.CharacterToGlyphMap[eastString[n]];
                    glyphIndexes[n] = glyphIndex;
                    double width1 = glyphTypeface.AdvanceWidths[glyphIndex] * fontSize;
                    advanceWidths[n] = width1;

                    textWidth += width1;
                }

                // Northing labels are placed bottom-up: label i goes on row xLines − i, which
                // matches the flipped Y mapping. With xLines × unit equal to canvasHeightRange,
                // label i sits on the line for baseY + i × unit. Values are shown relative to
                // GlobalConfig.BaseY.
                for (int i = 0; i < xLines + 1; i++)
                {
                    // Only every gridTextSpacing in world units gets a label, the same lines drawn
                    // thick above.
                    if (((i * unit) % gridTextSpacing) == 0)
                    {
                        string line1 = (baseY + i * unit - GlobalConfig.BaseY).ToString("F0");
                        FormattedText formattedText1 = new FormattedText(line1, new System.Globalization.CultureInfo("zh-CN"), FlowDirection.RightToLeft, typeface, fontSize, Brushes.Black, 1);
                        dc.DrawText(formattedText1, new Point(point.X - 10, point.Y + (xLines - i) * drawUnit * unit - 6));

                    }
                }
                // Easting labels go below the grid, one per labelled vertical line, with values
                // relative to GlobalConfig.BaseX.
                for (int i = 0; i < yLines + 1; i++)
                {
                    if (((i * unit) % gridTextSpacing) == 0)
                    {
                        string line1 = (baseX + i * unit - GlobalConfig.BaseX).ToString("F0");
                        FormattedText formattedText1 = new FormattedText(line1, new System.Globalization.CultureInfo("zh-CN"), FlowDirection.RightToLeft, typeface, fontSize, Brushes.Black, 1);
                        dc.DrawText(formattedText1, new Point(point.X + i * drawUnit * unit + textWidth / 2, (xLines + 1) * drawUnit * unit + 20));
                    }
                }
            }
        }
        #endregion


        #region 拖动和缩放
        /// <summary>
        /// Zooms about the pointer. The point is mapped back to content coordinates, scale is added
        /// to both axes unless the result would fall below 1, and the translation is reset so the
        /// same content point stays under the pointer. Example: content (100, 100) under screen
        /// (300, 300) at new scale 2 gives a translate of 300 − 200 = 100.
        /// </summary>
        private void ZoomImage(TransformGroup group, Point point, double scale)
        {
            Point pCenter = group.Inverse.Transform(point);

            ScaleTransform scaleT = group.Children[0] as ScaleTransform;
            if (scaleT.ScaleX + scale < 1) return;
            scaleT.ScaleX += scale;
            scaleT.ScaleY += scale;

            TranslateTransform translateT = group.Children[1] as TranslateTransform;
            translateT.X = -1 * ((pCenter.X * scaleT.ScaleX) - point.X);
            translateT.Y = -1 * ((pCenter.Y * scaleT.ScaleY) - point.Y);
        }
        /// <summary>
        /// Pointer position at the last drag step; DoImageMove moves the view by the change since
        /// this point.
        /// </summary>
        Point previousMousePoint;
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The drag starts here, and capturing the mouse keeps move and up events coming when
            // the pointer leaves the canvas.
            this._downPoint = e.GetPosition(sender as Canvas);
            previousMousePoint = _downPoint;
            this._isMoving = true;
            (sender as Canvas).CaptureMouse();
            e.Handled = true;
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the drag and releases the capture taken on the button press.
            _isMoving = false;
            (sender as Canvas).ReleaseMouseCapture();
            e.Handled = true;
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves the view only while the left button is held since a press on the canvas.
            if (this._isMoving)
            {
                Point newPoint = e.GetPosition(sender as Canvas);
                TranslateTransform translate = transGroup.Children[1] as TranslateTransform;

                DoImageMove(translate, newPoint);
                e.Handled = true;
            }
        }

        private void DoImageMove(TranslateTransform transform, Point position)
        {
            // Moves the view by the pointer's change since the last step. Example: from (10, 10)
            // to (15, 7) moves it 5 right and 3 up.
            transform.X += position.X - previousMousePoint.X;
            transform.Y += position.Y - previousMousePoint.Y;
            previousMousePoint = position;
        }
        private void SystemMonitor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the view centred horizontally and copies the canvas size into width and
            // height; drawUnit and the ranges stay as the constructor set them.
            mainView.SetValue(Canvas.LeftProperty, (this.RenderSize.Width - mainView.ActualWidth) / 2);
            width = canvas.Width;
            height = canvas.Height;
        }
        #endregion
        #endregion

    }
}
