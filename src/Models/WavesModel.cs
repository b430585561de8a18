/*
 * Builds LightningChart axes and sample-based line series for drawing station waveforms. Each
 * layout pairs an axis builder with a series builder, and the series builder finds its axes only
 * by position in the chart's AxisYCollection. So a caller must add the axes to the chart in the
 * order they were returned before building the series. In the per-station layouts each station
 * gets three axes and three series (blue, red, green), one per component. The overlaid layout puts
 * all three series of a station on one axis, and the channel-count layout uses one axis and one
 * series per channel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;

using Zenrozo.Microseismic.BaseLib.Models;

namespace Zenrozo.EWS.Client.PageModule.Models
{
    /// <summary>
    /// Keeps no state besides the two range fields, so one instance can serve any number of charts;
    /// each call creates new axis and series objects tied to the given chart's ViewXY.
    /// </summary>
    public class WavesModel
    {
        /// <summary>
        /// Fixed default Y range used by the dictionary overload of CreateYAxisPingPu and by
        /// CreateYAxis; nothing in this class changes it, so every such axis starts at 30000 to
        /// 35000 whatever the data holds.
        /// </summary>
        private double YMin = 30000;
        private double YMax = 35000;
        /// <summary>
        ///  创建X轴
        /// </summary>
        public AxisX GetAxisX(int XMax)
        {
            // Only Maximum is set, so the axis minimum stays at the library default; the caller
            // adds the returned axis to the chart.
            AxisX axisX = new AxisX();
            //鼠标滚轮缩放滑动X轴
            axisX.ScrollPosition = 0;
            axisX.ScrollMode = XAxisScrollMode.Scrolling;
            // X is measured in the same units as 1/samplingFrequency in the series builders, so
            // with XMax = 10 and 1000 Hz sampling the view spans about 10,000 samples.
            axisX.Maximum = XMax;
            axisX.SweepingGap = 1;
            axisX.Title.Visible = false;
            return axisX;
        }
        /// <summary>
        ///  创建Y轴
        /// </summary>
        public List<AxisY> CreateYAxisPingPu(List<StationModel> stationModels, LightningChart curChart)
        {
            // Returns three axes per station in the order Z, N, E, so station k owns indices 3k,
            // 3k+1 and 3k+2; GetSampleDataSeriesPingPu depends on exactly this order.
            List<AxisY> yList = new List<AxisY>();
            foreach (var item in stationModels)
            {
                AxisY y_axis1 = new AxisY(curChart.ViewXY);
                // Min() and Max() throw on an empty list, so an empty channel skips SetRange and
                // keeps the library's default range. For dz = [-3, 5, 2] the axis spans -3 to 5.
                if (item.dz.Count > 0)
                {
                    y_axis1.SetRange(item.dz.Min(), item.dz.Max());
                }
                // Only the Z axis turns off auto Y fit; the N and E axes keep whatever the library
                // default is.
                y_axis1.AllowAutoYFit = false;
                y_axis1.Title.Font = new WpfFont("Segoe UI", 10F);
                y_axis1.Title.Text = string.Format("Ch{0}.Z", item.Name);
                y_axis1.Title.Angle = 0;
                y_axis1.Units.Visible = false;
                yList.Add(y_axis1);
                AxisY y_axis2 = new AxisY(curChart.ViewXY);
                if (item.dn.Count > 0)
                {
                    y_axis2.SetRange(item.dn.Min(), item.dn.Max());
                }
                y_axis2.Title.Font = new WpfFont("Segoe UI", 10F);
                y_axis2.Title.Text = string.Format("Ch{0}.N", item.Name);
                y_axis2.Title.Angle = 0;
                y_axis2.Units.Visible = false;
                yList.Add(y_axis2);
                AxisY y_axis3 = new AxisY(curChart.ViewXY);
                if (item.de.Count > 0)
                {
                    y_axis3.SetRange(item.de.Min(), item.de.Max());
                }
                y_axis3.Title.Font = new WpfFont("Segoe UI", 10F);
                y_axis3.Title.Text = string.Format("Ch{0}.E", item.Name);
                y_axis3.Title.Angle = 0;
                y_axis3.Units.Visible = false;
                yList.Add(y_axis3);
            }
      
            return yList;
        }

        /// <summary>
        /// 创建sampler
        /// </summary>
        public List<SampleDataSeries> GetSampleDataSeriesPingPu(List<StationModel> stationModels, LightningChart curChart, AxisX xAxes, AxisYCollection axisY, double samplingFrequency)
        {         
            // Expects axisY to already hold the axes from the list overload of CreateYAxisPingPu,
            // at least 3 × stationModels.Count of them, in the same station order; the stations'
            // sample values are not read here, only their count.
            List<SampleDataSeries> series1 = new List<SampleDataSeries>();
            for (int i = 0; i < stationModels.Count; i++)
            {
                // For the station at i = 2 the three series bind to axes 6, 7 and 8, which are
                // that station's Z, N and E axes.
                SampleDataSeries serie = new SampleDataSeries(curChart.ViewXY, xAxes, axisY[i * 3]);
                serie.SampleFormat = SampleFormat.SingleFloat;

                serie.LineStyle.Color = System.Windows.Media.Colors.Blue;
                serie.SamplingFrequency = samplingFrequency;
                // Puts the first sample one sample interval after zero: at 500 Hz it sits at
                // 0.002. A samplingFrequency of zero makes this double division give positive
                // infinity rather than throw.
                serie.FirstSampleTimeStamp = 1 / samplingFrequency;
                serie.LineStyle.Width = 1;
                serie.LineStyle.AntiAliasing = LineAntialias.None;
                serie.ScrollModePointsKeepLevel = 1;
                serie.ScrollingStabilizing = true;
                serie.AllowUserInteraction = false;
                #region Z_Colour 
                // The palette maps the value 0 to the pure line color and the values -100 and +100
                // to the line color blended toward gray, replacing any default steps first.
                Color paletteColor1 = ChartTools.CalcGradient(serie.LineStyle.Color, Colors.Gray, 50);
                Color paletteColor2 = serie.LineStyle.Color;
                //Clear all existing steps from palette
                serie.ValueRangePalette.Steps.Clear();
                serie.ValueRangePalette.Steps.Add(new PaletteStep(serie.ValueRangePalette, paletteColor1, -100));
                serie.ValueRangePalette.Steps.Add(new PaletteStep(serie.ValueRangePalette, paletteColor2, 0));
                serie.ValueRangePalette.Steps.Add(new PaletteStep(serie.ValueRangePalette, paletteColor1, 100));
                #endregion
                series1.Add(serie);

                // The N and E series get no custom palette steps here, unlike the Z series above.
                SampleDataSeries serie1 = new SampleDataSeries(curChart.ViewXY, xAxes, axisY[i * 3 + 1]);
                serie1.SampleFormat = SampleFormat.SingleFloat;

                serie1.LineStyle.Color = System.Windows.Media.Colors.Red;
                serie1.SamplingFrequency = samplingFrequency;
                serie1.FirstSampleTimeStamp = 1 / samplingFrequency;
                serie1.LineStyle.Width = 1;
                serie1.LineStyle.AntiAliasing = LineAntialias.None;
                serie1.ScrollModePointsKeepLevel = 1;
                serie1.ScrollingStabilizing = true;
                serie1.AllowUserInteraction = false;
                series1.Add(serie1);

                SampleDataSeries serie11 = new SampleDataSeries(curChart.ViewXY, xAxes, axisY[i * 3 + 2]);
                serie11.SampleFormat = SampleFormat.SingleFloat;

                serie11.LineStyle.Color = System.Windows.Media.Colors.Green;
                serie11.SamplingFrequency = samplingFrequency;
                serie11.FirstSampleTimeStamp = 1 / samplingFrequency;
                serie11.LineStyle.Width = 1;
                serie11.LineStyle.AntiAliasing = LineAntialias.None;
                serie11.ScrollModePointsKeepLevel = 1;
                serie11.ScrollingStabilizing = true;
                serie11.AllowUserInteraction = false;
                series1.Add(serie11);

            }

            return series1;
        }

        /// <summary>
        ///  创建Y轴
        /// </summary>
        public List<AxisY> CreateYAxisPingPu(Dictionary<string,StationModel> sms, LightningChart curChart)
        {
            // Same three-per-station layout as the list overload, but every axis gets the fixed
            // YMin to YMax range instead of a range from data. Axis titles here run Z, E, N within
            // each station, and the station order follows the dictionary's key enumeration.
            List<AxisY> yList = new List<AxisY>();
            foreach (var key in sms.Keys)
            {
                AxisY y_axis1 = new AxisY(curChart.ViewXY);
                // Only the first axis of each station disables auto Y fit, as in the list
                // overload.
                y_axis1.SetRange(YMin, YMax);
                y_axis1.AllowAutoYFit = false;
                y_axis1.Title.Font = new WpfFont("Segoe UI", 10F);
                y_axis1.Title.Text = string.Format("Ch{0}.Z", key);
                y_axis1.Title.Angle = 0;
                y_axis1.Units.Visible = false;
                yList.Add(y_axis1);
                AxisY y_axis2 = new AxisY(curChart.ViewXY);
                y_axis2.SetRange(YMin, YMax);
                y_axis2.Title.Font = new WpfFont("Segoe UI", 10F);
                y_axis2.Title.Text = string.Format("Ch{0}.E", key);
                y_axis2.Title.Angle = 0;
                y_axis2.Units.Visible = false;
                yList.Add(y_axis2);
                AxisY y_axis3 = new AxisY(curChart.ViewXY);
                y_axis3.SetRange(YMin, YMax);
                y_axis3.Title.Font = new WpfFont("Segoe UI", 10F);
                y_axis3.Title.Text = string.Format("Ch{0}.N", key);
                y_axis3.Title.Angle = 0;
                y_axis3.Units.Visible = false;
                yList.Add(y_axis3);
            }

            return yList;
        }
        /// <summary>
        /// 创建sampler
        /// </summary>
        public List<SampleDataSeries> GetSampleDataSeriesPingPu(Dictionary<string, StationModel> sms, LightningChart curChart, AxisX xAxes, AxisYCollection axisY, double samplingFrequency)
        {
        
            // Uses only sms.Count, so the series for index i line up with the axes
            // CreateYAxisPingPu made for the i-th key. With that overload's titles, the red series
            // lands on the axis titled E and the green one on the axis titled N.
            List<SampleDataSeries> series1 = new List<SampleDataSeries>();
            for (int i = 0; i < sms.Count; i++)
            {
                SampleDataSeries serie = new SampleDataSeries(curChart.ViewXY, xAxes, axisY[i * 3 ]);
                serie.SampleFormat = SampleFormat.SingleFloat;

                serie.LineStyle.Color = System.Windows.Media.Colors.Blue;
                serie.SamplingFrequency = samplingFrequency;
                serie.FirstSampleTimeStamp = 1 / samplingFrequency;
                serie.LineStyle.Width = 1;
                serie.LineStyle.AntiAliasing = LineAntialias.None;
                serie.ScrollModePointsKeepLevel = 1;
                serie.ScrollingStabilizing = true;
                serie.AllowUserInteraction = false;
                #region Z_Colour 
                // Here the blend goes toward black rather than gray.
                Color paletteColor1 = ChartTools.CalcGradient(serie.LineStyle.Color, Colors.Black, 50);
                Color paletteColor2 = serie.LineStyle.Color;
                //Clear all existing steps from palette
                serie.ValueRangePalette.Steps.Clear();
                serie.ValueRangePalette.Steps.Add(new PaletteStep(serie.ValueRangePalette, paletteColor1, -100));
                serie.ValueRangePalette.Steps.Add(new PaletteStep(serie.ValueRangePalette, paletteColor2, 0));
                serie.ValueRangePalette.Steps.Add(new PaletteStep(serie.ValueRangePalette, paletteColor1, 100));
                #endregion
                series1.Add(serie);

                SampleDataSeries serie1 = new SampleDataSeries(curChart.ViewXY, xAxes, axisY[i * 3 + 1]);
                serie1.SampleFormat = SampleFormat.SingleFloat;

                serie1.LineStyle.Color = System.Windows.Media.Colors.Red;
                serie1.SamplingFrequency = samplingFrequency;
                serie1.FirstSampleTimeStamp = 1 / samplingFrequency;
                serie1.LineStyle.Width = 1;
                serie1.LineStyle.AntiAliasing = LineAntialias.None;
                serie1.ScrollModePointsKeepLevel = 1;
                serie1.ScrollingStabilizing = true;
                serie1.AllowUserInteraction = false;
                series1.Add(serie1);
                #region N_Colour
                //Clear all existing steps from palette
                serie1.ValueRangePalette.Steps.Clear();
                // Reuses paletteColor1 and paletteColor2 taken from the blue Z series, so the N
                // and E palettes are built from blue, not from their own red or green line colors.
                serie1.ValueRangePalette.Steps.Add(new PaletteStep(serie1.ValueRangePalette, paletteColor1, -100));
                serie1.ValueRangePalette.Steps.Add(new PaletteStep(serie1.ValueRangePalette, paletteColor2, 0));
                serie1.ValueRangePalette.Steps.Add(new PaletteStep(serie1.ValueRangePalette, paletteColor1, 100));
                #endregion
                SampleDataSeries serie11 = new SampleDataSeries(curChart.ViewXY, xAxes, axisY[i * 3 + 2]);
                serie11.SampleFormat = SampleFormat.SingleFloat;

                serie11.LineStyle.Color = System.Windows.Media.Colors.Green;
                serie11.SamplingFrequency = samplingFrequency;
                serie11.FirstSampleTimeStamp = 1 / samplingFrequency;
                serie11.LineStyle.Width = 1;
                serie11.LineStyle.AntiAliasing = LineAntialias.None;
                serie11.ScrollModePointsKeepLevel = 1;
                serie11.ScrollingStabilizing = true;
                serie11.AllowUserInteraction = false;
                series1.Add(serie11);

                #region E_Colour
                //Clear all existing steps from palette
                serie11.ValueRangePalette.Steps.Clear();
                serie11.ValueRangePalette.Steps.Add(new PaletteStep(serie11.ValueRangePalette, paletteColor1, -100));
                serie11.ValueRangePalette.Steps.Add(new PaletteStep(serie11.ValueRangePalette, paletteColor2, 0));
                serie11.ValueRangePalette.Steps.Add(new PaletteStep(serie11.ValueRangePalette, paletteColor1, 100));
                #endregion
            }

            return series1;
        }


        //叠加显示
        public List<SampleDataSeries> GetSampleDataSeriesDieJia(List<StationModel> sms, LightningChart curChart, AxisX xAxes, AxisYCollection axisY, double samplingFrequency)
        {

            // Creates three series per station but binds all three to axisY[i], so axisY needs
            // only one axis per station: index i for station i. For three stations that means nine
            // series on axes 0, 1 and 2. The series overlap on the same scale.
            List<SampleDataSeries> series1 = new List<SampleDataSeries>();

            #region N
            for (int i = 0; i < sms.Count; i++)
            {

                SampleDataSeries serie = new SampleDataSeries(curChart.ViewXY, xAxes, axisY[i]);
                serie.SampleFormat = SampleFormat.SingleFloat;

                serie.LineStyle.Color = System.Windows.Media.Colors.Blue;
                serie.SamplingFrequency = samplingFrequency;
                serie.FirstSampleTimeStamp = 1 / samplingFrequency;
                serie.LineStyle.Width = 1;
                serie.LineStyle.AntiAliasing = LineAntialias.None;
                serie.ScrollModePointsKeepLevel = 1;
                serie.ScrollingStabilizing = true;
                serie.AllowUserInteraction = false;
                #region Z_Colour 
                // Every palette in this method, including those of the red and green series, is
                // derived from the blue series' color.
                Color paletteColor1 = ChartTools.CalcGradient(serie.LineStyle.Color, Colors.Black, 50);
                Color paletteColor2 = serie.LineStyle.Color;
                //Clear all existing steps from palette
                serie.ValueRangePalette.Steps.Clear();
                serie.ValueRangePalette.Steps.Add(new PaletteStep(serie.ValueRangePalette, paletteColor1, -100));
                serie.ValueRangePalette.Steps.Add(new PaletteStep(serie.ValueRangePalette, paletteColor2, 0));
                serie.ValueRangePalette.Steps.Add(new PaletteStep(serie.ValueRangePalette, paletteColor1, 100));
                #endregion
                series1.Add(serie);

                SampleDataSeries serie1 = new SampleDataSeries(curChart.ViewXY, xAxes, axisY[i]);
                serie1.SampleFormat = SampleFormat.SingleFloat;

                serie1.LineStyle.Color = System.Windows.Media.Colors.Red;
                serie1.SamplingFrequency = samplingFrequency;
                serie1.FirstSampleTimeStamp = 1 / samplingFrequency;
                serie1.LineStyle.Width = 1;
                serie1.LineStyle.AntiAliasing = LineAntialias.None;
                serie1.ScrollModePointsKeepLevel = 1;
                serie1.ScrollingStabilizing = true;
                serie1.AllowUserInteraction = false;
                #region N_Colour
                //Clear all existing steps from palette
                serie1.ValueRangePalette.Steps.Clear();
                serie1.ValueRangePalette.Steps.Add(new PaletteStep(serie1.ValueRangePalette, paletteColor1, -100));
                serie1.ValueRangePalette.Steps.Add(new PaletteStep(serie1.ValueRangePalette, paletteColor2, 0));
                serie1.ValueRangePalette.Steps.Add(new PaletteStep(serie1.ValueRangePalette, paletteColor1, 100));
                #endregion
                series1.Add(serie1);

                SampleDataSeries serie11 = new SampleDataSeries(curChart.ViewXY, xAxes, axisY[i ]);
                serie11.SampleFormat = SampleFormat.SingleFloat;

                serie11.LineStyle.Color = System.Windows.Media.Colors.Green;
                serie11.SamplingFrequency = samplingFrequency;
                serie11.FirstSampleTimeStamp = 1 / samplingFrequency;
                serie11.LineStyle.Width = 1;
                serie11.LineStyle.AntiAliasing = LineAntialias.None;
                serie11.ScrollModePointsKeepLevel = 1;
                serie11.ScrollingStabilizing = true;
                serie11.AllowUserInteraction = false;
                #region E_Colour
                //Clear all existing steps from palette
                serie11.ValueRangePalette.Steps.Clear();
                serie11.ValueRangePalette.Steps.Add(new PaletteStep(serie11.ValueRangePalette, paletteColor1, -100));
                serie11.ValueRangePalette.Steps.Add(new PaletteStep(serie11.ValueRangePalette, paletteColor2, 0));
                serie11.ValueRangePalette.Steps.Add(new PaletteStep(serie11.ValueRangePalette, paletteColor1, 100));
                #endregion
                series1.Add(serie11);

            }
            #endregion
            return series1;
        }



        /// <summary>
        ///  创建Y轴
        /// </summary>
        public List<AxisY> CreateYAxis(int channelCount, LightningChart curChart)
        {
            // Makes one axis per channel with the fixed YMin to YMax range; titles are 1-based, so
            // i = 0 gives "Ch 1" and channelCount = 0 returns an empty list.
            List<AxisY> yList = new List<AxisY>();
            for (int i = 0; i < channelCount; i++)
            {
                AxisY y_axis = new AxisY(curChart.ViewXY);
                y_axis.SetRange(YMin, YMax);
                y_axis.Title.Font = new WpfFont("Segoe UI", 10F);
                y_axis.Title.Text = string.Format("Ch {0}", i + 1);
                y_axis.Title.Angle = 0;
                y_axis.Units.Visible = false;
                yList.Add(y_axis);
            }
            return yList;
        }
        /// <summary>
        /// 创建sampler
        /// </summary>
        public List<SampleDataSeries> GetSampleDataSeries(int channelCount, LightningChart curChart, AxisX xAxes, AxisYCollection axisY, double samplingFrequency)
        {
            // Pairs series i with axisY[i], so axisY must hold at least channelCount axes,
            // normally those from CreateYAxis.
            List<SampleDataSeries> series1 = new List<SampleDataSeries>();
            for (int i = 0; i < channelCount; i++)
            {
                SampleDataSeries serie = new SampleDataSeries(curChart.ViewXY, xAxes, axisY[i]);
                serie.SampleFormat = SampleFormat.SingleFloat;

                // The modulo makes the colors repeat: channel number Length reuses the color of
                // channel 0, so no index runs past the array.
                serie.LineStyle.Color = DefaultColors.SeriesForBlackBackgroundWpf[i % DefaultColors.SeriesForBlackBackgroundWpf.Length];
                serie.SamplingFrequency = samplingFrequency;
                serie.FirstSampleTimeStamp = 1 / samplingFrequency;
                serie.LineStyle.Width = 1;
                serie.LineStyle.AntiAliasing = LineAntialias.None;
                serie.ScrollModePointsKeepLevel = 1;
                serie.ScrollingStabilizing = true;
                serie.AllowUserInteraction = false;
                // Each channel's palette is built from its own line color, blended toward black at
                // ±100, unlike the fixed blue-based palettes of the station layouts.
                Color paletteColor1 = ChartTools.CalcGradient(serie.LineStyle.Color, Colors.Black, 50);
                Color paletteColor2 = serie.LineStyle.Color;
                //Clear all existing steps from palette
                serie.ValueRangePalette.Steps.Clear();
                serie.ValueRangePalette.Steps.Add(new PaletteStep(serie.ValueRangePalette, paletteColor1, -100));
                serie.ValueRangePalette.Steps.Add(new PaletteStep(serie.ValueRangePalette, paletteColor2, 0));
                serie.ValueRangePalette.Steps.Add(new PaletteStep(serie.ValueRangePalette, paletteColor1, 100));
                series1.Add(serie);
            }
            return series1;
        }


    }
}
