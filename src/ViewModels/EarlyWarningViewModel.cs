/*
 * Backs a monitoring page that shows rolling chart series of event frequency, magnitude, energy
 * and dominant frequency, two event tables, and a 3D plan view whose X and Z axes span the
 * project's work area. The constructor resolves the UI dispatcher and attaches a trimming handler
 * to each series. It builds the 3D axes, lights and collections, then starts InitEventList on the
 * thread pool to fill labels, per-minute counts and the latest events. After that, Prism
 * event-aggregator messages append new points and table rows, and most handlers apply these
 * changes through a dispatcher because the bound collections belong to the UI thread. Selecting a
 * table row republishes it as SelectAlarmEventMessage, and CreateBackgroudByDwg turns a DWG
 * drawing into chart polylines and text annotations with coordinates divided by Scale.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Styles;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Helpers;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.Common.MessageEvents;
using Zenrozo.EWS.Client.IBLL;
using Zenrozo.EWS.Client.ILog;
using Zenrozo.EWS.Client.Models;
using Zenrozo.Microseismic.BaseLib;
using Zenrozo.Microseismic.BaseLib.Entitys;
using Zenrozo.Microseismic.BaseLib.Models;
using Unity;
using WW.Cad.IO;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;

namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    public class EarlyWarningViewModel : BindableBase
    {
        /// <summary>
        /// Resolved from the Unity container in the constructor. Every Invoke on it blocks the
        /// calling thread until the UI thread has run the delegate, which the loops below rely on
        /// when they read loop variables inside the delegate.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private IEventAggregator _ea;
        private readonly ILogHelper _logHelper;
        /// <summary>
        /// Number of points each chart series keeps and number of labels InitEventList builds; each
        /// NoisyCollectionChanged handler drops the oldest point once a series grows past it, and
        /// StatEventCount computes exactly this many per-minute counts.
        /// </summary>
        public const int TableShowCount = 21;
        public const int SelectTop = 100;
        private readonly ISearchMsEventBLL _searchMsEventBLL;
        int _runEventCnt = 0;
        public int RunEventCnt
        {
            get => _runEventCnt;
            set
            {
                SetProperty(ref _runEventCnt, value);
            }
        }
        private bool _isRunning;
        public bool IsRunning
        {
            get => _isRunning;
            set
            {
                SetProperty(ref _isRunning, value);
            }
        }
        private string _runningStr = "开始";
        public string RunningStr
        {
            get
            {
                return _runningStr;
            }
            set
            {
                SetProperty(ref _runningStr, value);
            }
        }
        private string _runSpan = "0小时0分0秒";
        public string RunSpan
        {
            get => _runSpan;
            set => SetProperty(ref _runSpan, value);
        }
        private int _runInt = 0;
        /// <summary>
        /// Converts a count of seconds into the hours, minutes and seconds text of RunSpan.
        /// </summary>
        public int RunInt
        {
            get => _runInt;
            set
            {
                _runInt = value;
                // h is a double, so the next two lines also divide in floating point before Floor.
                // Example: 3725 gives h = 1, m = Floor(125 / 60) = 2, s = 125 % 60 = 5, so RunSpan
                // becomes "1小时2分5秒".
                double h = Math.Floor((double)_runInt / 3600);
                double m = Math.Floor((_runInt - (h * 3600)) / 60);
                double s = Math.Floor((_runInt - (h * 3600)) % 60);
                RunSpan = h + "小时" + m + "分" + s + "秒";
            }
        }

        public int PreSelectCnt = 20;
        int eventFrequencyCount = 0;
        
        public int EventFrequencyCount
        {
            get { return eventFrequencyCount; }
            set => SetProperty(ref eventFrequencyCount, value);
        }
        public double LastAlarmEventML { get => lastAlarmEventML; set => SetProperty(ref lastAlarmEventML, value); }
        double lastAlarmEventML = 0;
        public double LastAlarmEventEnergy { get => lastAlarmEventEnergy; set => SetProperty(ref lastAlarmEventEnergy, value); }
        double lastAlarmEventEnergy = 0;
        int lastAlarmEventDominFreq = 0;
        public int LastAlarmEventDominFreq { get => lastAlarmEventDominFreq; set => SetProperty(ref lastAlarmEventDominFreq, value); }


        /// <summary>
        /// Starting axis maxima, used until QueryEvent sets EnergyMaxY and StatEventCount or the
        /// frequency handler sets EventFreMaxY.
        /// </summary>
        int energyMaxY = 2000;
        public int EnergyMaxY { get => energyMaxY; set => SetProperty(ref energyMaxY, value); }
        int eventFreMaxY = 20;
        public int EventFreMaxY { get => eventFreMaxY; set => SetProperty(ref eventFreMaxY, value); }

        /// <summary>
        /// One point per minute; each value is an event count that StatEventCount or
        /// UpdateEventFrequencyEvent supplies, and its labels are the HH:mm strings in
        /// EventFreLabels.
        /// </summary>
        public ChartValues<ObservableValue> ListEventFre { get; set; }

        ObservableCollection<string> _eventFreLabels;
        public ObservableCollection<string> EventFreLabels
        {
            get => _eventFreLabels;
            set => SetProperty(ref _eventFreLabels, value);
        }
        public ChartValues<ObservableValue> ListDominantFreq { get; set; }

        ObservableCollection<string> _eventMLLabels;
        public ObservableCollection<string> EventMLLabels
        {
            get => _eventMLLabels;
            set => SetProperty(ref _eventMLLabels, value);
        }
        ObservableCollection<string> _eventDominantFreqLabels;
        public ObservableCollection<string> EventDominantFreqLabels
        {
            get => _eventDominantFreqLabels;
            set => SetProperty(ref _eventDominantFreqLabels, value);
        }
        public ChartValues<ObservableValue> ListEnergy { get; set; }
        ObservableCollection<string> _eventEnergyLabels;
        public ObservableCollection<string> EventEnergyLabels
        {
            get => _eventEnergyLabels;
            set => SetProperty(ref _eventEnergyLabels, value);
        }
        public ChartValues<ObservableValue> ListML { get; set; }
        public ChartValues<ObservableValue> ListStress { get; set; }
        ObservableCollection<string> _eventStressLabels;
        public ObservableCollection<string> EventStressLabels
        {
            get => _eventStressLabels;
            set => SetProperty(ref _eventStressLabels, value);
        }
        public List<MmEventEntity> SelectEvents { get; set; }
        private ChartValues<double> cv1 = new ChartValues<double>();
        Random ran = new Random();
        List<Task> taskList = new List<Task>();
        /// <summary>
        /// The order matters: each series gets its trimming handler before anything is added, so
        /// the size limit holds from the first point, and InitEventList starts only after every
        /// collection it writes to exists.
        /// </summary>
        public EarlyWarningViewModel(IUnityContainer unityContainer, IEventAggregator ea,ISearchMsEventBLL searchMsEventBLL, ILogHelper logHelper)
        {
            // A Dispatcher must be registered in the container, or Resolve fails and the view
            // model cannot be built.
            _dispatcher = unityContainer.Resolve<Dispatcher>();
            _ea = ea;
            _logHelper = logHelper;
            _searchMsEventBLL = searchMsEventBLL;
            this.ListEventFre = new ChartValues<ObservableValue>();
            ListEventFre.NoisyCollectionChanged += EventFre_NoisyCollectionChanged;
            EventFreLabels = new ObservableCollection<string>();
            ListDominantFreq = new ChartValues<ObservableValue>();
            ListDominantFreq.NoisyCollectionChanged += DominantFreq_NoisyCollectionChanged;
            EventDominantFreqLabels = new ObservableCollection<string>();
            ListML = new ChartValues<ObservableValue>();
            ListML.NoisyCollectionChanged += MLS_NoisyCollectionChanged;
            EventMLLabels = new ObservableCollection<string>();
            ListEnergy = new ChartValues<ObservableValue>();
            ListEnergy.NoisyCollectionChanged += ListEnergy_NoisyCollectionChanged;
            EventEnergyLabels = new ObservableCollection<string>();
            ListStress = new ChartValues<ObservableValue>();
            ListStress.NoisyCollectionChanged += Stress_NoisyCollectionChanged;
            EventStressLabels = new ObservableCollection<string>();
            this.CadFilePath = GlobalConfig.ProjectConfig.CadFileName;

            // ChartBackGround already exists here because its field initializer runs before the
            // constructor body.
            ChartBackGround.GradientFill = GradientFill.Solid;
            ChartBackGround.GradientColor = System.Windows.Media.Colors.White;
            ChartTitle = new ChartTitle() { Text = "平面视图" };
            //底面墙
            _bottomWall = new WallXZ();
            _bottomWall.Material = new Material3D() { DiffuseColor = System.Windows.Media.Color.FromArgb(0, 248, 248, 255) };
            _bottomWall.SetGridStripColor1(System.Windows.Media.Color.FromArgb(0, 248, 248, 255));
            _bottomWall.SetGridStripColor2(System.Windows.Media.Color.FromArgb(0, 248, 248, 255));
            //添加光源
            Lights = View3DBase.CreateDefaultLights();
            // Indexes the second default light, so CreateDefaultLights must return at least two.
            // The light sits at half the E and N extents with a height of 100.
            Lights[1].Location.SetValues(
                (GlobalConfig.ProjectConfig.WorkArea.EMax - GlobalConfig.ProjectConfig.WorkArea.EMin) / 2,100,
                (GlobalConfig.ProjectConfig.WorkArea.NMax - GlobalConfig.ProjectConfig.WorkArea.NMin) / 2
                );
            //设置坐标轴
            AxisXPri3D = new AxisX3D()
            {
                Maximum = GlobalConfig.ProjectConfig.WorkArea.EMax / Scale,
                Minimum = GlobalConfig.ProjectConfig.WorkArea.EMin / Scale,
                Title =
                {
                    Text = "横轴",
                    Visible = false
                },
                LabelsColor = System.Windows.Media.Colors.Black,
                LabelsNumberFormat = "00000000",
                AutoFormatLabels = false,
                Orientation = PlaneXAxis3D.XZ,
                Location = AxisXLocation3D.TopFront
            };
            // The vertical axis is hidden and fixed at 0 to 30; CAD layer heights are placed on
            // this axis.
            AxisYPri3D = new AxisY3D() { Maximum = 30, Minimum = 0, Visible = false };
            AxisZPri3D = new AxisZ3D()
            {
                Maximum = GlobalConfig.ProjectConfig.WorkArea.NMax / Scale,
                Minimum = GlobalConfig.ProjectConfig.WorkArea.NMin / Scale,
                Title =
                {
                    Text = "纵轴",
                    Visible = false
                },
                LabelsColor = System.Windows.Media.Colors.Black,
                LabelsNumberFormat = "0000000",
                AutoFormatLabels = false,
                Orientation = PlaneZAxis3D.XZ,
                Location = AxisZLocation3D.TopRight
            };
            ChartPointLineCollection = new PointLineSeries3DCollection();
            ChartAnnotationCollection = new Annotation3DCollection();

            _ea = ea;
            _searchMsEventBLL = searchMsEventBLL;
            ShowEvents = new ObservableCollection<MmEventEntity>();
            // Initial loading runs on the thread pool and changes the bound collections through
            // the dispatcher; a failure is logged.
            Task.Run(async () =>
            {
                await InitEventList();
            }).ContinueWith(t => _logHelper.Error(this, "初始化，" + t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            //时间刷新事件
            _ea.GetEvent<UpdateEventFrequencyEvent>().Subscribe(u =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ((NoisyCollection<ObservableValue>)ListEventFre).Add(new ObservableValue(u));
                    EventFrequencyCount = u;
                    if (EventFreLabels.Count >= TableShowCount)
                    {
                        EventFreLabels.RemoveAt(0);
                    }
                    EventFreLabels.Add(DateTime.Now.ToString("HH:mm"));
                    // The maximum of the visible counts plus 4, cut to an int; for example, a
                    // maximum count of 7 gives an axis top of 11.
                    EventFreMaxY = (int)ListEventFre.Max(le => le.Value) + 4;

                });

            });
            //刷新能量、震级统计数据
            _ea.GetEvent<UpdateLastAlarmEvent>().Subscribe(u =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LastAlarmEventEnergy = u.Energy;
                    ((NoisyCollection<ObservableValue>)ListEnergy).Add(new ObservableValue(u.Energy));
                    LastAlarmEventML = u.ML;
                    ((NoisyCollection<ObservableValue>)ListML).Add(new ObservableValue(u.ML));
                });
            });
            //刷新主频统计
            _ea.GetEvent<UpdateEventDominFreqMessage>().Subscribe(u =>
         {
             LastAlarmEventDominFreq = u;
             ((NoisyCollection<ObservableValue>)ListDominantFreq).Add(new ObservableValue(u));
         });
            _ea.GetEvent<StartRunMonitorMessage>().Subscribe(() =>
            {


            });



            // Outside design mode, received events older than GlobalData.EventShowTimeout seconds
            // are pruned before the new one is inserted, so the newly arrived event is never
            // checked against the timeout.
            _ea.GetEvent<UpdateReceivedEventMessage>().Subscribe(gier =>
            {
                if (!GlobalConfig.IsDesign)
                {
                    // The snapshot is taken on the publishing thread. EventTime is a string, and
                    // DateTime.Parse throws FormatException for text it cannot parse; for example,
                    // with a timeout of 30, an event from 31 s ago is selected.
                    var timeoutReceivedEvents = ReceviedEvents.Where(re => (DateTime.Now - DateTime.Parse(re.EventTime)).TotalSeconds >= GlobalData.EventShowTimeout).ToArray();
                    _dispatcher.Invoke(() => {
                        if (timeoutReceivedEvents.Length > 0)
                        {
                            // Removal is by reference. An element that another call has already
                            // removed is ignored, because Remove then returns false.
                            for (int t = timeoutReceivedEvents.Length - 1; t >= 0; t--)
                            {
                                GridItemEventResult giev = timeoutReceivedEvents[t];
                                ReceviedEvents.Remove(giev);

                            }
                        }
                    });
                }
                _dispatcher.Invoke(() =>
                {
                    // Inserting at index 0 keeps the newest event at the top of the table.
                    ReceviedEvents.Insert(0, gier);
                });

            });
            _ea.GetEvent<UpdateAlarmEventMessage>().Subscribe(gier =>
            {
                if (!GlobalConfig.IsDesign)
                {
                    // Alarm events use a minute-based limit converted to seconds, so
                    // DataCacheTimeLenMins = 5 prunes rows older than 300 s.
                    var timeoutAlarmEvents = AlarmEvents.Where(re => (DateTime.Now - DateTime.Parse(re.EventTime)).TotalSeconds >= GlobalConfig.DataCacheTimeLenMins * 60).ToArray();
                    _dispatcher.Invoke(() => {
                        if (timeoutAlarmEvents.Length > 0)
                        {
                            for (int t = timeoutAlarmEvents.Length - 1; t >= 0; t--)
                            {
                                GridItemEventResult giev = timeoutAlarmEvents[t];
                                AlarmEvents.Remove(giev);

                            }
                        }
                    });
                }
                _dispatcher.Invoke(() =>
                {
                    AlarmEvents.Insert(0, gier);
                });
            });
        }



        /// <summary>
        /// RemoveAt raises NoisyCollectionChanged again, but the count is then exactly
        /// TableShowCount, so the nested call removes nothing; one removal per add keeps the series
        /// at 21 points. The four handlers below apply the same rule.
        /// </summary>
        private void ListEnergy_NoisyCollectionChanged(IEnumerable<ObservableValue> oldItems, IEnumerable<ObservableValue> newItems)
        {
            if (ListEnergy.Count > TableShowCount)
            {
                ListEnergy.RemoveAt(0);
            }
        }
        private void EventFre_NoisyCollectionChanged(IEnumerable<ObservableValue> oldItems, IEnumerable<ObservableValue> newItems)
        {
            if (ListEventFre.Count > TableShowCount)
            {
                ListEventFre.RemoveAt(0);
            }
        }
        private void Stress_NoisyCollectionChanged(IEnumerable<ObservableValue> oldItems, IEnumerable<ObservableValue> newItems)
        {
            if (ListStress.Count > TableShowCount)
            {
                ListStress.RemoveAt(0);
            }
        }
        private void MLS_NoisyCollectionChanged(IEnumerable<ObservableValue> oldItems, IEnumerable<ObservableValue> newItems)
        {
            if (ListML.Count > TableShowCount)
            {
                ListML.RemoveAt(0);
            }
        }
        private void DominantFreq_NoisyCollectionChanged(IEnumerable<ObservableValue> oldItems, IEnumerable<ObservableValue> newItems)
        {
            if (ListDominantFreq.Count > TableShowCount)
            {
                ListDominantFreq.RemoveAt(0);
            }
        }

        /// <summary>
        /// Fills the labels on the UI thread, then the frequency series, then the per-event series,
        /// one after another.
        /// </summary>
        private async Task InitEventList()//初始化事件列表显示
        {
            // The window starts TableShowCount minutes back, so the one-minute labels end at the present
            // minute. In design mode it starts at the fixed DStartTime instead.
            var st = DateTime.Now.AddMinutes(-TableShowCount);
            if (GlobalConfig.IsDesign)
            {
                st = GlobalConfig.DStartTime;
            }
            _dispatcher.Invoke(() =>
            {
                for (int i = 0; i <= TableShowCount - 1; i++)
                {
                    // Example: at 10:30:40, st is 10:09:40, so the labels run from 10:09 to 10:29.
                    var time = st.AddMinutes(i);
                    string timeStr = time.ToString("HH:mm");
                    EventFreLabels.Add(timeStr);
                    // The magnitude, energy and dominant-frequency charts have no time axis, so
                    // their labels are simply the indices 0 to 20.
                    this.EventMLLabels.Add(i.ToString());
                    this.EventEnergyLabels.Add(i.ToString());
                    this.EventDominantFreqLabels.Add(i.ToString());
                }
            });

            await StatEventCount();
            await QueryEvent();
        }
        /// <summary>
        /// Each of the 21 iterations asks for the event count in the hour that ends at st, then
        /// moves st on by one minute. The awaits run in sequence, so this makes 21 queries one
        /// after another.
        /// </summary>
        private async Task StatEventCount()
      {
            DateTime st = DateTime.Now.AddMinutes(-TableShowCount);
            if (GlobalConfig.IsDesign)
            {
                st = GlobalConfig.DStartTime;
            }
            for (int i = 0; i < TableShowCount; i++)
            {
                int statCount = await _searchMsEventBLL.StatEventCountAsync(st.AddSeconds(-3600), st);
                // statCount is declared inside the loop, and Invoke is synchronous, so each point
                // gets the value of its own iteration.
                _dispatcher.Invoke(() => ListEventFre.Add(new ObservableValue(statCount)));
                st = st.AddMinutes(1);
            }
            // The loop has just added 21 points, so Max never sees an empty series here.
            _dispatcher.Invoke(() => EventFreMaxY = (int)ListEventFre.Max(le => le.Value) + 4);
        }
        /// <summary>
        /// Loads the last TableShowCount events, sorts them by ascending EventID so points are
        /// appended in that order, then downloads data and plots magnitude and energy for each
        /// event in turn.
        /// </summary>
        private async Task QueryEvent()
        {
            List<GridItemEventResult> giers = _searchMsEventBLL.GetLastTopEvents(TableShowCount);
            giers.Sort((f, s) => f.EventID.CompareTo(s.EventID));
            // Passed to DownloadJsonDataAsync. When it is called, it looks up the dominant
            // frequency by the event's time string and appends it on the UI thread.
            Action<GridItemEventResult> callback = s =>
            {
                int p = GlobalData.GetDominFreq(s.EventTime);
                _dispatcher.Invoke(() => ListDominantFreq.Add(new ObservableValue(p)));
            };
            for (int i = 0; i < giers.Count; i++)
            {
                giers[i].SetEnergy();
                // The target folder is MseedFilePath with a trailing backslash; each download is
                // awaited before its points are added.
                await _searchMsEventBLL.DownloadJsonDataAsync(giers[i], GlobalConfig.ProjectConfig.MseedFilePath+"\\", callback);
                // Invoke runs synchronously, so giers[i] is read with the current value of i
                // before the loop advances.
                _dispatcher.Invoke(() =>
                {
                    ListML.Add(new ObservableValue(giers[i].ML));
                    // Energy is derived from the magnitude by CalEnergy; for example, ML = -1
                    // gives 2291.
                    ListEnergy.Add(new ObservableValue(CalEnergy(giers[i].ML)));
                });
            }
            // The energy axis is rounded up to the next thousand, so 2291 becomes 3000. With no
            // event the axis keeps its starting maximum.
            _dispatcher.Invoke(() =>
            {
                if (ListEnergy.Count > 0) EnergyMaxY = (int)(Math.Ceiling(ListEnergy.Max(le => le.Value) / 1000) * 1000);
            });
        }

        /// <summary>
        /// Builds both file names from fixed character positions, so eventTimeStr must have at
        /// least 19 characters, or Substring throws ArgumentOutOfRangeException. Characters 0–3,
        /// 5–6 and 8–9 form the folder name; the file name adds characters 10–12, 14–15 and 17–18,
        /// then ".01" and DataTypeString.
        /// </summary>
        private void DownloadWaveDataTask(string eventTimeStr, string tableName)
        {
            string folderName = eventTimeStr.Substring(0, 4) +
                eventTimeStr.Substring(5, 2) +
                eventTimeStr.Substring(8, 2);
            string fileName = "HA." + eventTimeStr.Substring(0, 4) +
             eventTimeStr.Substring(5, 2) +
             eventTimeStr.Substring(8, 2) +
             eventTimeStr.Substring(10, 3) +
            eventTimeStr.Substring(14, 2) +
            eventTimeStr.Substring(17, 2) +
            ".01" + GlobalConfig.DataTypeString;
            // The waveform file goes under MseedFilePath and its text conversion under
            // TxtFilePath, both in the same per-folder subdirectory; the text file name is the
            // waveform base name plus ".txt".
            string filePath = GlobalConfig.ProjectConfig.MseedFilePath + "\\" + folderName + "\\";
            string txtPath = GlobalConfig.ProjectConfig.TxtFilePath + "\\" + folderName + "\\" + fileName + ".txt";
            // Downloads only when the .mseed file is missing, and converts only when the .txt file
            // is missing, so a repeated call with the same time string does no work once both
            // files exist.
            if (!File.Exists(filePath + fileName + ".mseed"))
            {
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                // The conversion below expects the download to have left the file at filePath +
                // fileName + ".mseed".
                _searchMsEventBLL.DownLoadWavedata(eventTimeStr,filePath,fileName,tableName);

                if (!File.Exists(txtPath))
                {
                    if (!Directory.Exists(Path.GetDirectoryName(txtPath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(txtPath));
                    }
                    var stopwatch = Stopwatch.StartNew();
                    stopwatch.Start();
                    MSeed2Asc(filePath + fileName + ".mseed", txtPath);
                    stopwatch.Stop();
                    TimeSpan elapsed = stopwatch.Elapsed;
                }

            }
            else
            {
                if (!File.Exists(txtPath))
                {
                    if (!Directory.Exists(Path.GetDirectoryName(txtPath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(txtPath));
                    }
                    MSeed2Asc(filePath + fileName + ".mseed", txtPath);
                }
            }
        }

        /// <summary>
        /// Runs the external mseed2ascii.exe with the input file and "-o" plus the output path,
        /// then blocks the calling thread until the process exits.
        /// </summary>
        public void MSeed2Asc(string filePath,string savePath)
        {
            using (Process txtProcess = new Process())
            {
                txtProcess.StartInfo.FileName = "mseed2ascii.exe";
                // Both paths are wrapped in quotes so that paths containing spaces reach the tool
                // as single arguments.
                txtProcess.StartInfo.Arguments = "\"" + filePath + "\" -o \"" + savePath + "\"";
                txtProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                txtProcess.Start();
                txtProcess.WaitForExit();
            }
        }
        public int GetDominFreq(string eventTime) => GlobalData.GetDominFreq(eventTime);

        /// <summary>
        /// For each of the first 21 events, from index 20 down to 0, counts the events that fall in
        /// the hour ending at that event's time (start excluded, end included), then appends the
        /// count and an HH:mm label. The list needs at least 21 items.
        /// </summary>
        public void StatEventFre(List<MmEvent> mmEvents)
        {
            for (int i = 20; i >= 0; i--)
            {
                int count = mmEvents.Count(mm => mm.EventTime > mmEvents[i].EventTime.AddHours(-1) && mm.EventTime <= mmEvents[i].EventTime);
                ((NoisyCollection<ObservableValue>)ListEventFre).Add(new ObservableValue(count));
                EventFreLabels.Add(mmEvents[i].EventTime.ToString("HH:mm"));
            }
        }
        public void AddEvent(MmEventEntity mmEvent)
        {

            ShowEvents.Add(mmEvent);

        }
        /// <summary>
        /// 计算能量
        /// </summary>
        /// <param name="ml">震级</param>
        /// <returns>能量</returns>
        public double CalEnergy(double ml)
        {
            double logEnergy = Math.Round(4.83 + 1.47 * ml, 4);
            logEnergy = Math.Round(Math.Pow(10, logEnergy), 0);
            return logEnergy;
        }
        int num = 1;
        /// <summary>
        /// num++ is a post-increment, so X takes the old value while the time uses the new one: the
        /// first call sets X = 1 and a time 2 minutes after the fixed base day.
        /// </summary>
        private void AddCom(object obj)
        {
            MmEventEntity mmEvent = new MmEventEntity();
            mmEvent.X = num++;
            mmEvent.Y = 0;
            mmEvent.EventTime = new DateTime(2022, 3, 9).AddMinutes(num);
            mmEvent.LocSta = 10;
            mmEvent.MLSta = 10;
            mmEvent.ML = -3;
            ((NoisyCollection<ObservableValue>)ListEventFre).Add(new ObservableValue(10));
            AddEvent(mmEvent);
        }
        #region 图表statr
        public string eventLayerName = "地震事件";
        public System.Windows.Media.Color eventLayerColor = Colors.Red;
        public System.Windows.Media.Color eventColor = Colors.Red;
        public System.Windows.Media.Color eventTextColor = Colors.Blue;
        public double eventLayerLineWeight = 1;
        public double eventTextSize = 12;
        public string cnstLTypeName = "地震事件2";

        private double _scale = 1;
        /// <summary>
        /// Divisor applied to work-area bounds when the axes are built, and to CAD vertex and text
        /// coordinates when the DWG is converted; it starts at 1.
        /// </summary>
        public double Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                SetProperty(ref _scale, value);
            }
        }

        private int _widthRS = 2000;
        public int WidthRS
        {
            get => _widthRS;
            set => SetProperty(ref _widthRS, value);
        }
        private int _heightRS = 700;
        public int HeightRS
        {
            get => _heightRS;
            set => SetProperty(ref _heightRS, value);
        }
        private int _depthRS = 2000;
        public int DepthRS
        {
            get => _depthRS;
            set => SetProperty(ref _depthRS, value);
        }
        private double _sideRotationRS = 0;
        public double SideRotationRS
        {
            get => _sideRotationRS;
            set => SetProperty(ref _sideRotationRS, value);
        }
        private double _horizontalRotationRS = 0;
        public double HorizontalRotationRS
        {
            get => _horizontalRotationRS;
            set => SetProperty(ref _horizontalRotationRS, value);
        }
        private double _verticalRotationRS = 90;
        public double VerticalRotationRS
        {
            get => _verticalRotationRS;
            set => SetProperty(ref _verticalRotationRS, value);
        }
        private double _distanceRS = 1300;
        public double DistanceRS
        {
            get => _distanceRS;
            set
            {
                SetProperty(ref _distanceRS, value);
            }
        }
        private bool _clipDispaly = true;
        public bool ClipDispaly
        {
            get => _clipDispaly;
            set
            {
                SetProperty(ref _clipDispaly, value);
            }
        }
        private WallXZ _bottomWall;
        public WallXZ BottomWall
        {
            get => _bottomWall;
            set => SetProperty(ref _bottomWall, value);
        }
        private AxisX3D _axisXPri3D;
        public AxisX3D AxisXPri3D
        {
            get => _axisXPri3D;
            set => SetProperty(ref _axisXPri3D, value);
        }
        private AxisY3D _axisYPri3D;
        public AxisY3D AxisYPri3D
        {
            get => _axisYPri3D;
            set => SetProperty(ref _axisYPri3D, value);
        }
        private AxisZ3D _axisZPri3D;
        public AxisZ3D AxisZPri3D
        {
            get => _axisZPri3D;
            set => SetProperty(ref _axisZPri3D, value);
        }
        private ProjectionType _projectionTypeRS = ProjectionType.Perspective;
        public ProjectionType ProjectionTypeRS
        {
            get => _projectionTypeRS;
            set => SetProperty(ref _projectionTypeRS, value);
        }
        private Fill _chartBackGround = new Fill();
        public Fill ChartBackGround
        {
            get => _chartBackGround;
            set => SetProperty(ref _chartBackGround, value);
        }
        #endregion 图表end

        #region 事件
        private ChartTitle _chartTitle;
        public ChartTitle ChartTitle
        {
            get => _chartTitle;
            set => SetProperty(ref _chartTitle, value);
        }
        /// <summary>
        /// Newest alarm first; the UpdateAlarmEventMessage handler inserts at index 0 and prunes
        /// old rows.
        /// </summary>
        private ObservableCollection<GridItemEventResult> _alarmEvents = new ObservableCollection<GridItemEventResult>();
        public ObservableCollection<GridItemEventResult> AlarmEvents
        {
            get => _alarmEvents;
            set
            {
                SetProperty(ref _alarmEvents, value);
            }
        }
        /// <summary>
        /// Newest received event first; the UpdateReceivedEventMessage handler inserts at index 0
        /// and prunes rows past the show timeout.
        /// </summary>
        private ObservableCollection<GridItemEventResult> _receviedEvents = new ObservableCollection<GridItemEventResult>();
        public ObservableCollection<GridItemEventResult> ReceviedEvents
        {
            get => _receviedEvents;
            set
            {
                SetProperty(ref _receviedEvents, value);
            }
        }
        private string _testText = "abc";

        public string TestText
        {
            get { return _testText; }
            set { SetProperty(ref _testText, value); }
        }
        ObservableCollection<MmEventEntity> _showEvents;

        private GridItemEventResult _selectedAlramEvent;
        /// <summary>
        /// Publishes SelectAlarmEventMessage on every non-null assignment, including one that sets
        /// the same item again; null clears the selection without publishing.
        /// </summary>
        public GridItemEventResult SelectedAlarmEvent
        {
            get => _selectedAlramEvent;
            set
            {
                SetProperty(ref _selectedAlramEvent, value);
                if (_selectedAlramEvent != null)
                {
                    _ea.GetEvent<SelectAlarmEventMessage>().Publish(_selectedAlramEvent);
                }
            }
        }
        private GridItemEventResult _selectedReceviedEvent;
        /// <summary>
        /// Received-event selections publish the same message type as alarm selections, so
        /// subscribers cannot tell which table a selection came from.
        /// </summary>
        public GridItemEventResult SelectedReceviedEvent
        {
            get => _selectedReceviedEvent;
            set
            {
                SetProperty(ref _selectedReceviedEvent, value);
                if (_selectedReceviedEvent != null)
                {
                    _ea.GetEvent<SelectAlarmEventMessage>().Publish(_selectedReceviedEvent);
                }
            }
        }

        #endregion

        /// <summary>
        /// The setter raises no PropertyChanged, so a bound view keeps showing the old instance
        /// after a replacement; AddEvent appends to whichever instance is current.
        /// </summary>
        public ObservableCollection<MmEventEntity> ShowEvents
        {
            get { return _showEvents; }
            set
            {
                _showEvents = value;
            }
        }
        public ICommand AddCommand { get; set; }
        public ICommand StartWorkCommand { get; set; }

        public List<PointLineSeries3D> eventList;
        #region 图表
        public ICommand TestCommand => new DelegateCommand(() =>
        {
        });

        public Light3DCollection Lights { get; set; }
        public Polygon3DCollection Polygons { get; set; }
        public PointLineSeries3DCollection ChartPointLineCollection { get; set; }
        public Annotation3DCollection ChartAnnotationCollection { get; set; }
        public List<PointLineSeries3D> cadImage3DList { get; set; }
        public string CadFilePath { get; set; }

        /// <summary>
        /// Blocks until every task in taskList has finished; any exception, including the
        /// AggregateException from WaitAll, is swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Task.WaitAll(taskList.ToArray());
            }
            catch
            {

            }
        }
        #endregion

        #region  CAD图像加载
        /// <summary>
        /// Reads the drawing at CadFilePath. For each enabled layer with a CadLinePropertyModel, it
        /// turns lightweight polylines into line series and TEXT and MTEXT entities into
        /// annotations, using the layer height as the vertical chart coordinate.
        /// </summary>
        public void CreateBackgroudByDwg()
        {
            cadImage3DList = new List<PointLineSeries3D>();
            DxfModel currentModel = DwgReader.Read(CadFilePath);
            var color = System.Windows.Media.Colors.Black;
            double lineWidth = 0.05;
            int lineStyle = 1;
            bool closeLine = true;

            // Layers with Enabled false are skipped entirely.
            foreach (var item in currentModel.Layers)
            {
                if (item.Enabled)
                {
                    CadLinePropertyModel cad = null;
                    if (cad != null)
                    {
                        color = cad.LineColor;
                        lineWidth = cad.LineWidth;
                        closeLine = cad.CloseLine;
                        // Filters the full entity list by layer name once per layer.
                        var entityByLayers = currentModel.Entities.Where(et => et.Layer.Name == item.Name);
                        if (entityByLayers != null)
                        {
                            foreach (var entity in entityByLayers)
                            {
                                if (entity.EntityType == "LWPOLYLINE")
                                {
                                    var plist = new List<SeriesPoint3D>();
                                    foreach (var v in ((DxfLwPolyline)entity).Vertices)
                                    {
                                        // DXF X becomes chart X and DXF Y becomes chart Z, both
                                        // divided by Scale, while LayerHeight goes on the vertical
                                        // Y axis; each point carries the layer colour, which the
                                        // series draws because MultiColorLine is set.
                                        double X = v.X / Scale;
                                        double Y = v.Y / Scale;
                                        plist.Add(new SeriesPoint3D(X, cad.LayerHeight, Y, color));
                                    }
                                    // The series tag is "cad-" plus the layer name, and its title
                                    // is the entity's ToString text.
                                    cadImage3DList.Add(CreateDxfLwPolyline("cad-" + item.Name, entity.ToString(), false, lineStyle, lineWidth, plist.ToArray(), closeLine));
                                }
                                if (entity.EntityType == "TEXT")
                                {
                                    DxfText dxfText = (DxfText)entity;
                                    // Text containing the letter "N" is skipped; continue moves
                                    // straight to the next entity.
                                    if (dxfText.Text.Contains("N"))
                                    {
                                        continue;
                                    }
                                    // The unscaled alignment point is compared with the raw
                                    // work-area bounds, so only text inside the work area is
                                    // annotated. MTEXT below has no such check.
                                    if (dxfText.AlignmentPoint1.X >= GlobalConfig.ProjectConfig.WorkArea.EMin && dxfText.AlignmentPoint1.X <= GlobalConfig.ProjectConfig.WorkArea.EMax &&
                                   dxfText.AlignmentPoint1.Y >= GlobalConfig.ProjectConfig.WorkArea.NMin && dxfText.AlignmentPoint1.Y <= GlobalConfig.ProjectConfig.WorkArea.NMax)
                                    {
                                        ChartAnnotationCollection.Add(CreateDxfText((DxfText)entity, "cad-text", 12, cad.LayerHeight));
                                    }
                                }
                                if (entity.EntityType == "MTEXT")
                                {
                                    DxfMText dxfText = (DxfMText)entity;
                                    if (dxfText.Text.Contains("N"))
                                    {
                                        continue;
                                    }
                                    ChartAnnotationCollection.Add(CreateDxfMText((DxfMText)entity, "cad-text", 12, cad.LayerHeight));
                                }
                            }
                        }
                    }
                }
            }

            // Polylines are added in one range call after the loop, while text annotations were
            // added to ChartAnnotationCollection as they were created.
            ChartPointLineCollection.AddRange(cadImage3DList);
        }

        /// <summary>
        /// lineStyle is cast straight to LineOptimization, so it must be a defined value of that
        /// enum. With closeLine set, the last point joins back to the first.
        /// </summary>
        public static PointLineSeries3D CreateDxfLwPolyline(string tag, string title, bool allowUser, int lineStyle, double lineWidth, SeriesPoint3D[] points, bool closeLine)
        {
            PointLineSeries3D dxfLineSeries = new PointLineSeries3D();
            dxfLineSeries.Tag = tag;
            dxfLineSeries.Title.Text = title;

            dxfLineSeries.MultiColorLine = true;
            dxfLineSeries.AllowUserInteraction = allowUser;
            dxfLineSeries.PointsVisible = false;
            // The integer style picks the series' line optimization mode, not a dash pattern.
            dxfLineSeries.LineStyle.LineOptimization = (LineOptimization)lineStyle;
            dxfLineSeries.LineStyle.Width = lineWidth;
            dxfLineSeries.Points = points;
            dxfLineSeries.ClosedLine = closeLine;
            return dxfLineSeries;
        }

        /// <summary>
        /// Places the text centred on its first alignment point, scaled the same way as the
        /// polylines, in the DXF entity's own colour.
        /// </summary>
        public Annotation3D CreateDxfText(DxfText dxfText, string tag, double fontSize, double layerHeight)
        {
            Annotation3D an = new Annotation3D();
            an.Tag = tag;
            an.Style = AnnotationStyle.Outline;
            an.AllowUserInteraction = false;
            //设置是否带宽
            an.BorderVisible = false;
            an.Shadow.Visible = false;
            an.Visible = true;
            an.Fill.Style = RectFillStyle.None;
            an.TextStyle.Color = Dc2Mc(dxfText.Color);
            an.TextStyle.Font = new WpfFont("微软雅黑", fontSize);
            an.Text = dxfText.Text;
            an.LocationCoordinateSystem = CoordinateSystem.AxisValues;
            // Chart X and Z come from the scaled DXF X and Y, and the layer height goes on the
            // vertical axis, matching the polyline mapping.
            an.LocationAxisValues.SetValues(dxfText.AlignmentPoint1.X / Scale, layerHeight, dxfText.AlignmentPoint1.Y / Scale);
            // An anchor of (0.5, 0.5) centres the text box on the location point.
            an.Anchor.SetValues(0.5, 0.5);
            return an;
        }
        /// <summary>
        /// Same as CreateDxfText, but it uses the multiline text's insertion point and a fixed blue
        /// colour instead of the entity colour.
        /// </summary>
        public Annotation3D CreateDxfMText(DxfMText dxfText, string tag, double fontSize, double layerHeight)
        {
            Annotation3D an = new Annotation3D();
            an.Tag = tag;
            an.Style = AnnotationStyle.Outline;
            an.AllowUserInteraction = false;
            //设置是否带宽
            an.BorderVisible = false;
            an.Shadow.Visible = false;
            an.Visible = true;
            an.Fill.Style = RectFillStyle.None;
            an.TextStyle.Color = System.Windows.Media.Colors.Blue;
            an.TextStyle.Font = new WpfFont("微软雅黑", fontSize);
            an.Text = dxfText.Text;
            an.LocationCoordinateSystem = CoordinateSystem.AxisValues;
            an.LocationAxisValues.SetValues(dxfText.InsertionPoint.X / Scale, layerHeight, dxfText.InsertionPoint.Y / Scale);
            an.Anchor.SetValues(0.5, 0.5);
            return an;
        }

        /// <summary>
        /// dwg颜色转wpf颜色
        /// </summary>
        /// <param name="en"></param>
        /// <returns></returns>
        public static System.Windows.Media.Color Dc2Mc(EntityColor en)
        {
            return System.Windows.Media.Color.FromRgb(en.R, en.G, en.B);
        }

        #endregion
    }
}
