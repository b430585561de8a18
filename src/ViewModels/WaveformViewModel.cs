/*
 * Shows seismic waveforms for an event time in LightningChart controls hosted in a WPF page. The
 * constructor builds a tiled chart, sizes its axes and series from the configured station
 * dictionary, and subscribes to ShowWavesEvent. Each event passes an event-time string to
 * ShowWave, which builds an mseed path and, when that file is absent, downloads it through a task
 * queue. ShowWave then converts the file to text with the external mseed2ascii tool, parses it
 * into per-station Z/N/E sample lists, rebuilds the axes and series, and pushes the samples in.
 * Chart work is marshalled through the injected Dispatcher, and the feed delegate expects one
 * sample row per series in the Z, N, E per-station order the series were built in. A polling loop
 * that reads station data at 500 Hz, a Y-axis fit and batch conversion helpers share the same
 * chart and counters.
 */
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.SignalProcessing.SignalTools;
using HandyControl.Tools;
using LiveCharts.Wpf;
using NPOI.SS.Formula.Functions;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.Common.MessageEvents;
using Zenrozo.EWS.Client.IBLL;
using Zenrozo.EWS.Client.PageModule.Models;
using Zenrozo.EWS.Client.PageModule.Services;
using Zenrozo.Microseismic.BaseLib.Models;
using Unity;

namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    /// <summary>
    /// Holds the chart controls it creates and hands them to the view through ChildContent, so the
    /// view swaps its content whenever that property raises a change.
    /// </summary>
    public class WaveformViewModel : BindableBase
    {
        /// <summary>
        /// Resolved from the container in the constructor; chart updates coming from the event
        /// subscription, the queued callback and the polling loop are marshalled through it, since
        /// WPF controls belong to the thread that created them.
        /// </summary>
        private Dispatcher _dispatcher;
        /// <summary>
        /// Points at ShowWave; the ShowWavesEvent subscription invokes it on the dispatcher with
        /// the event-time string.
        /// </summary>
        private HandleDataGeneratedDelegate _handleDataGenerated;

        /// <summary>
        /// 波形显示下拉框中选择的指 秒、分钟、小时、天，转换后的点数
        /// </summary>
        public int SelectResult { 
            get => _selectResult; 
            set => SetProperty(ref _selectResult ,value); 
        }
        private int _selectResult = 0;
        /// <summary>
        /// 通道数增加至60后，内存变为8G，运行环境入GTX960显卡报错
        /// </summary>
        private int _channelCount = 60;
        /// <summary>
        /// Samples per second per channel: sets the X spacing of each series and, in ThreadLoop,
        /// how many samples are due per elapsed second.
        /// </summary>
        private double _samplingFrequency = 500.0;

        /// <summary>
        /// 每屏显示时间，默认10S，随下拉框改变，使用路由事件改变，尝试过依赖属性
        /// 只负责显示绘图X轴,已弃用
        /// </summary>
        private double _xLength = 10.0;

        /// <summary>
        /// X position in seconds that the chart last scrolled to, equal to samples output divided
        /// by the sampling frequency.
        /// </summary>
        private double _previousX = 0.0;
        /// <summary>
        /// Samples per channel, read from the first header of the last parsed text file; divided by
        /// Sampling to get the X axis length in seconds.
        /// </summary>
        public int CurPoints;
        /// <summary>
        /// 最新历史数据至现在，延迟时间/分，秒钟级保证显示为序列
        /// 用于表示当前时间节点，用于画图时现时刻X坐标和软件运行时长数据显示控制
        /// </summary>
        public int DelayMin { get; set; } = 10;
        private Random _rand = new Random((int)DateTime.Now.Ticks);
        private DispatcherTimer _fitYTimer;
        private readonly IEventAggregator _ea;
        private readonly ISearchMsEventBLL _searchMsEventBLL;


        /// <summary>
        /// Tick counts for the polling loop: samples due equals the seconds from _startTicks to
        /// _now times the frequency, and _samplesOutput counts what has already been pushed so only
        /// the difference is sent.
        /// </summary>
        private long _now;
        private long _startTicks;
        private long _samplesOutput;
        //也要确保能显示 4个标准差的振幅
        // and Y section(max +/- amplitude) containing all the samples.
        // Some amplitudes are too big andremaining samples will be clipped only in display, but still stored in memory!!
        // When a channel is played from temporary file, the amplitude is different then in current approach.
        // The set amplitude must cover all files entered during settings!!!
        private const double YMin = 30000;
        private const double YMax = 33000;

        /// <summary>
        /// Read by ThreadLoop on its own thread; volatile so a write from another thread is seen
        /// without a cached value.
        /// </summary>
        private volatile bool _stop;
        public string FileDataPath { get; set; } = "D:\\TaySystemPath\\Downloads";
        /// <summary>
        /// Factory for the X axis, stacked Y axes and sample series; every chart rebuild in this
        /// class goes through it.
        /// </summary>
        private WavesModel _wavesModel;
        private Thread _thread;
        private Thread _threadWrite;

        /// <summary>
        /// Set to FeedNewDataToChartPingPu and invoked through the dispatcher with one double[] per
        /// series.
        /// </summary>
        private ChartUpdateFromThreadHandler _chartUpdate;
        private ShareProperty _wavesCombination;
        private DataSourcesEnum _dataSources;
        private DataTypeEnum _wavesType;
        private DisplayModeEnum _displayMode;
        private ScollModeEnum _scollMode;
        private DateTime _startTime;
        private DateTime _endTime;
        private int _sampling = 500;
        private string _cachePath;
        private int _cacheSize;
        private ObservableCollection<int> _stationList;
        private LightningChart _lChartAll;
        private LightningChart _lChartZ;
        private LightningChart _lChartE;
        private LightningChart _lChartN;
        private int _lChartCount = 1;

        /// <summary>
        /// 内存容器显示选项：1表示将lChartAll放入了内存容器；3表示将lChartZ,LChartE,LChartN放入内存容器
        /// </summary>
        public int LChartCount
        {
            get => _lChartCount;
            set { _lChartCount = value; }
        }

        public List<ShareProperty> WaveComList { get; set; }
        /// <summary>
        /// Setting this rebuilds the chart container at once through SetWavesCombination, so the
        /// assignment in the constructor is what creates LChartALL.
        /// </summary>
        public ShareProperty WavesCombination
        {
            get => _wavesCombination;
            set
            {
                _wavesCombination = value;
                SetWavesCombination();
            }
        }

        public DataSourcesEnum DataSources
        {
            get => _dataSources;
            set
            {
                _dataSources = value;
            }
        }

        public DataTypeEnum WavesType
        {
            get => _wavesType;
            set
            {
                _wavesType = value;
            }
        }

        public DisplayModeEnum DisplayMode
        {
            get => _displayMode;
            set
            {
                _displayMode = value;

            }
        }
        public ScollModeEnum ScollMode
        {
            get => _scollMode;
            set
            {
                _scollMode = value;

            }
        }

        public DateTime StartTime
        {
            get => _startTime;
            set
            {
                _startTime = value;
            }
        }

        public DateTime EndTime
        {
            get => _endTime;
            set
            {
                _endTime = value;

            }
        }

        public int Sampling
        {
            get => _sampling;
            set
            {
                _sampling = value;

            }
        }
        public int CacheSize
        {
            get => _cacheSize;
            set
            {
                _cacheSize = value;

            }
        }
        public ObservableCollection<int> StationList
        {
            get => _stationList;
            set
            {
                _stationList = value;

            }
        }

        /// <summary>
        /// Created by CreateGridChartPingPu or CreateGridChartDieJia, disposed and set to null on
        /// close or Dispose; InitData, UpdateChart, FitY's caller path and the feed assume it is
        /// non-null.
        /// </summary>
        public LightningChart LChartALL
        {
            get => _lChartAll;
            set
            {
                _lChartAll = value;

            }
        }
        public LightningChart LChartZ
        {
            get => _lChartZ;
            set
            {
                _lChartZ = value;

            }
        }
        public LightningChart LChartE
        {
            get => _lChartE;
            set
            {
                _lChartE = value;

            }
        }
        public LightningChart LChartN
        {
            get => _lChartN;
            set
            {
                _lChartN = value;

            }
        }

        /// <summary>
        /// Uses SetProperty so the view is notified and replaces its displayed content with the new
        /// Grid.
        /// </summary>
        public FrameworkElement ChildContent
        {
            get
            {
                return childContent;
            }
            set
            {
                SetProperty(ref childContent, value);
            }
        }
        private FrameworkElement childContent;

        /// <summary>
        /// Has no change notification; the view sees a new grid only through ChildContent.
        /// </summary>
        public Grid GridChart
        {
            get
            {
                return gridChart;
            }
            set
            {
                gridChart = value;
            }
        }
        private Grid gridChart;


        /// <summary>
        /// 未指明连接的数据库节点--开启定时读取节点写入的最新波形数据文件
        /// </summary>
        private int channelCount;

        private ObservableCollection<MmEvent> _showEvents;
        /// <summary>
        /// Station list from the latest parsed text file; replaced, not appended, on each parse,
        /// and the source of the chart's axes and sample rows.
        /// </summary>
        public List<StationModel> smList;
        /// <summary>
        /// Supplies the station count, the station list and a reader to ThreadLoop.
        /// </summary>
        private StationWorkModel _stationWorker;

        public string BtnContrlContent
        {
            get => _btnContrlContent;
            set => _btnContrlContent = value;
        }
        private string _btnContrlContent = "开始";

        public ObservableCollection<MmEvent> ShowEvents { get => _showEvents; set => SetProperty(ref _showEvents, value); }

        /// <summary>
        /// Tied to _thread: ThreadLoop clears _thread when it exits, which makes this false.
        /// </summary>
        internal bool IsRunning => _thread != null;
        
        public WaveformViewModel(IUnityContainer unityContainer, IEventAggregator ea, ISearchMsEventBLL searchMsEventBLL)
        {
            _ea = ea;
            _searchMsEventBLL = searchMsEventBLL;
            _dispatcher = unityContainer.Resolve<Dispatcher>();
            SelectResult = 10;
            //波形组合展示方式：平铺/叠加/分类
            WaveComList = ((WavesCombinationEnum[])Enum.GetValues(typeof(WavesCombinationEnum))).Select(value => new ShareProperty((int)value, value.ToString())).ToList();
            // Assigning the 平铺 entry runs SetWavesCombination, which builds LChartALL; the lines
            // below dereference it, so this must come first. If no entry matches, SingleOrDefault
            // yields null and the setter throws on WavesCombination.Name.
            WavesCombination = WaveComList.SingleOrDefault(wc => wc.ID == (int)WavesCombinationEnum.平铺); ;
            // Chart updates from any source go to the tiled feed, which writes into LChartALL's
            // series.
            _chartUpdate = FeedNewDataToChartPingPu;
            _wavesModel = new WavesModel();
            LChartALL.ViewXY.XAxes = new AxisXCollection();
            // This axis is replaced by InitData, which builds the X axis from CurPoints /
            // Sampling; CurPoints is still 0 here, so InitData's axis is GetAxisX(0).
            LChartALL.ViewXY.XAxes.Add(_wavesModel.GetAxisX(10));
            InitData();
            //窗口关闭后的销毁操作，后台有持续更新的数据时，会报错
            Application.Current.MainWindow.Closing += ApplicationClosingDispose;
            _handleDataGenerated = ShowWave;
            //EventAggregator,事件同样可以依赖注入，避免传参繁琐还可以循环调用
            _ea.GetEvent<ShowWavesEvent>().Subscribe(i => _dispatcher.Invoke(_handleDataGenerated, i));
        }

        /// <summary>
        /// 查看事件详情
        /// </summary>
        /// <param name="obj"></param>
        private void CheckEvent(object obj)
        {
        }
        //方法获取波形数据
        //调用波形指令集--判断本地是否存在该波形文件，存在则读取，不存在则发送指令
        private void ShowWave(string obj)
        {
            // Substring positions assume the 'yyyy-MM-dd HH:mm:ss.fff' layout shown; a shorter
            // string throws ArgumentOutOfRangeException.
            var EventTimeStr = obj; //2022-04-20 08:42:18.952
            // The same day folder name is used under both the mseed root and the text root.
            string subFloder = EventTimeStr.Substring(0, 4) + EventTimeStr.Substring(5, 2) + EventTimeStr.Substring(8, 2);//20220420
            string dataFilePath = GlobalConfig.ProjectConfig.MseedFilePath + "\\" + subFloder + "\\";
            // The name takes year, month and day, the three characters from index 10 (which span
            // the separator and the hour), the minutes at index 14 and the seconds at 17, then
            // '.01' and GlobalConfig.DataTypeString; milliseconds are dropped.
            string dataFileName = "HA." + EventTimeStr.Substring(0, 4) + EventTimeStr.Substring(5, 2) + EventTimeStr.Substring(8, 2)+ EventTimeStr.Substring(10, 3)//HA.20220420 08:42:18.952 1min
                                + EventTimeStr.Substring(14, 2) + EventTimeStr.Substring(17, 2) +".01" + GlobalConfig.DataTypeString;
            string mseedStr = ".mseed";
            // The text copy sits in the matching day folder under TxtFilePath, named after the
            // mseed base name plus .txt, so a later request for the same time reuses it.
            string asciiSavePath = GlobalConfig.ProjectConfig.TxtFilePath + "\\" + subFloder + "\\" + dataFileName + ".txt";
            // Both day folders are created up front so the download and the converter can write
            // into them without further checks.
            if (!Directory.Exists(dataFilePath))
            {
                Directory.CreateDirectory(dataFilePath);
            }
            if (!Directory.Exists(Path.GetDirectoryName(asciiSavePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(asciiSavePath));
            }
            // Missing mseed: the work goes to the shared task queue so the download runs there; an
            // existing file is handled inline.
            if (!File.Exists(dataFilePath + dataFileName + mseedStr))//"HA.20220420084701.01.SHZ.mseed"
            {//任务队列
                TaskData td = new TaskData();
                td.EventTimeStr = EventTimeStr;
                td.Tasks = (new Task(() =>
                {//Action
                    // A result of -1 or lower from Download skips the conversion. The callback
                    // still runs and then leaves the charts as they are when no .txt exists.
                    var res = new DownloadWavedata().Download(EventTimeStr, dataFilePath, dataFileName + mseedStr, GlobalConfig.UseWaveDataTable);
                    if (res > -1)
                    {//下载下来还要确软件调用软件将数据转为ascii码
                        // Conversion runs inside the same queued action, so the callback sees the
                        // text file only after mseed2ascii has exited.
                        MSeed2Asc(dataFilePath + dataFileName + mseedStr, asciiSavePath);
                    }
                }));
                td.CallBack = new Action<string>((res) =>
                {
                    if (!File.Exists(asciiSavePath)) return;
                    // Parsing and chart rebuilding are marshalled to the dispatcher, so smList,
                    // CurPoints and the chart change only on the UI thread.
                    _dispatcher.Invoke(() =>
                    {
                        UpdateWavesFromTxt(asciiSavePath);
                        // Must equal the number of series UpdateChart creates, three per station,
                        // because the feed indexes series and rows up to it; four stations give
                        // 12.
                        _channelCount = smList.Count * 3;
                        // UpdateChart must run before UpdateChartData: the series collection it
                        // creates is what the samples are added to.
                        UpdateChart();
                        UpdateChartData();
                    }
                        );
                });
                TaskQueue.Instance.AddTaskAndRuning(td);
            }
            else
            {
                // Existing mseed: convert only when no text copy exists; this runs on the calling
                // thread and waits for the converter to exit.
                if (!File.Exists(asciiSavePath))
                {
                    MSeed2Asc(dataFilePath + dataFileName + mseedStr, asciiSavePath);
                }
                _dispatcher.Invoke(() =>
                    {
                        UpdateWavesFromTxt(asciiSavePath);
                        _channelCount = smList.Count * 3;
                        UpdateChart();
                        UpdateChartData();
                    }
                      );
            }
        }

        /// <summary>
        /// Rebuilds LChartALL's axes and series for the stations in smList, replacing those
        /// InitData made from the configuration dictionary; each Y axis gets black labels, lines
        /// and title, with title shadows made transparent against the white plot.
        /// </summary>
        private void UpdateChart()
        {
            LChartALL.ViewXY.YAxes = new AxisYCollection();
            LChartALL.ViewXY.YAxes.Clear();
            LChartALL.ViewXY.YAxes.AddRange(_wavesModel.CreateYAxisPingPu(smList, LChartALL));
            for (int i = 0; i < LChartALL.ViewXY.YAxes.Count; i++)
            {
                LChartALL.ViewXY.YAxes[i].LabelsColor = Colors.Black;
                LChartALL.ViewXY.YAxes[i].AxisColor = Colors.Black;
                LChartALL.ViewXY.YAxes[i].GridStripColor = Colors.Black;
                LChartALL.ViewXY.YAxes[i].Title.Color = Colors.Black;

                LChartALL.ViewXY.YAxes[i].Title.Shadow.DropColor = Colors.Transparent;

                LChartALL.ViewXY.YAxes[i].Title.Shadow.ContrastColor = Colors.Transparent;
            }
            //AxisX
            LChartALL.ViewXY.XAxes = new AxisXCollection();
            // Integer division: 30000 points at 500 Hz gives a 60-second axis, and fewer than 500
            // points gives 0.
            LChartALL.ViewXY.XAxes.Add(_wavesModel.GetAxisX(CurPoints / Sampling));
            LChartALL.ViewXY.XAxes[0].LabelsColor = Colors.Black;
            //SampleDataSeries
            LChartALL.ViewXY.SampleDataSeries = new SampleDataSeriesCollection();
            // Series are bound to the new X axis and Y axes, so they must be rebuilt whenever the
            // axes are.
            LChartALL.ViewXY.SampleDataSeries.AddRange(_wavesModel.GetSampleDataSeriesPingPu(smList, LChartALL, LChartALL.ViewXY.XAxes[0], LChartALL.ViewXY.YAxes, _samplingFrequency));
        }
        /// <summary>
        /// Flattens smList into rows: station i fills rows 3i (Z), 3i+1 (N) and 3i+2 (E); with two
        /// stations the rows are Z0, N0, E0, Z1, N1, E1.
        /// </summary>
        private void UpdateChartData()
        {
            int channelCount = smList.Count * 3;
            double[][] samples = new double[channelCount][];
            try
            {
                for (int i = 0; i < smList.Count; i++)
                {
                    // ToArray copies each list, so later changes to the station lists do not reach
                    // arrays already handed to the chart.
                    samples[i * 3] = smList[i].dz.ToArray();
                    samples[i * 3 + 1] = smList[i].dn.ToArray();
                    samples[i * 3 + 2] = smList[i].de.ToArray();
                }
                // ContextIdle runs the feed below input and render priority; Invoke still blocks
                // until it has run.
                _dispatcher.Invoke(_chartUpdate, DispatcherPriority.ContextIdle, new object[] { samples });

            }
            catch (Exception ex)
            {
                throw ex;
            }
            
            
        }
        /// <summary>
        /// 读取ASCII码方式，单行数据连续存储，分别要垂直、水平偏移量，即通道编号,-9,-13
        /// </summary>
        public  void UpdateWavesFromTxt(string fn)
        {
            string s;
            // Replaced before reading, so an empty file leaves it empty and UpdateChart then
            // builds no station axes or series.
            smList = new List<StationModel>();
            using (StreamReader sr = new StreamReader(fn))
            {
                s = sr.ReadToEnd();
            }
            if (s.Length>0)
            {
                // Lines are split on '\n' only; data lines are trimmed before parsing, which
                // removes a trailing '\r'.
                string[] strArr = s.Trim().Split('\n');
                List<string> strList = strArr.ToList();
                int lineCount = strList.Count;
                // The first line is a channel header: its first comma field holds the station name
                // at characters 14 to 16, and the second field starts with the sample count, which
                // becomes CurPoints for the whole file.
                string[] firstLine = strArr[0].Trim().Split(',');
                string stationName = firstLine[0].Substring(14, 3);
                CurPoints = int.Parse(firstLine[1].Trim().Split(' ')[0]);
                // Selects the list that following data lines go to: 0 for dz, 1 for dn, 2 for de;
                // it starts at 0 because the loop begins after the first header.
                int _k = 0;
                StationModel sm = new StationModel();
                sm.Name = stationName;
                sm.dz = new List<double>();
                sm.dn = new List<double>();
                sm.de = new List<double>();
                for (int i = 1;i<strArr.Length; i++)
                {
                    string line = strArr[i].Trim();
                    // Any line containing 'HA' counts as a header; its channel code is characters
                    // 21 to 23 of the first field.
                    if (strArr[i].Contains("HA"))
                    {
                        string[] strs = strArr[i].Split(',');
                        string chan = strs[0].Substring(21, 3);
                        // An SHZ header closes the current station and starts a new one, so each
                        // station's block must begin with its Z channel for stations to be
                        // separated as intended.
                        if (chan == "SHZ")//遇到 SHZ 切换
                        {
                            smList.Add(sm);
                            sm = new StationModel();
                            sm.Name = strs[0].Substring(14, 3); ;
                            _k = 0;
                        }
                        else if (chan == "SHN")
                        {
                            _k = 1;
                        }
                        else
                        {
                            // Any code other than SHZ or SHN is routed to the E list.
                            _k = 2;
                        }
                        continue;
                    }
                    switch (_k)
                    {
                        case 0:
                            // double.Parse uses the current culture, and one non-numeric data line
                            // throws and aborts the whole read.
                            sm.dz.Add(double.Parse(line));
                            break;
                        case 1:
                            sm.dn.Add(double.Parse(line));
                            break;
                        case 2:
                            sm.de.Add(double.Parse(line));
                            break;
                    }
                }
                // The last station has no following SHZ header, so it is added here.
                smList.Add(sm);
                // Stations end up in the opposite order to the file: the first station read
                // becomes the last three rows of the chart.
                smList.Reverse();
            }
        }

        /// <summary>
        /// 应用打开 mseed2ascii 执行文件将单个数据文件转化为 Ascii 码txt文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="savePath"></param>
        public void MSeed2Asc(string filePath, string savePath)
        {
            // Runs mseed2ascii.exe with the quoted input path and '-o' plus the quoted output
            // path, hidden, and blocks until it exits; the exit code is not checked, so callers
            // test for the output file.
            using (Process process = new Process())
            {
                process.StartInfo.FileName = "mseed2ascii.exe";
                process.StartInfo.Arguments = "\"" + filePath + "\" -o \"" + savePath + "\"";
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                process.WaitForExit();
            }
        }
        /// <summary>
        /// 选中波形处理
        /// </summary>
        /// <param name="obj"></param>
        private void SelectEvent(object obj)
        {
        }

        /// <summary>
        /// 程序后台释放内存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplicationClosingDispose(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // When IsRunning, only Stop is called; otherwise LChartALL is disposed and set to
            // null.
            if (IsRunning)
            {
                Stop();
            }
            else
            {
                if (LChartALL != null)
                {
                    LChartALL.Dispose();
                    LChartALL = null;
                }
            }
        }

        /// <summary>
        /// 界面销毁的清除动作
        /// </summary>
        public void Dispose()
        {
            // Removing the chart from the grid detaches it from the visual tree before disposal;
            // gridChart must already have been created by one of the CreateGridChart methods.
            gridChart.Children.Clear();
            if (LChartALL != null)
            {
                LChartALL.Dispose();
                LChartALL = null;
            }
        }

        public void SetWavesCombination()
        {
            // Matches the enum member names that the constructor turned into ShareProperty names;
            // any other name changes nothing.
            switch (WavesCombination.Name)
            {
                case "平铺":
                    LChartCount = 1;
                    CreateGridChartPingPu();
                    break;
                case "叠加":
                    LChartCount = 1;
                    CreateGridChartDieJia();
                    break;
                case "分类":
                    // Split layout uses three controls, and LChartCount records that count.
                    LChartCount = 3;
                    CreateGridChartFenLei();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 创建波形显示控件,平铺
        /// </summary>
        public void CreateGridChartPingPu()
        {
            // Disposing first releases the previous chart before a new one replaces it.
            if (LChartALL != null)
            {
                LChartALL.Dispose();
                LChartALL = null;
            }
            LChartALL = new LightningChart();
            LChartALL.Title.Visible = false;
            // Stacked Y axes with no gap give each channel its own band, one above the other.
            LChartALL.ViewXY.AxisLayout.YAxesLayout = YAxesLayout.Stacked;
            LChartALL.ViewXY.AxisLayout.SegmentsGap = 0;
            // Panning works in both directions while the mouse wheel zooms only along time.
            LChartALL.ViewXY.ZoomPanOptions.PanDirection = PanDirection.Both;
            LChartALL.ViewXY.ZoomPanOptions.WheelZooming = WheelZooming.Horizontal;

            LChartALL.ViewXY.GraphBackground.Color = Colors.White;
            LChartALL.ViewXY.GraphBackground.GradientFill = GradientFill.Solid;
            LChartALL.ViewXY.GraphBackground.GradientColor = Colors.White;

            LChartALL.ChartBackground.GradientFill = GradientFill.Solid;
            // A fully transparent chart background lets the page show around the white plot area.
            LChartALL.ChartBackground.Color = Color.FromArgb(0, 0, 0, 0);

            GridChart = new Grid();
            GridChart.ColumnDefinitions.Add(new ColumnDefinition());
            GridChart.Name = "chartGrid";

            GridChart.Children.Add(LChartALL);
            // Assigning ChildContent last notifies the view only once the grid is complete.
            ChildContent = GridChart;
        }
        /// <summary>
        /// 创建波形显示控件,叠加
        /// </summary>
        public void CreateGridChartDieJia()
        {
            // Same replacement steps as the tiled version but with default styling and a visible
            // title.
            if (LChartALL != null)
            {
                LChartALL.Dispose();
                LChartALL = null;
            }
            LChartALL = new LightningChart();
            LChartALL.Title.Text = "叠加";
            GridChart = new Grid();
            GridChart.ColumnDefinitions.Add(new ColumnDefinition());
            GridChart.Name = "chartGrid";

            GridChart.Children.Add(LChartALL);
            ChildContent = GridChart;
        }
        /// <summary>
        /// 创建波形显示控件,Z一个，EN一个
        /// </summary>
        public void CreateGridChartFenLei()
        {
            // Creates the Z, E and N charts in columns 0, 1 and 2; LChartALL is neither disposed
            // nor replaced, so InitData, UpdateChart and the feed keep using it.
            LChartZ = new LightningChart();
            LChartZ.Title.Text = "Z";
            LChartZ.SetValue(Grid.ColumnProperty, 0);

            LChartE = new LightningChart();
            LChartE.Title.Text = "E";
            LChartE.SetValue(Grid.ColumnProperty, 1);

            LChartN = new LightningChart();
            LChartN.Title.Text = "N";
            LChartN.SetValue(Grid.ColumnProperty, 2);


            GridChart = new Grid();
            GridChart.ColumnDefinitions.Add(new ColumnDefinition());
            GridChart.ColumnDefinitions.Add(new ColumnDefinition());
            GridChart.ColumnDefinitions.Add(new ColumnDefinition());
            GridChart.Name = "chartGrid";
            GridChart.Children.Add(LChartZ);
            GridChart.Children.Add(LChartE);
            GridChart.Children.Add(LChartN);
            ChildContent = GridChart;

        }
        /// <summary>
        /// Sizes the tiled chart from GlobalConfig.ProjectConfig.StationDic before any file is
        /// read, with UpdateChart's styling plus a 12-point Calibri axis title.
        /// </summary>
        private void InitData()
        {
            //YAxis
            LChartALL.ViewXY.YAxes = new AxisYCollection();
            LChartALL.ViewXY.YAxes.Clear();
            LChartALL.ViewXY.YAxes.AddRange(_wavesModel.CreateYAxisPingPu(GlobalConfig.ProjectConfig.StationDic, LChartALL));
            for (int i = 0; i < LChartALL.ViewXY.YAxes.Count; i++)
            {
                LChartALL.ViewXY.YAxes[i].LabelsColor = Colors.Black;
                LChartALL.ViewXY.YAxes[i].AxisColor = Colors.Black;
                LChartALL.ViewXY.YAxes[i].GridStripColor = Colors.Black;
                LChartALL.ViewXY.YAxes[i].Title.Color = Colors.Black;

                LChartALL.ViewXY.YAxes[i].Title.Shadow.DropColor = Colors.Transparent;

                LChartALL.ViewXY.YAxes[i].Title.Shadow.ContrastColor = Colors.Transparent;

                LChartALL.ViewXY.YAxes[i].Title.Font = new WpfFont("Calibri", 12);
            }
            //AxisX
            LChartALL.ViewXY.XAxes = new AxisXCollection();
            // Called from the constructor while CurPoints is 0, so the axis length is 0 / Sampling
            // = 0.
            LChartALL.ViewXY.XAxes.Add(_wavesModel.GetAxisX(CurPoints/Sampling));
            LChartALL.ViewXY.XAxes[0].LabelsColor = Colors.Black;
            //SampleDataSeries
            LChartALL.ViewXY.SampleDataSeries = new SampleDataSeriesCollection();
            LChartALL.ViewXY.SampleDataSeries.AddRange(_wavesModel.GetSampleDataSeriesPingPu(GlobalConfig.ProjectConfig.StationDic, LChartALL, LChartALL.ViewXY.XAxes[0], LChartALL.ViewXY.YAxes, _samplingFrequency));
        }
        /// <summary>
        /// 从线程中往图表中addsamples的代理，因为线程中不能直接用UI等去更新
        /// </summary>
        /// <param name="samples">samples</param>
        private delegate void ChartUpdateFromThreadHandler(double[][] samples);
        /// <summary>
        /// Signature used to marshal ShowWave onto the dispatcher with the event-time string.
        /// </summary>
        private delegate void HandleDataGeneratedDelegate(string eventTime);
        /// <summary>
        /// 平铺往图表,内存容器添加数据
        /// </summary>
        /// <param name="data"></param>
        private void FeedNewDataToChartPingPu(double[][] data)
        {
            // BeginUpdate and EndUpdate batch all series changes into one redraw.
            LChartALL.BeginUpdate();
            // data must hold at least _channelCount rows and the chart at least that many series,
            // or indexing throws.
            for (int i = 0; i < _channelCount; i++)
            {
                LChartALL.ViewXY.SampleDataSeries[i].AddSamples(data[i], true);
            }
            // Scrolls to the time of the samples counted so far: 1500 samples at 500 Hz gives 3 s.
            // Only ThreadLoop advances _samplesOutput, so the file path leaves this position
            // unchanged.
            _previousX = _samplesOutput / _samplingFrequency;
            LChartALL.ViewXY.XAxes[0].ScrollPosition = _previousX;
            LChartALL.EndUpdate();
        }


        private void ButtonStartStopMethod(object obj)
        {
        }

        /// <summary>
        /// Refits the Y axes each time the timer fires; FitY ignores its argument.
        /// </summary>
        private void _fitYTimer_Tick(object sender, EventArgs e)
        {
            FitY(null);
        }

        public void Start()
        {
            if (!IsRunning)
            {
            }
        }

        public void Stop()
        {
            if (IsRunning)
            {
            }
        }

        //定时读取台站数据更新图表
        private void ThreadLoop()
        {
            // Runs until _stop is set, waking every 500 ms.
            while (!_stop)
            {
                _now = DateTime.Now.Ticks;
                // Samples due since start: 2.4 s elapsed at 500 Hz gives 1200; with 1000 already
                // output, diff is 200 and only those are read.
                long samplesPerThisTime = (long)(TimeSpan.FromTicks(_now - _startTicks).TotalSeconds * _samplingFrequency);
                int diff = (int)(samplesPerThisTime - _samplesOutput);
                // Refreshed from the station worker on every pass, so the rows sent follow its
                // current station count.
                _channelCount = _stationWorker.StationCnt;

                if (diff > 0)
                {
                    double[][] samples = new double[_channelCount][];
                    for (int i = 0; i < _channelCount; i++)
                    {
                        samples[i] = new double[diff];
                        // Reader must return at least diff values for each station, or the copy
                        // below throws.
                        double[] stationData = _stationWorker.Reader(_stationWorker.Stations[i], diff);
                        for (int j = 0; j < diff; j++)
                        {
                            samples[i][j] = stationData[j];
                        }
                    }
                    // Advanced before the invoke so the feed's scroll position already includes
                    // this batch.
                    _samplesOutput += diff;
                    // Invoke blocks this thread until the UI has added the batch, so batches
                    // cannot queue up faster than they are drawn.
                    _dispatcher.Invoke(_chartUpdate, DispatcherPriority.ContextIdle, new object[] { samples });
                }
                Thread.Sleep(500);
            }
            // Clearing _thread makes IsRunning false once the loop has ended.
            _thread = null;
        }
        /// <summary>
        /// fit the y axis
        /// </summary>
        /// <param name="o"></param>
        private void FitY(object o)
        {
            // Raises any Y axis minimum below YMin (30000) to 30000 and any maximum below 35000 to
            // 35000, then calls Fit with 30000 and 35000 as its range arguments; an axis spanning
            // 0 to 1000 becomes 30000 to 35000 before fitting.
            if (LChartALL != null)
            {
                LChartALL.BeginUpdate();
                foreach (AxisY iAyAx in LChartALL.ViewXY.YAxes)
                {
                    if (iAyAx.Minimum < YMin) iAyAx.Minimum = YMin;
                    if (iAyAx.Maximum < 35000) iAyAx.Maximum = 35000;
                    bool f = false;
                    iAyAx.Fit(0, out f, true, false, YMin, 35000);
                }
                LChartALL.EndUpdate();
            }
        }
        public void ConvertWaves(object o)
        {
            Stopwatch sw = new Stopwatch();
            // Collects every .mseed file under a fixed folder, subfolders included; one task per
            // file launches the converter with output to TxtFilePath under the same base name plus
            // .txt.
            string[] _filenames = Directory.GetFiles(@"D:\BaiduNetdiskDownload\03\08\00", "*.mseed", SearchOption.AllDirectories);
            int tasknumber = 0;
            bool isAllCompleted = false;
            int taskCnt = _filenames.Length;
            Task[] tasks = new Task[taskCnt];
            sw.Start();
            foreach (string item in _filenames)
            {
                tasks[tasknumber] = Task.Factory.StartNew(() =>
                {
                    // Start is not followed by WaitForExit, so a task completes once its process
                    // has started, not when the conversion is done.
                    using (System.Diagnostics.Process p = new System.Diagnostics.Process())
                    {
                        string filename = System.IO.Path.GetFileNameWithoutExtension(item);
                        p.StartInfo.FileName = "mseed2ascii.exe";
                        p.StartInfo.Arguments = "\"" + item + "\" -o \"" + GlobalConfig.ProjectConfig.TxtFilePath + "\\" + filename + ".txt\"";
                        p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        p.Start();
                    }
                });
                tasknumber++;
            }
            // A monitor task polls every millisecond until every conversion task reports
            // completion, then stops the stopwatch; with no files it finishes on its first pass,
            // and ConvertWaves returns without waiting for it.
            Task task = Task.Factory.StartNew(() =>
            {
                while (!isAllCompleted)
                {
                    int completed = 0;
                    foreach (var runningTask in tasks)
                    {
                        if (runningTask.IsCompleted)
                        {
                            completed++;
                        }
                    }
                    if (completed >= taskCnt)
                    {
                        isAllCompleted = true;
                        sw.Stop();
                        TimeSpan timespan = sw.Elapsed;
                    }
                    Thread.Sleep(1);
                }
            });
        }
        public void ReadTxtData(object o)
        {
            //初始化
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Reads the same text file three times, passing 0, 1 and 2 for the channel models
            // named Z, E and N; this Z, E, N index order differs from the Z, N, E row order that
            // UpdateChartData builds.
            ChannelModel cmZ = new ChannelModel();
            cmZ.Name = "Z";
            cmZ.ReadDataFromTxt(GlobalConfig.ProjectConfig.TxtFilePath + "\\HA.N02-202203080000.txt", 0);
            ChannelModel cmE = new ChannelModel();
            cmE.Name = "E";
            cmE.ReadDataFromTxt(GlobalConfig.ProjectConfig.TxtFilePath + "\\HA.N02-202203080000.txt", 1);
            ChannelModel cmN = new ChannelModel();
            cmN.Name = "N";
            cmN.ReadDataFromTxt(GlobalConfig.ProjectConfig.TxtFilePath + "\\HA.N02-202203080000.txt", 2);
            sw.Stop();
            TimeSpan timespan = sw.Elapsed;
        }
    }
}
