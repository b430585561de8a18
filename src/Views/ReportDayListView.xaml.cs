/*
 * Builds a one-day event report from the search controls. The search handler reads a date, an ML
 * range and a middle-energy value, then loads that day's rows through the FreeSql handle and
 * redraws three views from the result. SearchDayList turns each row into a grid item; where a JSON
 * file named after the event time exists locally or can be downloaded and is larger than 1024
 * bytes, it calls EventFunc.ComputeFM and GlobalData.GetDominFreq to fill the frequency, focal and
 * direction values. CreateDayFreqImage counts events per hour and per level for an OxyPlot chart,
 * while the plan and stereogram drawings are done by helper classes. The fields keep the last
 * search parameters and results between clicks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Fills;
using Arction.Wpf.Charting.Palettes;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Series;
using Zenrozo.EWS.Client.Common;
using Zenrozo.Microseismic.BaseLib.Models;
using Zenrozo.EWS.Client.Models;
using Prism.Ioc;
using Zenrozo.EWS.Client.Common.Helpers;
using Zenrozo.EWS.Client.PageModule.Common;
using Zenrozo.EWS.Client.PageModule.Services;
using Zenrozo.EWS.Client.Entity;

namespace Zenrozo.EWS.Client.PageModule.Views
{
    /// <summary>
    /// ReportDayListView.xaml 的交互逻辑
    /// </summary>
    public partial class ReportDayListView : UserControl
    {
        /// <summary>
        /// Shared query handle read once from a static at construction; SearchDayList runs its
        /// event query through it.
        /// </summary>
        private IFreeSql fsqlTencent = Zenrozo.EWS.Client.Common.FreeSqlTencent.tencentRemoteMySQL;

        /// <summary>
        /// SearchDayList truncates this to midnight before querying, while CreateDayFreqImage uses
        /// it as given for its first hourly row, so the two agree only when it has no time part.
        /// </summary>
        public DateTime ReportStartTime;
        public DateTime ReportEndTime;
        /// <summary>
        /// Both ML bounds are inclusive in the query; InitializePara sets the defaults to -3.0 and
        /// 0.
        /// </summary>
        public double ReportMinML;
        public double ReportMaxML;
        public int SearchCount = 0;
        public List<GridItemEventResult> SearchEvents = null;

        private IContainerProvider _conprovider;
        private ReportFreqImage reportImage = new ReportFreqImage();

        public string dayFreqImagePath;

        private System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("zh-CN");

        private byte[] dayFreqBytes = null;

        private byte[] dayMiddleEventPlanBytes = null;

        private byte[] dayMiddleEventStereoBytes = null;

        public int dayFreqImageWidth = 1485;
        public int dayFreqImageHeight = 585;

        public double MiddleEnergy = 1000;

        /// <summary>
        /// Held as a field so the next search can dispose of the chart it built; the initial
        /// instance gives the first Dispose call a target.
        /// </summary>
        ReportStereogramImage rsi = new ReportStereogramImage();

        public ReportDayListView(IContainerProvider containerProvider)
        {
            _conprovider = containerProvider;
            InitializeComponent();
            InitializePara();
        }

        public void InitializePara()
        {
            int year=DateTime.Now.Year;
            int month=DateTime.Now.Month;
            int day=DateTime.Now.Day;
            // Today's date with no time part, minus one day, so the default report covers the last
            // full day starting at its midnight.
            ReportStartTime = new DateTime(year,month,day).AddDays(-1);
            ReportMinML = -3.0;
            ReportMaxML = 0;
            dpSearchDate.SelectedDate = ReportStartTime;
            dpSearchDate.DisplayDate = ReportStartTime;
            nudMaxML.Value = ReportMaxML;
            nudMinML.Value = ReportMinML;
            tbMiddleEnergy.Text = MiddleEnergy.ToString();

        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Controls are read in this order before searching; an unset date throws here, before any
        /// query runs, and a non-numeric energy text keeps the previous threshold.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            ReportStartTime = dpSearchDate.SelectedDate.Value;
            ReportMaxML = nudMaxML.Value;
            ReportMinML = nudMinML.Value;
            if (double.TryParse(tbMiddleEnergy.Text, out double middleEnergy)) MiddleEnergy = middleEnergy;

            SearchEvents = SearchDayList();
            if (SearchEvents != null)
            {
                // A day with no events is shown too: a count of 0 and empty charts, so nothing
                // from the previous search stays.
                btnExport.IsEnabled = true;
                tbEventsCount.Text = SearchEvents.Count.ToString();
                oxyplotDayFreq.Model = CreateDayFreqImage(SearchEvents, ReportStartTime, ReportStartTime.ToString("D", culture));

                // Cleared first so the new plan drawing replaces the old one; it is sized from the
                // canvas's current laid-out size, which WPF reports as 0 before layout.
                canvasPlan.Children.Clear();
                ReportPlanImage rpi = new ReportPlanImage();
                rpi.Draw(SearchEvents, canvasPlan.ActualWidth, canvasPlan.ActualHeight);
                canvasPlan.Children.Add(rpi.host);
              
                // A fresh stereogram object replaces the old chart in gridChart, which is
                // disposed, so only one LightningChart is ever hosted there.
                rsi.lightChart.Dispose();
                rsi = new ReportStereogramImage();
                rsi.DrawStereoImage(SearchEvents);
                gridChart.Children.Clear();
                gridChart.Children.Add(rsi.lightChart);
            }
        }
        public PlotModel CreateDayFreqImage(List<GridItemEventResult> events, DateTime statDate, string subTitle = "")
        {
            // A new builder on each call, so series and axes from an earlier search never carry
            // over into the new model.
            ReportFreqImage plotImage = new ReportFreqImage();

            Legend legend = new Legend();
            legend.LegendOrientation = LegendOrientation.Horizontal;
            legend.LegendPlacement = LegendPlacement.Inside;
            legend.LegendPosition = LegendPosition.TopRight;
            legend.LegendPadding = 0;
            legend.AllowUseFullExtent = true;
            plotImage.PlotLegend = legend;
            string TitlName = "频度 - 能量变化趋势图";
            string[] labelLevel = new string[] { "<负2级", "负2级至负1级", "负1级至负0.5级", "负0.5级以上" };
            OxyColor fill = OxyColors.Black;
            OxyColor outlineColor = OxyColors.White;
            LabelPlacement labelPlacement = LabelPlacement.Middle;

            // Hours go on the left category axis and counts on the bottom linear axis, giving one
            // row per hour.
            plotImage.categoryAxes = new CategoryAxis() { Position = AxisPosition.Left };

            string[] colors = new string[4] { "#052d6e", "#284a7e", "#ffa200", "#a66a00" };

            // Row labels follow statDate, the hour the counts below start from; the day list
            // starts at midnight, so row 0 reads "0时".
            for (int i = 0; i < 24; i++)
            {
                plotImage.categoryAxes.Labels.Add(statDate.AddHours(i).Hour.ToString()+"时");
            }

            // Levels are added in reverse list order, so the last entry of
            // GlobalData.ReportEventLevelList becomes the first series.
            for (int i = GlobalData.ReportEventLevelList.Count-1; i >=0 ; i--)
            {
                ReportEventLevel rel = GlobalData.ReportEventLevelList[i];
                List<double> HourEvents = new List<double>();
                for (int j = 0; j < 24; j++)
                {
                    // Counts events with statDate+j h <= time < statDate+(j+1) h and lowerbound <=
                    // ML < upperbound; half-open bounds stop an event from counting in two rows or
                    // levels. Example: with statDate at midnight, an event at 05:30 whose ML lies
                    // in a level's range adds one to row 5 of that level. An event outside every
                    // level's range is counted in no series.
                    int count = events.FindAll(es => DateTime.Parse(es.EventTime).Ticks >= statDate.AddHours(j).Ticks && (DateTime.Parse(es.EventTime).Ticks < statDate.AddHours(j + 1).Ticks)
                    && (es.ML >= rel.lowerbound && es.ML < rel.upperbound)).Count;
                    HourEvents.Add(count);
                }
                plotImage.AddSeries(rel.describe, OxyColor.Parse(rel.color), OxyColor.Parse(rel.color), outlineColor, labelPlacement, HourEvents, 0, "{0}", 12, strokeThicknes: 5);
            }

            // MinimumPadding 0 lets the count axis begin at the solid extra gridline drawn at 0,
            // and MaximumPadding 0.5 leaves room past the longest bar.
            plotImage.linearAxis = new LinearAxis()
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
            plotImage.SubTitle = subTitle;
            plotImage.CreateModeWithValues(TitlName, OxyColors.White, true);

            return plotImage.plotModel;
        }

        public List<GridItemEventResult> SearchDayList()
        {
            // 当前数据查询
            List<RemoteRealtimeResultEntity> rtEvents = new List<RemoteRealtimeResultEntity>();
            
            // The window is [midnight, midnight + 24 h), so an event exactly at the next midnight
            // belongs to the next day.
            DateTime reportSearchStartDate = new DateTime(ReportStartTime.Year, ReportStartTime.Month, ReportStartTime.Day,0,0,0);
            // Both ML bounds are inclusive here, unlike the half-open level bins in
            // CreateDayFreqImage.
            rtEvents = fsqlTencent.Select<RemoteRealtimeResultEntity>()
            .Where(pp => DateTime.Parse(pp.EventTime).Ticks >= reportSearchStartDate.Ticks && DateTime.Parse(pp.EventTime).Ticks < reportSearchStartDate.AddHours(24).Ticks
            && pp.ML >= ReportMinML && pp.ML <= ReportMaxML)
            .ToList();
            
            if (rtEvents != null)
            {
                List<GridItemEventResult> SourceParticleEvents = new List<GridItemEventResult>();
                foreach (var item in rtEvents)
                {
                    GridItemEventResult gridEventItem = new GridItemEventResult(item, true);
                    string eventtime = gridEventItem.EventTime;
                    // Takes characters 0-3, 5-6 and 8-9 of the event time, so a "yyyy-MM-dd ..."
                    // layout gives yyyyMMdd, the per-day folder under MseedFilePath.
                    string periodPath = eventtime.Substring(0, 4) + eventtime.Substring(5, 2) + eventtime.Substring(8, 2);
                    string filepath = GlobalConfig.ProjectConfig.MseedFilePath + "\\" + periodPath + "\\";
                    // Joins fixed text, the same day digits, three more slices of the event time
                    // (10-12, 14-15, 17-18) and DataTypeString; the file checked below adds
                    // ".json" to this name.
                    string filename = $"{"HA."}{eventtime.Substring(0, 4) + eventtime.Substring(5, 2) + eventtime.Substring(8, 2) + eventtime.Substring(10, 3) +
                            eventtime.Substring(14, 2) + eventtime.Substring(17, 2)}.{"01"}{GlobalConfig.DataTypeString}";
                    string jsonString = ".json";
                    MmEvent e = new MmEvent();
                    e.EventTimeStr = eventtime;
                    e.X = gridEventItem.X;
                    e.Y = gridEventItem.Y;
                    e.RMS = gridEventItem.RMS;
                    // Fallback frequency kept whenever no usable JSON file is found.
                    e.DominantFreq = 15;
                    if (File.Exists(filepath + filename + jsonString))
                    {
                        FileInfo fi = new FileInfo(filepath + filename + jsonString);
                        // A file counts only above 1024 bytes, local or freshly downloaded;
                        // smaller files leave the defaults.
                        if (fi.Length > 1024 * 1)
                        {
                            EventFunc.ComputeFM(e);
                            e.DominantFreq = GlobalData.GetDominFreq(eventtime);
                        }
                    }
                    else
                    {
                        // 从服务器下载该文件
                        int ret = new DownloadJsonFile().Download(eventtime, filepath, filename + jsonString, GlobalConfig.UseWaveDataTable);
                        if (ret> -1)
                        {
                            FileInfo fi = new FileInfo(filepath + filename + jsonString);
                            if (fi.Length > 1024 * 1)
                            {
                                EventFunc.ComputeFM(e);
                                e.DominantFreq = GlobalData.GetDominFreq(eventtime);
                            }
                        }
                    }
                    // Whether or not a file was used, the item takes the values left in e, and
                    // SetEnergy runs only once those values are in place.
                    gridEventItem.DominantFreq = (int)e.DominantFreq;
                    gridEventItem.SourceChara = (int)e.FocalType;
                    gridEventItem.Direction = e.Direction;
                    gridEventItem.SetEnergy();
                    SourceParticleEvents.Add(gridEventItem);
                }
                return SourceParticleEvents;
            }
            else
                return null;
        }

        /// <summary>
        /// Renders the grid at its current laid-out size and 96 DPI into a PNG; FileMode.Create
        /// replaces any existing file of that name.
        /// </summary>
        public void SaveImageToFile(System.Windows.Controls.Grid grid, string fileName)
        {
            using FileStream fs = new FileStream(fileName, FileMode.Create);
            //提高点的像素会提高图片转换的精度   
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)grid.ActualWidth, (int)grid.ActualHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            bmp.Render(grid);
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            encoder.Save(fs);
            fs.Close();
        }
    }
}
