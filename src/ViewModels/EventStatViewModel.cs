/*
 * Turns the current event search result into three charts: a column chart of event counts per
 * calendar day, a pie of counts per magnitude band, and a pie of counts per grade derived from
 * LocSta. The constructor builds both pies with fixed titled slices, resolves a Dispatcher from
 * the Unity container and subscribes to UpdateSearchEventMessage. Each redraw goes through
 * CreateEventList, which copies GlobalData.QueryEventList and passes it to the three update
 * methods. Chart objects are created or changed inside _dispatcher.Invoke. Pie slices are found by
 * title, so the group keys must match the titles set when the pies are built.
 */
using LiveCharts;
using LiveCharts.Wpf;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.Common.MessageEvents;
using Zenrozo.EWS.Client.IBLL;
using Zenrozo.EWS.Client.Models;
using Unity;

namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    internal class EventStatViewModel : BindableBase
    {
        /// <summary>
        /// Resolved from the Unity container in the constructor. Each update method makes its chart
        /// changes through Invoke, which waits until that dispatcher has run them.
        /// </summary>
        Dispatcher _dispatcher;
        private readonly IEventAggregator _ea;
        private readonly ISearchMsEventBLL _searchMsEventBLL;

        public string[] Labels { get; set; }
        /// <summary>
        /// Replaced by the message payload and then by CreateEventList from
        /// GlobalData.QueryEventList, so it holds a copy of the global list whenever that list is
        /// non-null.
        /// </summary>
        public List<GridItemEventResult> Events { get; set; } = new List<GridItemEventResult>();
        private int _selectIndex;

        public int SelectIndex
        {
            get { return _selectIndex; }
            set { SetProperty(ref _selectIndex, value); }
        }
        private SeriesCollection _seriesEventOfDay;

        /// <summary>
        /// The daily-plot update assigns a new collection here each time, and SetProperty then
        /// raises change notification so the bound chart switches to it.
        /// </summary>
        public SeriesCollection SeriesEventOfDay
        {
            get { return _seriesEventOfDay; }
            set { SetProperty(ref _seriesEventOfDay, value); }
        }
        private ObservableCollection<string> _statDay;

        /// <summary>
        /// X-axis labels for SeriesEventOfDay: one MM-dd string per column, in the same order as
        /// the column values.
        /// </summary>
        public ObservableCollection<string> StatDay
        {
            get { return _statDay; }
            set { SetProperty(ref _statDay, value); }
        }

        /// <summary>
        /// The axis formatter here and in the day plot only calls ToString on the value.
        /// </summary>
        public Func<double, string> Formatter { get; set; }
        public Func<ChartPoint, string> PointLabel { get; set; }
        public ICommand StatCommand { get; set; }
        public ICommand SelectCommand { get; set; }

        //饼图震级
        public SeriesCollection PieMLSeriesCollection { get; set; }
        //饼图事件等级
        public SeriesCollection PieGradeSeriesCollection { get; set; }



        /// <summary>
        /// The pies are built first because the update methods only replace the Values of slices
        /// that already exist. CreateEventList runs once at the end, so a view opened after a
        /// search already shows the stored result. If GlobalData.QueryEventList is null, every
        /// chart keeps its starting state.
        /// </summary>
        public EventStatViewModel(IUnityContainer unityContainer, IEventAggregator ea, ISearchMsEventBLL searchMsEventBLL)
        {
            InitPieML();
            InitPieLevel();
            _dispatcher = unityContainer.Resolve<Dispatcher>();
            // Shows the slice value and then its share of the pie as a percentage. A slice of 3 in
            // a pie totalling 12 shows 3 and 25% in parentheses, formatted by the current culture.
            PointLabel = chartPoint => string.Format("{0} ({1:P})", chartPoint.Y, chartPoint.Participation);

            SeriesEventOfDay = new SeriesCollection();
            StatDay = new ObservableCollection<string>();
            Formatter = formatter => formatter.ToString();
            _ea = ea;
            _searchMsEventBLL = searchMsEventBLL;
            _ea = ea;
            // The payload is copied into Events. CreateEventList then overwrites Events with
            // GlobalData.QueryEventList when that is non-null, so the charts are drawn from the
            // global list.
            _ea.GetEvent<UpdateSearchEventMessage>().Subscribe(u =>
            {
                Events = new List<GridItemEventResult>(u);
                CreateEventList();
            });
            CreateEventList();
        }

        private void SelectEvent(object obj)
        {

        }

        /// <summary>
        /// Redraws all three charts from a copy of GlobalData.QueryEventList. A null list leaves
        /// Events and the charts unchanged. An empty list sets both pies to 0 and leaves the day
        /// plot with no columns.
        /// </summary>
        public void CreateEventList ()
        {
            if (GlobalData.QueryEventList != null)
            {
                Events = new List<GridItemEventResult>(GlobalData.QueryEventList);
                UpdateEventOfDayPlot(Events);
                UpdateEventOfML(Events);
                CreateEventOfGrade(Events);
            }
        }
        /// <summary>
        /// Creates the four magnitude slices, each starting at 0. Their titles are the exact keys
        /// UpdateEventOfML groups by, so a title changed here must be changed there too, or that
        /// method's lookup finds no slice.
        /// </summary>
        public void InitPieML()
        {
            PieMLSeriesCollection = new SeriesCollection();
            ChartValues<double> chartML = new ChartValues<double>();
            chartML.Add(0);
            PieMLSeriesCollection.Add(new PieSeries()
            {
                DataLabels = true,
                Title = "0级至-1级",
                Values = chartML,
                LabelPoint = chartPoint => string.Format("{0} ({1:P})", chartPoint.Y, chartPoint.Participation)
            });
            chartML = new ChartValues<double>();
            chartML.Add(0);
            PieMLSeriesCollection.Add(new PieSeries()
            {
                DataLabels = true,
                Title = "-1级至-2级",
                Values = chartML,
                LabelPoint = chartPoint => string.Format("{0} ({1:P})", chartPoint.Y, chartPoint.Participation)
            });
            chartML = new ChartValues<double>();
            chartML.Add(0);
            PieMLSeriesCollection.Add(new PieSeries()
            {
                DataLabels = true,
                Title = "-2级至-3级",
                Values = chartML,
                LabelPoint = chartPoint => string.Format("{0} ({1:P})", chartPoint.Y, chartPoint.Participation)
            });
            chartML = new ChartValues<double>();
            chartML.Add(0);
            PieMLSeriesCollection.Add(new PieSeries()
            {
                DataLabels = true,
                Title = "-3级至-4级",
                Values = chartML,
                LabelPoint = chartPoint => string.Format("{0} ({1:P})", chartPoint.Y, chartPoint.Participation)
            });
        }
        /// <summary>
        /// Creates the four grade slices. D starts at 100 and the others at 0, so before any data
        /// arrives the pie is a full D circle. CreateEventOfGrade matches slices by these titles.
        /// </summary>
        public void InitPieLevel()
        {
            PieGradeSeriesCollection = new SeriesCollection();
            ChartValues<double> chartEC = new ChartValues<double>();
            chartEC.Add(0);
            PieGradeSeriesCollection.Add(new PieSeries()
            {
                DataLabels = true,
                Title = "A级",
                Values = chartEC,
                LabelPoint = chartPoint => string.Format("{0} ({1:P})", chartPoint.Y, chartPoint.Participation)
            });
            chartEC = new ChartValues<double>();
            chartEC.Add(0);
            PieGradeSeriesCollection.Add(new PieSeries()
            {
                DataLabels = true,
                Title = "B级",
                Values = chartEC,
                LabelPoint = chartPoint => string.Format("{0} ({1:P})", chartPoint.Y, chartPoint.Participation)
            });
            chartEC = new ChartValues<double>();
            chartEC.Add(0);
            PieGradeSeriesCollection.Add(new PieSeries()
            {
                DataLabels = true,
                Title = "C级",
                Values = chartEC,
                LabelPoint = chartPoint => string.Format("{0} ({1:P})", chartPoint.Y, chartPoint.Participation)
            });
            chartEC = new ChartValues<double>();
            chartEC.Add(100);
            PieGradeSeriesCollection.Add(new PieSeries()
            {
                DataLabels = true,
                Title = "D级",
                Values = chartEC,
                LabelPoint = chartPoint => string.Format("{0} ({1:P})", chartPoint.Y, chartPoint.Participation)
            });
        }

        public void UpdateEventOfDayPlot(List<GridItemEventResult> mms)
        {
            // Groups by the date part of OTime and drops the time. GroupBy keeps the order in
            // which each day first appears in the list, not date order. For example, two events on
            // one day followed by one on the next give column values 2 and 1, with two matching
            // labels.
            var listDay = mms.GroupBy(a => new DateTime(a.OTime.Year, a.OTime.Month, a.OTime.Day)).Select(g => new { day = g.Key, count = g.Count() });
            SeriesEventOfDay = new SeriesCollection();
            StatDay = new ObservableCollection<string>();
            LiveCharts.Wpf.ColumnSeries cs = null;
            // The series and the labels are filled inside Invoke. Because Invoke waits for that
            // work to finish, cs is already set when it is added below.
            _dispatcher.Invoke(() =>
            {
                cs = new ColumnSeries
                {
                    Title = "事件数量",
                    Values = new ChartValues<int>()
                };

                foreach (var tmp in listDay)
                {
                    cs.Values.Add(tmp.count);
                    StatDay.Add(tmp.day.ToString("MM-dd"));
                }
            });

            Formatter = formatter => formatter.ToString();
            SeriesEventOfDay.Add(cs);
        }

        public void UpdateEventOfML(List<GridItemEventResult> mms)
        {
            // The bands are tested by lower bound, from high to low. Any ML at or above -1,
            // positive values included, falls in the first band, and anything below -3, including
            // values under -4, falls in the last. For example, ML -1.5 fails the -1 test and
            // passes the -2 test, so it counts as -1级至-2级.
            var mlGroup = mms.GroupBy(item =>
            {
                float temp = item.ML;
                {
                    if (temp >= -1f)
                        return "0级至-1级";
                    if (temp >= -2f)
                        return "-1级至-2级";
                    if (temp >= -3f)
                        return "-2级至-3级";
                    return "-3级至-4级";
                }
            }).Select(g => new { ML = g.Key, count = g.Count() });
            _dispatcher.Invoke(() =>
            {
                // Every band starts again at 0, so a band with no events in this result shows 0
                // rather than its count from an earlier search.
                foreach (var series in PieMLSeriesCollection) series.Values = new ChartValues<double> { 0 };
                foreach (var item in mlGroup)
                {
                    // Finds the slice whose title equals the band key. That slice gets a new
                    // single-value list holding the band's count.
                    var tar = PieMLSeriesCollection.Where(g => g.Title == item.ML);
                    if (tar != null)
                    {
                        var tmp = tar.ToList()[0];
                        ChartValues<double> tmpList = new ChartValues<double>();
                        tmpList.Add(item.count);
                        tmp.Values = tmpList;
                    }
                }
            });

        }
        public void CreateEventOfGrade(List<GridItemEventResult> mms)
        {
            var mlGroup = mms.GroupBy(item =>
            {
                // LocSta is mapped by upper bound: under 8 is D, 8 and 9 are C, 10 and 11 are B,
                // and 12 or more is A, since both remaining branches return A. A value of 9
                // therefore counts as C.
                int temp = item.LocSta;
                {
                    if (temp < 8)
                        return "D级";
                    if (temp < 10)
                        return "C级";
                    if (temp < 12)
                        return "B级";
                    if (temp < 24)
                        return "A级";
                    return "A级";
                }
            }).Select(g => new { Grade = g.Key, count = g.Count() });
            _dispatcher.Invoke(() =>
            {
                // Same rule as the magnitude pie: every grade starts again at 0, the starting D
                // value of 100 included.
                foreach (var series in PieGradeSeriesCollection) series.Values = new ChartValues<double> { 0 };
                foreach (var item in mlGroup)
                {
                    // Matches slices by title, as the magnitude pie does, so these keys must equal
                    // the titles built in InitPieLevel.
                    var tar = PieGradeSeriesCollection.Where(g => g.Title == item.Grade);
                    if (tar != null)
                    {
                        var tmp = tar.ToList()[0];
                        ChartValues<double> tmpList = new ChartValues<double>();
                        tmpList.Add(item.count);
                        tmp.Values = tmpList;
                    }
                }
            });
        }
    }
}
