/*
 * Draws a plan map of the project work area: a background built from the layers of a CAD drawing,
 * a coordinate grid, recent alarm events coloured by elevation, and blinking markers on selected
 * events. World coordinates (east X, north Y) become canvas pixels through one shared base point
 * (baseX, baseY), one scale factor drawUnit and fixed margins, with north flipped so that it grows
 * upward. The constructor computes that mapping from the project work area, and
 * CreateBackgroudByDwg, Draw and DrawGrid all use it. Received events are redrawn by a
 * ReportPlanImage whose visual host sits on the canvas, and alarm selections published on the
 * event aggregator start a storyboard on the canvas. The mouse wheel zooms and a right-button drag
 * pans by editing the two transforms in transGroup, and a left click hit-tests the drawn events to
 * open a tooltip. CadLayers must be filled by CreateBackgroudByDwg before Draw runs, or the CAD
 * lines and text are not drawn.
 */
using Arction.Wpf.Charting;
using log4net;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.Common.Helpers;
using Zenrozo.EWS.Client.Models;
using Unity;
using Zenrozo.EWS.Client.Common.MessageEvents;
using System.Windows.Threading;
using System.Configuration;
using WW.Cad.IO;
using WW.Cad.Model.Entities;
using MaterialDesignThemes.Wpf;
using WW.Cad.Model.Tables;
using DxfLine = WW.Cad.Model.Entities.DxfLine;
using DxfPolyline2D = WW.Cad.Model.Entities.DxfLwPolyline;
using DxfMText = WW.Cad.Model.Entities.DxfMText;
using DxfText = WW.Cad.Model.Entities.DxfText;
using DxfHatch = WW.Cad.Model.Entities.DxfHatch;
using Zenrozo.EWS.Client.FocalMechanism.Core;
using Zenrozo.EWS.Client.FocalMechanism.Model;
using Zenrozo.Microseismic.BaseLib.Models;

namespace Zenrozo.EWS.Client.PageModule.Views
{
    /// <summary>
    /// EarlyWarningView.xaml 的交互逻辑
    /// </summary>
    public partial class EarlyWarningView : UserControl
    {
        public ProcessCore pCore { get; set; }
        public Factory factory { get; set; }
        public FMMap fmMap { get; set; }
        public MmEvent curMmEvent { get; set; }



        double _scale = 1;
        /// <summary>
        /// The setter only stores the value in _scale. Zooming is done through the transforms in
        /// transGroup.
        /// </summary>
        public double Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;

            }
        }
        /// <summary>
        /// Filled by CreateBackgroudByDwg with one entry for each configured layer marked as shown,
        /// and read by DrawDwg on every Draw. Entries are appended and never replaced, so each call
        /// of CreateBackgroudByDwg adds its layers again.
        /// </summary>
        public List<CadLayer> CadLayers { get; set; }
        /// <summary>
        /// Resolved from the container in the constructor. The update subscription runs its redraw
        /// through this dispatcher's Invoke.
        /// </summary>
        Dispatcher _dispatcher;
        private readonly IEventAggregator _ea;
        private VisualHost host;
        /// <summary>
        /// Child 0 is a ScaleTransform and child 1 a TranslateTransform. ZoomImage and
        /// Canvas_MouseMove cast by these positions, so the order set in the constructor must be
        /// kept.
        /// </summary>
        public TransformGroup transGroup;
        /// <summary>
        /// Matches rpi.DrawGierInTime: the events, the canvas width and height, the show window in
        /// seconds, and the current time.
        /// </summary>
        private delegate void HandleDataGeneratedDelegate(List<GridItemEventResult> results, double dw, double dh, int ts, DateTime inTime);
        private HandleDataGeneratedDelegate _handleDataGenerated;

        /// <summary>
        /// Draws the received events into its own host, which the constructor adds to the canvas.
        /// It also converts an event into a canvas offset for the blink markers, and its host is
        /// hit-tested on left-button up.
        /// </summary>
        private ReportPlanImage rpi = new ReportPlanImage();

        /// <summary>
        /// Records the names of started blink animations. When it holds more than 20 entries before
        /// an add, the oldest is dropped first, so it peaks at 21: with 21 entries one is removed
        /// and one added; with 20 entries one is just added. Dropping an entry does not touch the
        /// canvas.
        /// </summary>
        public List<EventAinimationElement> eventAinimationElements = new List<EventAinimationElement>();
        /// <summary>
        /// Marker radius in pixels. List-selected markers are 20 px across (twice this) and
        /// plan-selected markers 12 px across (1.2 times this).
        /// </summary>
        double eaiRadis = 10;
        /// <summary>
        /// The default is 86400 s, or one day. The constructor replaces it from the app settings.
        /// Draw skips older events, and the value is also passed to rpi for received events.
        /// </summary>
        int EventShowTotalSeconds = 1440 * 60;
        public EarlyWarningView(IUnityContainer unityContainer, IEventAggregator ea)
        {
            #region 界面加载画图
            // Must run first, because the following steps read and modify canvas, which the XAML
            // creates.
            InitializeComponent();

            _ea = ea;
            _dispatcher = unityContainer.Resolve<Dispatcher>();

            // Draws an empty plan at the canvas's set size, then puts rpi's host on the canvas so
            // that its later redraws and hit tests use the canvas.
            rpi.Draw(null, canvas.Width, canvas.Height);
            canvas.Children.Add(rpi.host);
            #endregion
            #region 绘图配置初始化
            // The base point is the south-west corner of the work area. Every world-to-pixel
            // conversion subtracts it before scaling.
            baseX = GlobalConfig.ProjectConfig.WorkArea.EMin;
            baseY = GlobalConfig.ProjectConfig.WorkArea.NMin;
            // Each range is rounded up to the next multiple of 100. For example, EMin 1000 and
            // EMax 2250 give 1250 / 100 = 12.5, which rounds to 13, so the range is 1300.
            canvasWidthRange = Math.Ceiling((GlobalConfig.ProjectConfig.WorkArea.EMax - GlobalConfig.ProjectConfig.WorkArea.EMin) / 100) * 100;
            canvasHeightRange = Math.Ceiling((GlobalConfig.ProjectConfig.WorkArea.NMax - GlobalConfig.ProjectConfig.WorkArea.NMin) / 100) * 100;
            gridTextSpacing = 500;
            width = canvas.Width;
            height = canvas.Height;
            // Pixels per world unit on each axis, measured inside the margins. With the default
            // 700 px canvas and a 2000-unit east range this is (700 - 80 - 50) / 2000 = 0.285.
            xDrawUnit = (width - canvasLeft - canvasRight) / canvasWidthRange;
            yDrawUnit = (height - canvasTop - canvasBottom) / canvasHeightRange;
            // The smaller factor is used on both axes so the whole area fits without distortion.
            // For example, 0.285 east against 600 / 1300 ≈ 0.46 north gives 0.285.
            drawUnit = xDrawUnit < yDrawUnit ? xDrawUnit : yDrawUnit;
            CadLayers = new List<CadLayer>();
            // The handler recentres mainView and refreshes width and height. It does not recompute
            // drawUnit.
            this.SizeChanged += SystemMonitor_SizeChanged;
            #endregion
            #region 图纸缩放配置
            transGroup = new TransformGroup();
            // The scale starts at 1, which is the smallest that ZoomImage allows. The translation
            // starts at 380 px to the left.
            transGroup.Children.Add(new ScaleTransform(1, 1));
            transGroup.Children.Add(new TranslateTransform(-380, 0));
            canvas.RenderTransform = transGroup;
            #endregion

            // AppSettings returns null for a missing key, so ToString throws. A non-integer value
            // makes int.Parse throw. Either way the view cannot be constructed without a valid
            // EventShowTotalSeconds entry.
            EventShowTotalSeconds = int.Parse(ConfigurationManager.AppSettings["EventShowTotalSeconds"].ToString());

            // Bound once here so that the subscription below calls the same ReportPlanImage method
            // each time.
            _handleDataGenerated = rpi.DrawGierInTime;
            // Events may be published off the UI thread, so drawing, and reading the canvas size,
            // is marshalled onto the dispatcher with Invoke. The call blocks the publisher until
            // the received events are redrawn with the current canvas size.
            this._ea.GetEvent<UpdateReceivedEventMessage>().Subscribe(u => this._dispatcher.Invoke(() => this._handleDataGenerated(
                GlobalData.ReceivedEvents, this.canvas.ActualWidth, this.canvas.ActualHeight, this.EventShowTotalSeconds, DateTime.Now)));

            // Prism runs this handler on the publishing thread by default, and it is not
            // marshalled. Publishers must therefore send it from the UI thread, because the
            // handler creates and animates canvas elements. The selected event blinks with three
            // sweeps.
            _ea.GetEvent<SelectAlarmEventMessage>().Subscribe(aem => { ClickEventInListStoryBoard(aem, 3); });
        }

        /// <summary>
        /// Converts the event into a canvas offset and names the marker and its gradient stop "ell"
        /// and "gstop" plus the EventID. If a marker with that name is still registered, its
        /// animation is running and the call does nothing. Otherwise an invisible ellipse is added
        /// and a storyboard fades it in. Its opacity mask then sweeps a transparent ring from the
        /// centre to the edge Repeat times, each sweep taking 2 s, so Repeat 3 runs about 6 s. When
        /// the storyboard completes, the ellipse is removed and both names are unregistered, so the
        /// same event can blink again.
        /// </summary>
        public void ClickEventInListStoryBoard(GridItemEventResult gier, int Repeat)//控件闪动
        {
            EventAinimationItem eai = rpi.ConvertGierToEai(gier);
            EventAinimationElement eae = new EventAinimationElement();

            // The names are shared with ClickEventInPlanStoryBoard, so an event already blinking
            // from either method is ignored by both.
            eae.EllName = "ell" + gier.EventID.ToString();
            eae.GStopName = "gstop" + gier.EventID.ToString();
            object obj = canvas.FindName(eae.EllName);
            if (obj == null)
            {
                if (eventAinimationElements.Count > 20)
                {
                    eventAinimationElements.RemoveAt(0);
                }
                eventAinimationElements.Add(eae);
                Ellipse eli = new Ellipse();
                eli.Name = eae.EllName;
                eli.Width = eaiRadis * 2;
                eli.Height = eaiRadis * 2;
                eli.Fill = Brushes.Blue;
                eli.Stroke = new SolidColorBrush(Colors.Red);
                eli.StrokeThickness = 2;
                // The ellipse sits at the canvas origin, so the translation moves its top-left
                // corner back by the radius to centre it on the event. For example, OffsetX 300
                // with radius 10 gives left 290, and the 20 px width centres it at 300.
                TranslateTransform g1 = new TranslateTransform(eai.OffsetX - eaiRadis, eai.OffsetY - eaiRadis);
                eli.RenderTransform = g1;
                // The marker starts hidden. The first animation fades it in from 0.2.
                eli.Opacity = 0;

                canvas.Children.Add(eli);
                Storyboard temst = new Storyboard();
                temst.Name = eae.EllName;
                // Runs after the longest child animation ends, which is the offset sweep (2 s ×
                // Repeat). The names are unregistered here so that the FindName check above lets
                // this event animate again.
                temst.Completed += (s, e) =>
                {
                    Ellipse ell = canvas.FindName(eae.EllName) as Ellipse;
                    canvas.Children.Remove(ell);
                    canvas.UnregisterName(eae.EllName);
                    canvas.UnregisterName(eae.GStopName);
                };
                // Register the ellipse and its name
                canvas.RegisterName(eae.EllName, eli);

                DoubleAnimation da = new DoubleAnimation();
                da.From = .2;
                da.To = 1;
                da.Duration = new Duration(TimeSpan.FromSeconds(2.0));
                da.BeginTime = TimeSpan.FromSeconds(0);
                da.FillBehavior = FillBehavior.HoldEnd;
                Storyboard.SetTargetName(da, eae.EllName);
                Storyboard.SetTargetProperty(da, new PropertyPath(Ellipse.OpacityProperty));
                temst.Children.Add(da);

                RadialGradientBrush radialGradient = new RadialGradientBrush();
                // The mask has opaque stops at offsets 0 and 1 around a middle stop. Once that
                // middle stop is transparent and moves outward, the opacity is 1 at the centre,
                // falls to 0 at the moving stop and rises back to 1 at the edge, which shows as a
                // ring.
                GradientStop g1gs1 = new GradientStop(Color.FromArgb(255, 0, 0, 0), 0);

                GradientStop g2gs1 = new GradientStop(Color.FromArgb(255, 0, 0, 0), 0);

                GradientStop g3gs1 = new GradientStop(Color.FromArgb(255, 0, 0, 0), 1);
                
                radialGradient.GradientStops.Add(g1gs1);
                radialGradient.GradientStops.Add(g2gs1);
                radialGradient.GradientStops.Add(g3gs1);
                eli.OpacityMask = radialGradient;
                // A gradient stop inside a brush cannot be found by element name on its own.
                // Registering it in the canvas name scope lets the colour and offset animations
                // target it.
                canvas.RegisterName(eae.GStopName, g2gs1);
                ColorAnimation ca = new ColorAnimation();
                ca.To = Color.FromArgb(0, 0, 0, 0);
                // A zero-length animation held at its end makes the middle stop transparent as
                // soon as the storyboard begins.
                ca.Duration = new Duration(TimeSpan.FromSeconds(0));
                ca.BeginTime = TimeSpan.FromSeconds(0);
                ca.FillBehavior = FillBehavior.HoldEnd;
                Storyboard.SetTargetName(ca, eae.GStopName);
                Storyboard.SetTargetProperty(ca, new PropertyPath(GradientStop.ColorProperty));
                temst.Children.Add(ca);

                DoubleAnimation da2 = new DoubleAnimation();
                da2.To = 1.0;
                da2.Duration = new Duration(TimeSpan.FromSeconds(2));
                // Sets the number of ring sweeps, and with it how long the storyboard runs before
                // Completed removes the marker.
                da2.RepeatBehavior = new RepeatBehavior(Repeat);
                da2.BeginTime = TimeSpan.FromSeconds(0);
                Storyboard.SetTargetName(da2, eae.GStopName);
                Storyboard.SetTargetProperty(da2, new PropertyPath(GradientStop.OffsetProperty));
                temst.Children.Add(da2);

                // Passing the canvas sets the name scope in which the target names are looked up.
                temst.Begin(canvas);
            }
        }

        /// <summary>
        /// Follows the same steps as ClickEventInListStoryBoard, with a smaller marker 12 px
        /// across. The left-click handler calls it with Repeat 1, so a clicked event shows one 2 s
        /// sweep and then its marker is removed.
        /// </summary>
        public void ClickEventInPlanStoryBoard(GridItemEventResult gier, int Repeat)//控件闪动
        {
            EventAinimationItem eai = rpi.ConvertGierToEai(gier);
            EventAinimationElement eae = new EventAinimationElement();

            eae.EllName = "ell" + gier.EventID.ToString();
            eae.GStopName = "gstop" + gier.EventID.ToString();
            object obj = canvas.FindName(eae.EllName);
            if (obj == null)
            {
                if (eventAinimationElements.Count > 20)
                {
                    eventAinimationElements.RemoveAt(0);
                }
                eventAinimationElements.Add(eae);
                Ellipse eli = new Ellipse();
                eli.Name = eae.EllName;
                eli.Width = eaiRadis * 1.2;
                eli.Height = eaiRadis * 1.2;
                eli.Fill = Brushes.Blue;
                eli.Stroke = new SolidColorBrush(Colors.Red);
                eli.StrokeThickness = 2;
                // Centres the 12 px marker by moving it back by half its size, 0.6 × radius = 6
                // px.
                TranslateTransform g1 = new TranslateTransform(eai.OffsetX - eaiRadis * .6, eai.OffsetY - eaiRadis * .6);
                eli.RenderTransform = g1;
                eli.Opacity = 0;

                canvas.Children.Add(eli);
                Storyboard temst = new Storyboard();
                temst.Name = eae.EllName;
                temst.Completed += (s, e) =>
                {
                    Ellipse ell = canvas.FindName(eae.EllName) as Ellipse;
                    canvas.Children.Remove(ell);
                    canvas.UnregisterName(eae.EllName);
                    canvas.UnregisterName(eae.GStopName);
                };
                // Register the ellipse and its name
                canvas.RegisterName(eae.EllName, eli);

                DoubleAnimation da = new DoubleAnimation();
                da.From = .2;
                da.To = 1;
                da.Duration = new Duration(TimeSpan.FromSeconds(2.0));
                da.BeginTime = TimeSpan.FromSeconds(0);
                da.FillBehavior = FillBehavior.HoldEnd;
                Storyboard.SetTargetName(da, eae.EllName);
                Storyboard.SetTargetProperty(da, new PropertyPath(Ellipse.OpacityProperty));
                temst.Children.Add(da);

                RadialGradientBrush radialGradient = new RadialGradientBrush();
                GradientStop g1gs1 = new GradientStop(Color.FromArgb(255, 0, 0, 0), 0);

                GradientStop g2gs1 = new GradientStop(Color.FromArgb(255, 0, 0, 0), 0);

                GradientStop g3gs1 = new GradientStop(Color.FromArgb(255, 0, 0, 0), 1);

                radialGradient.GradientStops.Add(g1gs1);
                radialGradient.GradientStops.Add(g2gs1);
                radialGradient.GradientStops.Add(g3gs1);
                eli.OpacityMask = radialGradient;
                canvas.RegisterName(eae.GStopName, g2gs1);
                ColorAnimation ca = new ColorAnimation();
                ca.To = Color.FromArgb(0, 0, 0, 0);
                ca.Duration = new Duration(TimeSpan.FromSeconds(0));
                ca.BeginTime = TimeSpan.FromSeconds(0);
                ca.FillBehavior = FillBehavior.HoldEnd;
                Storyboard.SetTargetName(ca, eae.GStopName);
                Storyboard.SetTargetProperty(ca, new PropertyPath(GradientStop.ColorProperty));
                temst.Children.Add(ca);

                DoubleAnimation da2 = new DoubleAnimation();
                da2.To = 1.0;
                da2.Duration = new Duration(TimeSpan.FromSeconds(2));
                da2.RepeatBehavior = new RepeatBehavior(Repeat);
                da2.BeginTime = TimeSpan.FromSeconds(0);
                Storyboard.SetTargetName(da2, eae.GStopName);
                Storyboard.SetTargetProperty(da2, new PropertyPath(GradientStop.OffsetProperty));
                temst.Children.Add(da2);

                temst.Begin(canvas);
            }
        }
        private void OnStoryboardCompleted(object sender, EventArgs e)
        {

            // Looks up the fixed name "ell" rather than a per-event name.
            Ellipse ell = canvas.FindName("ell") as Ellipse;
            canvas.Children.Remove(ell);
        }
        /// <summary>
        /// Does the same clean-up as the storyboards' Completed handlers for one recorded element:
        /// it unregisters both names and removes the ellipse from the canvas.
        /// </summary>
        private void RemoveAinimationElement(EventAinimationElement eae)
        {
            Ellipse ell = canvas.FindName(eae.EllName) as Ellipse;
            canvas.UnregisterName(eae.EllName);
            canvas.UnregisterName(eae.GStopName);
            canvas.Children.Remove(ell);
        }

        /// <summary>
        /// Rebuilds the whole plan as one DrawingVisual and replaces the previous one. The paint
        /// order is the background rectangle inside the margins, then the grid, then the CAD
        /// layers, then the recent alarm events, so events paint over everything else.
        /// </summary>
        public void Draw()
        {

            if (host.visuals.Count > 0)
            {
                // Only the first visual is removed, so each call replaces the last one as long as
                // the host holds only Draw's visual.
                host.RemoveVisual(host.visuals[0]);
            }
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                Pen pen = new Pen(Brushes.White, 0);
                dc.DrawRectangle(new SolidColorBrush(BackGroundColor), pen, new Rect(canvasLeft, canvasTop, width - canvasLeft - canvasRight, height - canvasTop - canvasBottom));
                // The number of grid cells per axis. For example, a 1300-unit north range with a
                // 100-unit cell gives 13. The north count is passed as DrawGrid's xLines, which
                // counts the horizontal lines stepped down the height, and the east count as
                // yLines, which counts the vertical lines.
                int grid_yRow = (int)(Math.Ceiling(canvasHeightRange / unit));
                int grid_xRow = (int)(Math.Ceiling(canvasWidthRange / unit));
                DrawGrid(dc, grid_yRow, grid_xRow, unit);
                
                DrawDwg(dc);
                  
                if (IsShowEvent)
                {
                    if (GlobalData.AlarmEvents != null)
                    {
                        if (GlobalData.AlarmEvents.Count > 0)
                        {
                            foreach (GridItemEventResult geie in GlobalData.AlarmEvents)
                            {
                                // EventTime is parsed with the current culture on every draw, and
                                // an unparsable time throws. Only events younger than
                                // EventShowTotalSeconds are drawn; with the default of 86400, an
                                // event from 25 hours ago is skipped.
                                if ((DateTime.Now - DateTime.Parse(geie.EventTime)).TotalSeconds < EventShowTotalSeconds)
                                {
                                    // Magnitude scales the radius factor linearly: ML 0 gives 2.1,
                                    // ML 2 gives 3.1 and ML -4 gives 0.1. The factor is multiplied
                                    // by EventSize, so with EventSize 3 an ML 2 event has a radius
                                    // of about 9.3 px.
                                    float size = (float)((4 + geie.ML) / 4f * 2) + .1f;
                                    // Elevation is mapped linearly onto the depth colour table.
                                    // For example, with ZMin -1000, ZMax 0, Z -500 and 10 colours,
                                    // the index is 5. A Z outside the configured Z range takes the
                                    // nearest end colour.
                                    int y = Math.Clamp((int)((geie.Z - GlobalConfig.ProjectConfig.WorkArea.ZMin) / Math.Abs(GlobalConfig.ProjectConfig.WorkArea.ZMax - GlobalConfig.ProjectConfig.WorkArea.ZMin) * GlobalConfig.ColorCountDefault), 0, GlobalConfig.ColorCountDefault);
                                    Color c = GlobalConfig.eventDepthColor[y];
                                    // The shared BrushEvent field is overwritten for each event
                                    // and keeps the colour of the last event drawn.
                                    BrushEvent = new SolidColorBrush(c);
                                    Pen pen2 = new Pen(BrushEvent, 0);
                                    // East grows to the right from canvasLeft. North is flipped by
                                    // subtracting from canvasHeightRange so that it grows upward.
                                    // For example, with baseX 1000, X 1500 and drawUnit 0.285, x =
                                    // 80 + 500 × 0.285 = 222.5. With baseY 1000, Y 1300 and range
                                    // 1300, y = 50 + (1300 - 300) × 0.285 = 335.
                                    dc.DrawEllipse(BrushEvent, pen2, new System.Windows.Point(canvasLeft + (geie.X - baseX) * drawUnit, canvasTop + (canvasHeightRange - (geie.Y - baseY)) * drawUnit), EventSize * size, EventSize * size);
                                }
                            }
                        }
                    }
                }
            }
            host.AddVisual(drawingVisual);
            
        }
          
        /// <summary>
        /// Reads the configured CAD file and, for each configured layer marked as shown, turns the
        /// entities on that layer into pixel-space lines and text stored in a new CadLayer. It uses
        /// the same world-to-pixel mapping as Draw, so it must run after the constructor has set
        /// baseX, baseY and drawUnit. Its result is drawn by DrawDwg.
        /// </summary>
        public void CreateBackgroudByDwg()
        {
            
            string dwgpath = GlobalConfig.ProjectConfig.CadFileName;
            // The whole model is read again on every call, and any read error propagates to the
            // caller.
            WW.Cad.Model.DxfModel model = DwgReader.Read(dwgpath);
            Typeface typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            
            foreach (CadLayerModel clc in GlobalConfig.CadLayerConfigs)
            {
                if (clc.isShow)
                {
                    // Entities are matched to the configured layer by exact, case-sensitive name
                    // equality.
                    List<DxfEntity> lstDxfEntities = model.Entities.FindAll(et => et.Layer.Name == clc.name);

                        // A layer is created for every shown configuration, even when no entity
                        // matches, so an empty layer still gets an entry in CadLayers.
                        CadLayer layer = new CadLayer(clc.name, clc.lineColor, clc.linewidth, true);

                        foreach (DxfEntity item in lstDxfEntities)
                        {
                            List<System.Windows.Point> points = new List<System.Windows.Point>();
                            // Only the listed entity types add points or text. Any other type
                            // leaves points empty and adds nothing.
                            switch (item.EntityType)
                            {
                                case "POLYLINE":
                                    foreach (DxfVertex3D pd in ((DxfPolyline3D)item).Vertices)
                                    {
                                        // Vertices outside the work area, bounds inclusive, are
                                        // dropped one by one. The vertices that remain are still
                                        // joined in order, so a polyline leaving and re-entering
                                        // the area gets a straight line across the gap.
                                        if (pd.X >= GlobalConfig.ProjectConfig.WorkArea.EMin && pd.X <= GlobalConfig.ProjectConfig.WorkArea.EMax && pd.Y >= GlobalConfig.ProjectConfig.WorkArea.NMin && pd.Y <= GlobalConfig.ProjectConfig.WorkArea.NMax)
                                        {
                                            double x = canvasLeft + (pd.X - baseX) * drawUnit;
                                            double y = canvasTop + (canvasHeightRange - (pd.Y - baseY)) * drawUnit;
                                            points.Add(new System.Windows.Point(x, y));
                                        }
                                    }
                                    break;
                                case "LWPOLYLINE":
                                    foreach (DxfLwPolyline.Vertex pd in ((DxfLwPolyline)item).Vertices)
                                    {
                                        if (pd.X >= GlobalConfig.ProjectConfig.WorkArea.EMin && pd.X <= GlobalConfig.ProjectConfig.WorkArea.EMax && pd.Y >= GlobalConfig.ProjectConfig.WorkArea.NMin && pd.Y <= GlobalConfig.ProjectConfig.WorkArea.NMax)
                                        {
                                            double x = canvasLeft + (pd.X - baseX) * drawUnit;
                                            double y = canvasTop + (canvasHeightRange - (pd.Y - baseY)) * drawUnit;
                                            points.Add(new System.Windows.Point(x, y));
                                        }
                                    }
                                    break;
                                case "MTEXT":
                                    // Text is kept only when its insertion point lies inside the
                                    // work area, and it is drawn at that point converted to
                                    // pixels.
                                    DxfMText dxfMtext = (DxfMText)item;
                                    if (
                                  dxfMtext.InsertionPoint.X >= GlobalConfig.ProjectConfig.WorkArea.EMin &&
                                  dxfMtext.InsertionPoint.X <= GlobalConfig.ProjectConfig.WorkArea.EMax &&
                                  dxfMtext.InsertionPoint.Y >= GlobalConfig.ProjectConfig.WorkArea.NMin &&
                                  dxfMtext.InsertionPoint.Y <= GlobalConfig.ProjectConfig.WorkArea.NMax

                                  )
                                    {

                                        string mText = dxfMtext.Text;
                                        FormattedText formattedText;
                                        // The font size and colour come from the layer
                                        // configuration. The culture, flow direction and alignment
                                        // are set the same way for TEXT entities below.
                                        formattedText = new FormattedText(
                                              mText,
                                              new System.Globalization.CultureInfo("zh-CN"),
                                              System.Windows.FlowDirection.RightToLeft,
                                              typeface,
                                              clc.fontSize,
                                              new SolidColorBrush(clc.lineColor),
                                              1);
                                        formattedText.TextAlignment = System.Windows.TextAlignment.Right;

                                        double x = canvasLeft + (dxfMtext.InsertionPoint.X - baseX) * drawUnit;
                                        double y = canvasTop + (canvasHeightRange - (dxfMtext.InsertionPoint.Y - baseY)) * drawUnit;
                                        System.Windows.Point point = new System.Windows.Point(x, y);
                                        layer.TextCollection.Add(new CadText(formattedText, point, true));

                                    }
                                    break;
                                case "TEXT":
                                    // Single-line text is placed by AlignmentPoint1 rather than by
                                    // an insertion point.
                                    DxfText text = (DxfText)item;
                                    if (
                                 text.AlignmentPoint1.X >= GlobalConfig.ProjectConfig.WorkArea.EMin &&
                                 text.AlignmentPoint1.X <= GlobalConfig.ProjectConfig.WorkArea.EMax &&
                                 text.AlignmentPoint1.Y >= GlobalConfig.ProjectConfig.WorkArea.NMin &&
                                 text.AlignmentPoint1.Y <= GlobalConfig.ProjectConfig.WorkArea.NMax
                                 )
                                    {

                                        string mtext = text.Text;
                                        FormattedText formattedText;
                                        formattedText = new FormattedText(
                                              mtext,
                                              new System.Globalization.CultureInfo("zh-CN"),
                                              System.Windows.FlowDirection.RightToLeft,
                                              typeface,
                                              clc.fontSize,
                                              new SolidColorBrush(clc.lineColor),
                                              1);
                                        formattedText.TextAlignment = System.Windows.TextAlignment.Right;

                                        double x = canvasLeft + (text.AlignmentPoint1.X - baseX) * drawUnit;
                                        double y = canvasTop + (canvasHeightRange - (text.AlignmentPoint1.Y - baseY)) * drawUnit;
                                        System.Windows.Point point = new System.Windows.Point(x, y);
                                        layer.TextCollection.Add(new CadText(formattedText, point, true));

                                    }
                                    break;
                                case "CIRCLE":
                                    // A circle is read but adds no points or text, so circles are
                                    // not drawn.
                                    DxfCircle circle = (DxfCircle)item;

                                    break;

                                case "HATCH":
                                    DxfHatch hatch = (DxfHatch)item;

                                    // Only the first boundary path of a hatch is read, and only
                                    // its line edges; an arc or other edge type is skipped.
                                    foreach (DxfHatch.BoundaryPath.Edge edge in hatch.BoundaryPaths[0].Edges)
                                    {

                                        if (!(edge is DxfHatch.BoundaryPath.LineEdge line)) continue;

                                        // Each line edge adds both its start and its end, so the
                                        // joining loop below also links one edge's end to the next
                                        // edge's start. On a contiguous boundary those links have
                                        // zero length.
                                        double x1 = canvasLeft + (line.Start.X - baseX) * drawUnit;
                                        double y1 = canvasTop + (canvasHeightRange - (line.Start.Y - baseY)) * drawUnit;
                                        points.Add(new System.Windows.Point(x1, y1));
                                        x1 = canvasLeft + (line.End.X - baseX) * drawUnit;
                                        y1 = canvasTop + (canvasHeightRange - (line.End.Y - baseY)) * drawUnit;
                                        points.Add(new System.Windows.Point(x1, y1));

                                    }
                                    break;

                            }
                            // The collected points are joined in order into the lines DrawDwg draws.
                            for (int i = 1; i < points.Count; i++)
                            {
                                // With fewer than two points nothing is added. For example, three
                                // points give two lines, and the last point is not joined back to
                                // the first.
                                layer.LineCollection.Add(new CadLine { drawPoint0 = points[i - 1], drawPoint1 = points[i] });
                            }
                        }

                        // The layer is added even when it has no lines or text.
                        CadLayers.Add(layer);

                }


            }
                 
        }
        /// <summary>
        /// Builds a path with one figure that starts at points[0] and runs a polyline through every
        /// point, the first included. An empty list throws when points[0] is read. With isClose,
        /// the last point is joined back to the first, and isFill marks the figure's inside as
        /// fillable.
        /// </summary>
        public PathGeometry CreateCadGeometry(List<System.Windows.Point> points, bool isClose, bool isFill)
        {
            PolyLineSegment segment1 = new PolyLineSegment();
            foreach (System.Windows.Point pt in points)
            {
                segment1.Points.Add(pt);
            }

            // Create a collection of segments.
            PathSegmentCollection pathSegmentCollection =
                new PathSegmentCollection();
            pathSegmentCollection.Add(segment1);

            // Create a figure and add the segment collection to it.
            PathFigure figure = new PathFigure();
            figure.IsClosed = isClose;
            figure.IsFilled = isFill;
            figure.StartPoint = points[0];
            figure.Segments = pathSegmentCollection;

            // Create a figure collection and add the figure to it.
            PathFigureCollection pathFigureCollection =
                new PathFigureCollection();
            pathFigureCollection.Add(figure);

            PathGeometry geometry = new PathGeometry();
            geometry.Figures = pathFigureCollection;
            return geometry;
        }
        /// <summary>
        /// For each layer, draws all its text first and then all its lines with one shared pen, so
        /// lines paint over text. If CadLayers is null, nothing is drawn.
        /// </summary>
        private void DrawDwg(DrawingContext dc)
        {


            if (CadLayers != null)
            {
                foreach (CadLayer cadLayer in CadLayers)
                {
                    Pen cpen = new Pen(new SolidColorBrush(cadLayer.Color), cadLayer.LineWidth);
                    // The frozen pen is reused for every line of the layer.
                    cpen.Freeze();

                    foreach (CadText cadText in cadLayer.TextCollection)
                    {

                        dc.DrawText(cadText.formattedText, cadText.drawPoint);

                    }

                    foreach (CadLine cadLine in cadLayer.LineCollection)
                    {
                        dc.DrawLine(cpen,
                                cadLine.drawPoint0,
                                cadLine.drawPoint1
                                );
                    }
                }
            }




        }
        /// <summary>
        /// Each wheel step grows or shrinks mainView by the wheel delta in both dimensions, down to
        /// a minimum of 400 px. It then zooms the transforms by Delta × 0.001, so one 120-unit
        /// notch changes the scale by 0.12.
        /// </summary>
        private void Canvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Locals: the width and height fields keep the canvas size that Draw uses.
            double width = mainView.ActualWidth + e.Delta;
            double height = mainView.ActualHeight + e.Delta;

            if (height < 400)
                height = 400;

            if (width < 400)
                width = 400;

            mainView.Width = width;
            mainView.Height = height;

            Control targetControl = sender as Control;

            var mousePoint = e.GetPosition(targetControl);
            // The wheel delta is signed, so scrolling toward the user gives a negative step and
            // zooms out.
            var scale = e.Delta * 0.001;
            ZoomImage(transGroup, mousePoint, scale);
            e.Handled = true;

        }

        /// <summary>
        /// Zooms about the mouse so the point under it stays still. The mouse position is first
        /// mapped back through the current transforms into untransformed coordinates; then the
        /// translation is set so that this point maps back onto the mouse. For example, with scale
        /// 1, translation -380 and the mouse at x 100, p.X is 480. At scale 1.12, tt.X = -(480 ×
        /// 1.12 - 100) = -437.6, and 480 × 1.12 - 437.6 = 100.
        /// </summary>
        private void ZoomImage(TransformGroup group, System.Windows.Point point, double scale)
        {
            System.Windows.Point p = group.Inverse.Transform(point);
            var st = (ScaleTransform)group.Children[0];
            // A step that would bring the scale below 1 is ignored entirely rather than clamped.
            // For example, at scale 1.05 a step of -0.12 leaves the scale at 1.05.
            if ((st.ScaleX + scale) < 1) return;
            st.ScaleX += scale;
            st.ScaleY += scale;

            var tt = (TranslateTransform)group.Children[1];
            tt.X = -1.0 * ((p.X * st.ScaleX) - point.X);
            tt.Y = -1.0 * ((p.Y * st.ScaleY) - point.Y);
        }
        /// <summary>
        /// Draws an ellipse with half-axes 10 and 5 and a line along its long axis, both unfilled
        /// and rotated by angle degrees about the centre. The centre is given inside the plot
        /// margins, so canvasLeft and canvasTop are added to it.
        /// </summary>
        private void DrawTensile(DrawingContext dc, System.Windows.Point center, double angle, Brush brush)
        {
            System.Windows.Point canvasCenter = new System.Windows.Point(center.X + canvasLeft, center.Y + canvasTop);
            RotateTransform rotate = new RotateTransform();
            rotate.Angle = angle;
            rotate.CenterX = canvasCenter.X;
            rotate.CenterY = canvasCenter.Y;

            double semimajorAxis = 10;
            double semiminorAxis = 5;
            EllipseGeometry circleGeometry = new EllipseGeometry(new System.Windows.Point(canvasCenter.X, canvasTop + center.Y), semimajorAxis, semiminorAxis);
            LineGeometry lineGeometry = new LineGeometry(new System.Windows.Point(canvasCenter.X - semimajorAxis, canvasCenter.Y), new System.Windows.Point(canvasCenter.X + semimajorAxis, canvasCenter.Y));
            circleGeometry.Transform = rotate;
            lineGeometry.Transform = rotate;
            Pen cpen = new Pen(brush, 1.5);
            cpen.Freeze();
            dc.DrawGeometry(new SolidColorBrush(Colors.Transparent), cpen, circleGeometry);
            dc.DrawGeometry(new SolidColorBrush(Colors.Transparent), cpen, lineGeometry);

        }
        /// <summary>
        /// Draws one filled, closed polygon through nine points: a 20 px bar lying above the centre
        /// line, and an arrow shape hanging below it. The polygon is rotated by angle degrees about
        /// the centre and outlined with a zero-width pen.
        /// </summary>
        private void DrawDipSlip(DrawingContext dc, System.Windows.Point center, double angle, Brush brush)
        {
            System.Windows.Point canvasCenter = new System.Windows.Point(center.X + canvasLeft, center.Y + canvasTop);
            RotateTransform rotate = new RotateTransform();
            rotate.Angle = angle;
            rotate.CenterX = canvasCenter.X;
            rotate.CenterY = canvasCenter.Y;


            double halfLength = 10;//半长
            System.Windows.Point point1 = new System.Windows.Point(canvasCenter.X - halfLength, canvasCenter.Y);//左下
            System.Windows.Point point2 = new System.Windows.Point(canvasCenter.X - halfLength, canvasCenter.Y - 4);//左上
            System.Windows.Point point3 = new System.Windows.Point(canvasCenter.X + halfLength, canvasCenter.Y - 4);//右上
            System.Windows.Point point4 = new System.Windows.Point(canvasCenter.X + halfLength, canvasCenter.Y);//右下
            System.Windows.Point point5 = new System.Windows.Point(canvasCenter.X + 2, canvasCenter.Y);//小箭头右
            System.Windows.Point point6 = new System.Windows.Point(canvasCenter.X + 2, canvasCenter.Y + 10);
            System.Windows.Point point7 = new System.Windows.Point(canvasCenter.X - 4, canvasCenter.Y + 4.5);
            System.Windows.Point point8 = new System.Windows.Point(canvasCenter.X - 2, canvasCenter.Y + 4.5);
            System.Windows.Point point9 = new System.Windows.Point(canvasCenter.X - 2, canvasCenter.Y);
            PolyLineSegment arrow1 = new PolyLineSegment();

            arrow1.Points.Add(point1);
            arrow1.Points.Add(point2);
            arrow1.Points.Add(point3);
            arrow1.Points.Add(point4);
            arrow1.Points.Add(point5);
            arrow1.Points.Add(point6);

            arrow1.Points.Add(point7);
            arrow1.Points.Add(point8);
            arrow1.Points.Add(point9);

            PathFigure figure1 = new PathFigure();
            figure1.IsClosed = true;
            figure1.IsFilled = true;
            figure1.StartPoint = point1;

            // Create a collection of segments.
            PathSegmentCollection pathSegmentCollection1 =
                new PathSegmentCollection();
            pathSegmentCollection1.Add(arrow1);
            figure1.Segments = pathSegmentCollection1;
            // Create a figure collection and add the figure to it.
            PathFigureCollection pathFigureCollection1 =
                new PathFigureCollection();
            pathFigureCollection1.Add(figure1);

            PathGeometry pGeometry1 = new PathGeometry();
            pGeometry1.Figures = pathFigureCollection1;

            pGeometry1.Transform = rotate;
            Pen cpen = new Pen(Brushes.White,0);
            cpen.Freeze();
            dc.DrawGeometry(brush, cpen, pGeometry1);
        }
         
        /// <summary>
        /// Draws two filled half-arrows 2 px above and below the centre line, pointing opposite
        /// ways: the upper one has its tip at +9 on the right, the lower one its tip at -9 on the
        /// left. Both are rotated by the same transform about the centre.
        /// </summary>
        private void DrawStrikeSlip(DrawingContext dc, System.Windows.Point center, double angle, Brush brush)
        {
            System.Windows.Point canvasCenter = new System.Windows.Point(center.X + canvasLeft, center.Y + canvasTop);
            RotateTransform rotate = new RotateTransform();
            rotate.Angle = angle;
            rotate.CenterX = canvasLeft + center.X;
            rotate.CenterY = canvasTop + center.Y;

            System.Windows.Point[] arrayPoint = new System.Windows.Point[10];
            arrayPoint[0] = new System.Windows.Point(canvasCenter.X - 9, canvasCenter.Y - 2);
            arrayPoint[1] = new System.Windows.Point(canvasCenter.X - 9, canvasCenter.Y - 5);
            arrayPoint[2] = new System.Windows.Point(canvasCenter.X + 3, canvasCenter.Y - 5);
            arrayPoint[3] = new System.Windows.Point(canvasCenter.X + 3, canvasCenter.Y - 9);
            arrayPoint[4] = new System.Windows.Point(canvasCenter.X + 9, canvasCenter.Y - 2);

            arrayPoint[5] = new System.Windows.Point(canvasCenter.X - 9, canvasCenter.Y + 2);
            arrayPoint[6] = new System.Windows.Point(canvasCenter.X + 9, canvasCenter.Y + 2);
            arrayPoint[7] = new System.Windows.Point(canvasCenter.X + 9, canvasCenter.Y + 5);
            arrayPoint[8] = new System.Windows.Point(canvasCenter.X - 3, canvasCenter.Y + 5);
            arrayPoint[9] = new System.Windows.Point(canvasCenter.X - 3, canvasCenter.Y + 9);


            PolyLineSegment arrow4 = new PolyLineSegment();
            arrow4.Points.Add(arrayPoint[0]);
            arrow4.Points.Add(arrayPoint[1]);
            arrow4.Points.Add(arrayPoint[2]);
            arrow4.Points.Add(arrayPoint[3]);
            arrow4.Points.Add(arrayPoint[4]);
            PathFigure figure4 = new PathFigure();
            figure4.IsClosed = true;
            figure4.IsFilled = true;
            figure4.StartPoint = arrayPoint[0];

            PolyLineSegment arrow3 = new PolyLineSegment();
            arrow3.Points.Add(arrayPoint[5]);
            arrow3.Points.Add(arrayPoint[6]);
            arrow3.Points.Add(arrayPoint[7]);
            arrow3.Points.Add(arrayPoint[8]);
            arrow3.Points.Add(arrayPoint[9]);
            PathFigure figure3 = new PathFigure();
            figure3.IsClosed = true;
            figure3.IsFilled = true;
            figure3.StartPoint = arrayPoint[5];

            // Create a collection of segments.
            PathSegmentCollection pathSegmentCollection4 = new PathSegmentCollection();
            pathSegmentCollection4.Add(arrow4);

            PathSegmentCollection pathSegmentCollection3 = new PathSegmentCollection();
            figure4.Segments = pathSegmentCollection4;
            pathSegmentCollection3.Add(arrow3);
            figure3.Segments = pathSegmentCollection3;

            // Create a figure collection and add the figure to it.
            PathFigureCollection pathFigureCollection4 = new PathFigureCollection();
            pathFigureCollection4.Add(figure4);
            PathFigureCollection pathFigureCollection3 = new PathFigureCollection();
            pathFigureCollection3.Add(figure3);

            PathGeometry pGeometry4 = new PathGeometry();
            pGeometry4.Figures = pathFigureCollection4;
            pGeometry4.Transform = rotate;

            PathGeometry pGeometry3 = new PathGeometry();
            pGeometry3.Figures = pathFigureCollection3;

            pGeometry3.Transform = rotate;
            Pen cpen = new Pen(Brushes.White,0);
            cpen.Freeze();
            dc.DrawGeometry(brush, cpen, pGeometry4);
            dc.DrawGeometry(brush, cpen, pGeometry3);
            
        }
        /// <summary>
        /// Draws an unfilled square of side size centred on the point, measured inside the margins,
        /// and writes the text just inside its top-left corner, 1 px right and 5 px down.
        /// </summary>
        private void DrawStation(DrawingContext dc, System.Windows.Point center, string text, double size, Brush brush)
        {

            System.Windows.Point point = new System.Windows.Point(center.X + canvasLeft, center.Y + canvasTop);
            Rect rect = new Rect(point.X - size / 2, point.Y - size / 2, size, size);
            Pen cpen = new Pen(brush, 1);
            cpen.Freeze();
            dc.DrawRectangle(Brushes.Transparent, cpen, rect);
            Typeface typeface = new Typeface("Arail");
            FormattedText formattedText;
            formattedText = new FormattedText(
                text,
                new System.Globalization.CultureInfo("zh-CN"),
                System.Windows.FlowDirection.LeftToRight,
                typeface,
                stationFontSize,
                brush,
                1);
            dc.DrawText(formattedText, new System.Windows.Point(point.X - size / 2 + 1, point.Y - size / 2 + 5));


        }
        /// <summary>
        /// Draws grid lines every unit world units, drawUnit × unit pixels apart, with a heavier
        /// 0.5 px pen on every line that falls on a multiple of gridTextSpacing. It then labels
        /// those lines with their north values down the left side and their east values along the
        /// bottom. With unit 100, gridTextSpacing 500 and drawUnit 0.285, lines are 28.5 px apart
        /// and every fifth one is heavy and labelled.
        /// </summary>
        private void DrawGrid(DrawingContext dc, int xLines, int yLines, double unit)
        {
            System.Windows.Point start = new System.Windows.Point(canvasLeft, canvasTop);
            // The pixel length of the lines is truncated to whole pixels.
            int rectW = (int)(drawUnit * canvasWidthRange);
            int rectH = (int)(drawUnit * canvasHeightRange);
            if (IsShowGrid)
            {


                Pen gridPenCoordinates = new Pen(GridLineBrush, GridLineWidth);
                Pen gridPenNmalPen = gridPenCoordinates;

                Pen gridPenImportant = new Pen(GridLineBrush, .5);
                for (int i = 0; i < xLines + 1; i++)
                {


                    if (i % (gridTextSpacing / unit) == 0)
                    {
                        gridPenNmalPen = gridPenImportant;
                    }
                    else
                    {
                        gridPenNmalPen = gridPenCoordinates;
                    }
                    gridPenNmalPen.Freeze();
                    // Line i runs across the full plot width at i cells below the top margin.
                    dc.DrawLine(gridPenNmalPen, new System.Windows.Point(start.X + 0, start.Y + i * drawUnit * unit), new System.Windows.Point(start.X + rectW, start.Y + i * drawUnit * unit));
                }
                for (int i = 0; i < yLines + 1; i++)
                {
                    if (i % (gridTextSpacing / unit) == 0)
                    {
                        gridPenNmalPen = gridPenImportant;
                    }
                    else
                    {
                        gridPenNmalPen = gridPenCoordinates;
                    }
                    dc.DrawLine(gridPenNmalPen, new System.Windows.Point(start.X + i * drawUnit * unit, start.Y + 0), new System.Windows.Point(start.X + i * drawUnit * unit, start.Y + rectH));
                }
            }
            if (IsShowGridText)
            {

                // This string is only measured. Its width at fontSize, summed from the glyph
                // advance widths, is used to shift the east labels along the bottom.
                string eastCoordinate = (baseX + unit).ToString("F0");
                Typeface typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
                GlyphTypeface gt;

                // Throws if the Arial family cannot be resolved to a glyph typeface on this
                // machine.
                if (!typeface.TryGetGlyphTypeface(out gt))
                    throw new InvalidOperationException("No glyphtypeface found");

                ushort[] glyphIndexes = new ushort[eastCoordinate.Length];
                double[] advanceWidths = new double[eastCoordinate.Length];

                double totalWidth = 0;

                for (int n = 0; n < eastCoordinate.Length; n++)
                {
                    ushort glyphIndex = gt.CharacterToGlyphMap[eastCoordinate[n]];
                    glyphIndexes[n] = glyphIndex;

                    // Advance widths are in em units, so multiplying by fontSize gives pixels.
                    // This local shadows the width field.
                    double width = gt.AdvanceWidths[glyphIndex] * fontSize;
                    advanceWidths[n] = width;
                    totalWidth += width;
                }
                for (int i = 0; i < xLines + 1; i++)
                {
                    // A label is written when the line's world offset is a multiple of
                    // gridTextSpacing. For example, i = 5 gives 500 % 500 = 0.
                    if (i * unit % gridTextSpacing == 0)
                    {
                        // Label i shows baseY + i × unit but is placed on row xLines - i, so the
                        // lowest north value sits at the bottom, matching the flipped north used
                        // elsewhere. The -6 moves the text up so it sits beside its line.
                        string str = (baseY + i * unit).ToString("F0");
                        FormattedText formattedText;
                        formattedText = new FormattedText(
                             str,
                             new System.Globalization.CultureInfo("zh-CN"),
                             System.Windows.FlowDirection.RightToLeft,
                             typeface,
                             fontSize,
                             Brushes.Black,
                             1);
                        dc.DrawText(formattedText,
                         new System.Windows.Point(start.X - 10, start.Y + (xLines - i) * drawUnit * unit - 6));
                    }
                }
                for (int i = 0; i < yLines + 1; i++)
                {
                    if (i * unit % gridTextSpacing == 0)
                    {
                        string str = (baseX + i * unit).ToString("F0");
                        FormattedText formattedText;
                        formattedText = new FormattedText(
                             str,
                             new System.Globalization.CultureInfo("zh-CN"),
                             System.Windows.FlowDirection.RightToLeft,
                             typeface,
                             fontSize,
                             Brushes.Black,
                             1);
                         
                        // East labels sit 5 px below the plot area, using the height field. Each
                        // is moved right of its line by half the measured width.
                        dc.DrawText(formattedText, new System.Windows.Point( start.X + i * drawUnit * unit+ totalWidth / 2 , height-canvasBottom+ 5));
                    }
                }
            }
        }
        /// <summary>
        /// Set to 500 in the constructor. Heavier lines and labels need gridTextSpacing to be a
        /// multiple of unit, or the modulo tests rarely reach zero.
        /// </summary>
        private double gridTextSpacing;

        /// <summary>
        /// Grid cell size in world units. It is also the divisor for the cell counts in Draw.
        /// </summary>
        public double unit = 100;
        #region 图框配置
        /// <summary>
        /// The constructor overwrites width, height and both ranges. The margins stay fixed and
        /// bound the plot area in every drawing method.
        /// </summary>
        double width = 700;
        double height = 700;
        double canvasLeft = 80;
        double canvasTop = 50;
        double canvasRight = 50;
        double canvasBottom = 50;
        double canvasWidthRange = 2000;
        double canvasHeightRange = 2000;
        #endregion

        #region 网格参数
        public double fontSize = 12;
        #endregion

        #region 台站参数配置
        public double stationSize = 20;
        public double stationFontSize = 10;
        #endregion

        #region 坐标转换基准点
        /// <summary>
        /// Defaults that the constructor replaces with the work area's minimum east and north.
        /// </summary>
        double baseX = 3.9701E7;
        double baseY = 4.352E6;
        double xDrawUnit = 1;

        double yDrawUnit = 1;
        /// <summary>
        /// The single scale used on both axes: the smaller of xDrawUnit and yDrawUnit.
        /// </summary>
        double drawUnit = 1;
        #endregion
        #region 鼠标移动图纸变量
        /// <summary>
        /// State for the right-button drag: it is set on button down, used while the mouse moves
        /// and cleared on button up.
        /// </summary>
        System.Windows.Point _downPoint = new System.Windows.Point(0, 0);
        bool _isMoving = false;
        private double left = 0, top = 0;
        

        #endregion
        public bool IsShowGridText = true;
        public bool IsShowGrid = true;
        public Color BackGroundColor = Colors.White;
        public Brush GridLineBrush = Brushes.Gray;
        public double GridLineWidth = .2;
        public Brush BrushStrikeSlip = Brushes.Black;
        public Brush BrushDipSlip = Brushes.Blue;
        public Brush BrushTensile = Brushes.Red;
        public Brush BrushEvent = Brushes.Green;
        public double EventSize = 3;
        public bool IsShowEvent = true;
        /// <summary>
        /// Set on left-button down, and cleared when the left-button up hits no event or the mouse
        /// leaves.
        /// </summary>
        bool isSelectEvent = false;
        /// <summary>
        /// The last pointer position during a drag. Each move adds only the difference since this
        /// point.
        /// </summary>
        System.Windows.Point previousMousePoint;
        private ListBoxItem _lastSelectedItem;
        /// <summary>
        /// Closes any open tooltip and arms selection, so the next left-button up performs the hit
        /// test.
        /// </summary>
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            tip.IsOpen = false;
            if (!isSelectEvent)
            {
                isSelectEvent = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Hit-tests rpi's host at the pointer. On a hit, the event tagged on the visual gets one
        /// blink sweep and a tooltip at the mouse showing origin time, east, north and elevation in
        /// m (rounded to two decimals), magnitude in ml and energy in J. On a miss, selection is
        /// disarmed and the tooltip is hidden.
        /// </summary>
        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isSelectEvent)
            {
                System.Windows.Point point = e.GetPosition(canvas);
                DrawingVisual dv = rpi.host.GetVisual(point);
                if (dv != null)
                {
                    GridItemEventResult gier = TaggedVisual.GetTag(dv) as GridItemEventResult;
                    ClickEventInPlanStoryBoard(gier, 1);
                    tip.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                    tip.Content = $"发震时刻：{gier.EventTime}\n东：{Math.Round(gier.X, 2)}，北：{Math.Round(gier.Y, 2)}，海拔：{Math.Round(gier.Z, 2)}m\n震级：{Math.Round(gier.ML, 2)}ml，能量：{gier.Energy}J";
                    tip.Visibility = isSelectEvent ? Visibility.Visible : Visibility.Collapsed;
                    tip.IsOpen = true;
                }
                else
                {
                    isSelectEvent = false;
                    tip.Visibility = isSelectEvent ? Visibility.Visible : Visibility.Collapsed;
                    tip.IsOpen = isSelectEvent;
                }
            }
            e.Handled = true;
        }



        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Pans only while a right-button drag is active. Other moves pass through unhandled.
            if (_isMoving)
            {
                System.Windows.Point targetPoint = e.GetPosition(sender as Canvas);
                var tt = (TranslateTransform)transGroup.Children[1];
                DoImageMove(tt, targetPoint);
                e.Handled = true;
            }
        }

        private void DoImageMove(TranslateTransform transform, System.Windows.Point position)
        {
            //通过当前鼠标位置与Drag开始位置的差值,设置图像的平移距离(基于上一次绝对坐标,所以有开头的初始化步骤)
            transform.X += position.X - previousMousePoint.X;
            // For example, a previous point of (100, 100) and a new point of (110, 95) shift the
            // image 10 px right and 5 px up.
            transform.Y += position.Y - previousMousePoint.Y;
            previousMousePoint = position;
        }

        private void myListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Records the start point as the previous point, so the first move pans by its own delta
        /// only. Capturing the mouse keeps moves outside the canvas flowing to it until the button
        /// is released.
        /// </summary>
        private void right_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            _downPoint = e.GetPosition(sender as Canvas);
            previousMousePoint = _downPoint;
            _isMoving = true;
            (sender as Canvas).CaptureMouse();
            e.Handled = true;
        }

        private void right_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the drag and releases the capture taken on button down.
            _isMoving = false;
            (sender as Canvas).ReleaseMouseCapture();
            e.Handled = true;
        }

        /// <summary>
        /// Centres mainView horizontally within the control and refreshes width and height from the
        /// canvas's set size. drawUnit and the ranges are not recomputed, so the world-to-pixel
        /// mapping keeps its constructor values.
        /// </summary>
        private void SystemMonitor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
                mainView.SetValue(Canvas.LeftProperty, (RenderSize.Width - mainView.ActualWidth) / 2);
                width = canvas.Width;
                height = canvas.Height;
            
           
        }
        /// <summary>
        /// Hides the tooltip and disarms selection when the mouse leaves. The event is marked
        /// handled only when selection was armed.
        /// </summary>
        private void right_MouseLeave(object sender, MouseEventArgs e)
        {
            if (isSelectEvent)
            {
                tip.Visibility = Visibility.Collapsed;
                isSelectEvent = false;
                e.Handled = true;
            }
        }
    }
}
