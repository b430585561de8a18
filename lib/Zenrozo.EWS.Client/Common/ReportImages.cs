/*
 * Builds the pictures for the reports. For ReportFreqImage, series are gathered with AddSeries,
 * then CreateModeWithValues puts them into a PlotModel with the axes and legend. That model is
 * exported as PNG to a file or a WPF bitmap through the SkiaSharp exporter. The calls must come in
 * that order, since plotModel is null until the model is created. ReportStereogramImage fills a
 * LightningChart 3-D view with one sphere per event, coloured by depth the same way as the plan
 * markers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Series3D;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Series;
using Zenrozo.EWS.Client.Models;

namespace Zenrozo.EWS.Client.Common
{
    /// <summary>The horizontal stacked-bar chart of the reports: one bar series per magnitude level.</summary>
    public class ReportFreqImage
    {
        /// <summary>
        /// Series wait here until CreateModeWithValues adds them to the model, in the order they
        /// were added.
        /// </summary>
        private readonly List<BarSeries> _series = new List<BarSeries>();

        public Legend PlotLegend { get; set; }
        /// <summary>
        /// BarSeries takes its categories from this left axis and its values from the bottom one.
        /// </summary>
        public CategoryAxis categoryAxes { get; set; } = new CategoryAxis { Position = AxisPosition.Left };
        public LinearAxis linearAxis { get; set; } = new LinearAxis { Position = AxisPosition.Bottom };
        public string SubTitle { get; set; }
        public PlotModel plotModel { get; private set; }

        public void AddSeries(string title, OxyColor fillColor, OxyColor labelColor, OxyColor strokeColor, LabelPlacement placement, List<double> values,
            int stackGroup, string labelFormat = "{0}", double fontSize = 12, double strokeThicknes = 1)
        {
            var series = new BarSeries
            {
                Title = title,
                FillColor = fillColor,
                TextColor = labelColor,
                StrokeColor = strokeColor,
                StrokeThickness = strokeThicknes,
                LabelPlacement = placement,
                LabelFormatString = labelFormat,
                FontSize = fontSize,
                IsStacked = true,
                StackGroup = stackGroup.ToString(),
            };
            // Value i goes to category i, so all series must list their values in the same
            // category order.
            foreach (double v in values)
                series.Items.Add(new BarItem(v));
            _series.Add(series);
        }

        public void CreateModeWithValues(string title, OxyColor background, bool showLegend, int titleSize = 20, string font = "微软雅黑", int fontSize = 10)
        {
            plotModel = new PlotModel
            {
                Title = title,
                Subtitle = SubTitle,
                Background = background,
                TitleFontSize = titleSize,
                DefaultFont = font,
                DefaultFontSize = fontSize,
            };
            // A legend appears only when asked for and PlotLegend was set beforehand.
            if (showLegend && PlotLegend != null)
                plotModel.Legends.Add(PlotLegend);
            plotModel.Axes.Add(categoryAxes);
            plotModel.Axes.Add(linearAxis);
            _series.ForEach(plotModel.Series.Add);
        }

        /// <summary>Writes the chart as a PNG of width × height through OxyPlot.SkiaSharp.</summary>
        public void ExportPng(string fileName, int height, int width)
        {
            // File.Create overwrites any existing file, and the stream is closed when the export
            // ends or throws.
            using (var stream = File.Create(fileName))
                Export(stream, height, width);
        }

        /// <summary>
        /// Takes height before width, as ExportPng does.
        /// </summary>
        public BitmapSource ExportToBitmap(int height, int width)
        {
            var stream = new MemoryStream();
            Export(stream, height, width);
            // The stream is rewound so the decoder reads the PNG from its first byte. OnLoad
            // decodes it straight away.
            stream.Position = 0;
            return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }

        private void Export(Stream stream, int height, int width) =>
            new OxyPlot.SkiaSharp.PngExporter { Width = width, Height = height, UseTextShaping = false }.Export(plotModel, stream);
    }

    /// <summary>
    /// The 3-D picture of the daily report, built as ReportViewModel.CreateStereoChart builds its
    /// chart. The chart is the plain LightningChart stand-in here, so it draws nothing and an
    /// exported picture of it is blank.
    /// </summary>
    public class ReportStereogramImage
    {
        public LightningChart lightChart { get; } = new LightningChart();

        public void DrawStereoImage(List<GridItemEventResult> events)
        {
            var area = GlobalConfig.ProjectConfig.WorkArea;
            lightChart.BeginUpdate();
            lightChart.ActiveView = ActiveView.View3D;
            var view = lightChart.View3D;
            view.XAxisPrimary3D.Minimum = area.EMin;
            view.XAxisPrimary3D.Maximum = area.EMax;
            // The vertical axis runs from ZMin to ZMax plus 50 and is reversed, so larger values
            // sit lower.
            view.YAxisPrimary3D.Minimum = area.ZMin;
            view.YAxisPrimary3D.Maximum = area.ZMax + 50;
            view.YAxisPrimary3D.Reversed = true;
            // Northing runs along the chart's Z axis, so each point is (easting, vertical value,
            // northing).
            view.ZAxisPrimary3D.Minimum = area.NMin;
            view.ZAxisPrimary3D.Maximum = area.NMax;
            var series = new PointLineSeries3D(view, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
            {
                IndividualPointColors = true,
                IndividualPointSizes = true,
                LineVisible = false,
                PointsVisible = true,
            };
            series.Title.Text = "微地震事件";
            series.PointStyle.Shape3D = PointShape3D.Sphere;
            // Every sphere starts from eventDSize; with IndividualPointSizes on, each point's size
            // factor scales it.
            series.PointStyle.Size3D = new SizeDoubleXYZ(GlobalConfig.eventDSize, GlobalConfig.eventDSize, GlobalConfig.eventDSize);
            var points = new List<SeriesPoint3D>();
            foreach (var e in events)
            {
                // Uses the same depth-to-colour index as the plan markers, so both pictures share
                // one colour scale.
                int index = Math.Clamp((int)((e.Z - area.ZMin) / Math.Abs(area.ZMax - area.ZMin) * GlobalConfig.ColorCountDefault), 0, GlobalConfig.ColorCountDefault);
                // The vertical value is GlobalConfig.BaseZ minus Z. The size factor is ML + 4.1,
                // e.g. 1.1 for ML −3 and 6.1 for ML 2.
                points.Add(new SeriesPoint3D(e.X, GlobalConfig.BaseZ - e.Z, e.Y, GlobalConfig.eventDepthColor[index], e.ML + 4.1));
            }
            series.Points = points.ToArray();
            // Each call adds a further series to the view, and earlier series stay.
            view.PointLineSeries3D.Add(series);
            lightChart.EndUpdate();
        }
    }
}
