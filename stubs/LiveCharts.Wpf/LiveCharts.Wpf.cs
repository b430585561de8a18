// Stand-in for LiveCharts.Wpf: PieChart draws each PieSeries as one slice with plain WPF shapes
// (a fixed palette by series index, PushOut, data labels, the title as tooltip) and raises
// DataClick on a left click; ColumnSeries holds its values and draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using LiveCharts.Definitions.Charts;
using LiveCharts.Definitions.Series;

namespace LiveCharts.Wpf
{
    public delegate void DataClickHandler(object sender, ChartPoint chartPoint);

    public class PieChart : UserControl, IChartView
    {
        private static readonly Brush[] Palette =
        {
            Brushes.SteelBlue, Brushes.IndianRed, Brushes.Goldenrod, Brushes.SeaGreen,
            Brushes.MediumPurple, Brushes.DarkOrange, Brushes.CadetBlue, Brushes.Sienna,
        };

        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(
            nameof(Series), typeof(SeriesCollection), typeof(PieChart), new PropertyMetadata(null, OnSeriesChanged));

        private readonly Canvas _canvas = new Canvas { ClipToBounds = true };

        public PieChart()
        {
            Content = _canvas;
            SizeChanged += (s, e) => Draw();
            Series = new SeriesCollection();
        }

        public SeriesCollection Series { get => (SeriesCollection)GetValue(SeriesProperty); set => SetValue(SeriesProperty, value); }

        public event DataClickHandler DataClick;

        private static void OnSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (PieChart)d;
            if (e.OldValue is SeriesCollection old)
            {
                old.NoisyCollectionChanged -= chart.OnCollectionChanged;
                chart.OnCollectionChanged(old, null);
            }
            if (e.NewValue is SeriesCollection now)
            {
                now.NoisyCollectionChanged += chart.OnCollectionChanged;
                chart.OnCollectionChanged(null, now);
            }
        }

        private void OnCollectionChanged(IEnumerable<ISeriesView> oldItems, IEnumerable<ISeriesView> newItems)
        {
            foreach (var series in (oldItems ?? Enumerable.Empty<ISeriesView>()).OfType<PieSeries>())
                series.Changed -= Draw;
            foreach (var series in (newItems ?? Enumerable.Empty<ISeriesView>()).OfType<PieSeries>())
                series.Changed += Draw;
            Draw();
        }

        /// <summary>One slice a series, clockwise from the top; its angle is its share of the sum.</summary>
        private void Draw()
        {
            _canvas.Children.Clear();
            var all = Series?.ToList() ?? new List<ISeriesView>();
            var values = all.Select(s => s.Values?.Cast<object>().Sum(Convert.ToDouble) ?? 0).ToList();
            double total = values.Sum();
            double radius = Math.Min(ActualWidth, ActualHeight) / 2 - 10;
            if (total <= 0 || radius <= 0)
                return;
            var centre = new Point(ActualWidth / 2, ActualHeight / 2);
            double start = -90;
            for (int i = 0; i < all.Count; i++)
            {
                if (!(all[i] is PieSeries series) || values[i] <= 0)
                    continue;
                double share = values[i] / total;
                double sweep = share * 360;
                var c = OnCircle(centre, series.PushOut, start + sweep / 2);
                Geometry geometry;
                if (share >= 1)
                    geometry = new EllipseGeometry(c, radius, radius);
                else
                {
                    var figure = new PathFigure { StartPoint = c, IsClosed = true };
                    figure.Segments.Add(new LineSegment(OnCircle(c, radius, start), true));
                    figure.Segments.Add(new ArcSegment(OnCircle(c, radius, start + sweep), new Size(radius, radius), 0,
                        sweep > 180, SweepDirection.Clockwise, true));
                    geometry = new PathGeometry(new[] { figure });
                }
                var point = new ChartPoint { Y = values[i], Participation = share, ChartView = this, SeriesView = series };
                var path = new Path { Data = geometry, Fill = Palette[i % Palette.Length], Stroke = Brushes.White, StrokeThickness = 1, ToolTip = series.Title };
                path.MouseLeftButtonDown += (s, e) => DataClick?.Invoke(this, point);
                _canvas.Children.Add(path);
                // With LabelPoint null no label is drawn, even when DataLabels is true. LiveCharts
                // falls back to a default label text instead.
                if (series.DataLabels && series.LabelPoint != null)
                {
                    var label = new TextBlock { Text = series.LabelPoint(point), IsHitTestVisible = false };
                    label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    var at = share >= 1 ? c : OnCircle(c, radius * 0.65, start + sweep / 2);
                    Canvas.SetLeft(label, at.X - label.DesiredSize.Width / 2);
                    Canvas.SetTop(label, at.Y - label.DesiredSize.Height / 2);
                    _canvas.Children.Add(label);
                }
                start += sweep;
            }
        }

        private static Point OnCircle(Point centre, double radius, double degrees)
        {
            double a = degrees * Math.PI / 180;
            return new Point(centre.X + radius * Math.Cos(a), centre.Y + radius * Math.Sin(a));
        }
    }

    public class PieSeries : FrameworkElement, ISeriesView
    {
        private IChartValues _values;
        private double _pushOut;

        /// <summary>Raised when Values or PushOut is set, so the chart draws again.</summary>
        internal event Action Changed;

        /// <summary>
        /// Changing Title, DataLabels or LabelPoint does not redraw in this stub. In LiveCharts
        /// these are bound properties that update the chart.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Only replacing the Values object redraws the chart. Adding to or editing the existing
        /// values raises nothing here, whereas LiveCharts watches its ChartValues and updates on
        /// each change.
        /// </summary>
        public IChartValues Values { get => _values; set { _values = value; Changed?.Invoke(); } }
        public bool DataLabels { get; set; }
        public Func<ChartPoint, string> LabelPoint { get; set; }
        public double PushOut { get => _pushOut; set { _pushOut = value; Changed?.Invoke(); } }
    }

    public class ColumnSeries : FrameworkElement, ISeriesView
    {
        public string Title { get; set; }
        public IChartValues Values { get; set; }
    }
}
