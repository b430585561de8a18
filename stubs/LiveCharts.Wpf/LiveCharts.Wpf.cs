// Stand-in for LiveCharts.Wpf: the chart and series controls hold their series and values and
// draw nothing.
using System;
using System.Windows;
using System.Windows.Controls;
using LiveCharts.Definitions.Charts;
using LiveCharts.Definitions.Series;

namespace LiveCharts.Wpf
{
    public delegate void DataClickHandler(object sender, ChartPoint chartPoint);

    public class PieChart : UserControl, IChartView
    {
        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(
            nameof(Series), typeof(SeriesCollection), typeof(PieChart));

        public PieChart() { Series = new SeriesCollection(); }

        public SeriesCollection Series { get => (SeriesCollection)GetValue(SeriesProperty); set => SetValue(SeriesProperty, value); }

#pragma warning disable CS0067 // no slice is drawn, so none is clicked
        public event DataClickHandler DataClick;
#pragma warning restore CS0067
    }

    public class PieSeries : FrameworkElement, ISeriesView
    {
        public string Title { get; set; }
        public IChartValues Values { get; set; }
        public bool DataLabels { get; set; }
        public Func<ChartPoint, string> LabelPoint { get; set; }
        public double PushOut { get; set; }
    }

    public class ColumnSeries : FrameworkElement, ISeriesView
    {
        public string Title { get; set; }
        public IChartValues Values { get; set; }
    }
}
