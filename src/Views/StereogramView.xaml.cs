/*
 * Draws the queried microseismic events as coloured spheres in a 3D chart and places the injected
 * event list view beside it. The constructor draws once from GlobalData.QueryEventList and then
 * redraws whenever UpdateSearchEventMessage is published. Each redraw goes through the UI
 * dispatcher and rebuilds the whole series from the current list. Point colour comes from the
 * event's depth within the work area, and point size from its magnitude.
 */
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.Models;
using Unity;

namespace Zenrozo.EWS.Client.PageModule.Views
{
    /// <summary>
    /// StereogramView.xaml 的交互逻辑
    /// </summary>
    public partial class StereogramView : UserControl
    {
        #region 子线程调用的方法

        private delegate void HandleDataGeneratedDelegate();

        #endregion

        #region 变量
        private IEventAggregator _ea;
        /// <summary>
        /// Resolved from the container and used with Invoke, so every redraw runs on this
        /// dispatcher's thread even when the message is published from another thread.
        /// </summary>
        private Dispatcher _dispatcher;//UI线程

        /// <summary>
        /// 子线程调用的方法
        /// </summary>
        private HandleDataGeneratedDelegate _handleDataGenerated;

        /// <summary>
        /// 微地震事件大小
        /// </summary>
        public SizeDoubleXYZ EventSize;
        #endregion

        public StereogramView(IUnityContainer unityContainer, IEventAggregator ea, EventListView elv)
        {
            InitializeComponent();

            _ea = ea;
            _dispatcher = unityContainer.Resolve<Dispatcher>();

            // The delegate and EventSize must be set before the first Invoke below, since
            // PutSamplesToChart reads EventSize.
            _handleDataGenerated = PutSamplesToChart;
            EventSize = new SizeDoubleXYZ(GlobalConfig.eventDSize, GlobalConfig.eventDSize, GlobalConfig.eventDSize);
            // The message payload is ignored and the redraw reads GlobalData.QueryEventList, so
            // that list must already hold the new results when the message is published.
            _ea.GetEvent<global::Zenrozo.EWS.Client.Common.MessageEvents.UpdateSearchEventMessage>().Subscribe(delegate (List<GridItemEventResult> u)
            {
                _dispatcher.Invoke(_handleDataGenerated);
            });

            // Initial draw from whatever the list holds when the view is created.
            _dispatcher.Invoke(_handleDataGenerated);
            EventListContent.Content = elv;
        }

        private void PutSamplesToChart()
        {
            // Bracketing all changes with BeginUpdate and EndUpdate lets the chart redraw once
            // rather than after each change.
            chart.BeginUpdate();
            List<SeriesPoint3D> sp = new List<SeriesPoint3D>();
            foreach (var item in GlobalData.QueryEventList)
            {
                //事件大小
                float size = (float)((4 + item.ML) / 4 * 4) + 0.1f;
                // Depth is scaled into 0..ColorCountDefault across the work area; a Z outside it
                // takes the nearest end colour.
                int zindex = Math.Clamp((int)((item.Z - GlobalConfig.ProjectConfig.WorkArea.ZMin) / Math.Abs(GlobalConfig.ProjectConfig.WorkArea.ZMax - GlobalConfig.ProjectConfig.WorkArea.ZMin) * GlobalConfig.ColorCountDefault), 0, GlobalConfig.ColorCountDefault);
                // The clamp allows an index equal to ColorCountDefault, so eventDepthColor needs
                // ColorCountDefault + 1 entries. For example, with ZMin 0, ZMax 1000 and 10
                // colours, Z 250 gives index 2.
                Color color=GlobalConfig.eventDepthColor[zindex];
                // The chart's vertical axis takes BaseZ - Z, so deeper events sit lower, and the
                // event's Y goes on the chart's depth axis.
                sp.Add(new SeriesPoint3D(item.X,
                    GlobalConfig.BaseZ - item.Z, item.Y, color, size));
            }
            PointLineSeries3D ple = new PointLineSeries3D();
            ple.Title.Text = "微地震事件";
            ple.Tag = "mmevent";
            // These two flags make the colour and size stored in each SeriesPoint3D take effect
            // instead of one style for all points.
            ple.IndividualPointColors = true;
            ple.IndividualPointSizes = true;
            ple.LineVisible = false;
            ple.AllowUserInteraction = true;
            ple.PointsVisible = true;
            ple.PointStyle.Shape3D = PointShape3D.Sphere;
            ple.PointStyle.Size3D = EventSize;
            // The new series replaces the previous update's, the only series this chart holds.
            ple.AddPoints(sp.ToArray(), false);
            chart.View3D.PointLineSeries3D.Clear();
            chart.View3D.PointLineSeries3D.Add(ple);
            chart.EndUpdate();
        }
    }
}
