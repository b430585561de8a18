/*
 * Highlights one slice of a pie chart: the data-click handler clears every series' push-out, then
 * offsets only the clicked series.
 */
using LiveCharts;
using System.Windows;
using System.Windows.Controls;

namespace Zenrozo.EWS.Client.PageModule.Views
{
    /// <summary>
    /// EventStatView.xaml 的交互逻辑
    /// </summary>
    public partial class EventStatView : UserControl
    {
        public EventStatView()
        {
            InitializeComponent();
        }

        private void Chart_OnDataClick(object sender, LiveCharts.ChartPoint chartpoint)
        {
            var chart = (LiveCharts.Wpf.PieChart)chartpoint.ChartView;

            foreach (LiveCharts.Wpf.PieSeries series in chart.Series)
            {
                // Resetting every series first keeps an earlier selection from staying pushed out.
                series.PushOut = 0;
            }

            var selectedSeries = (LiveCharts.Wpf.PieSeries)chartpoint.SeriesView;
            // This runs after the loop so the clicked series is not reset back to zero.
            selectedSeries.PushOut = 8;
        }
    }
}
