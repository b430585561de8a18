/*
 * Drives a title-bar view in a monitoring client. The constructor loads alarm settings and alarm
 * levels from JSON files named in the app settings, lists the .wav files in the audio folder, and
 * starts a background preload of recent events. StartMonitorning either starts three background
 * loops (event polling, hourly event counts and a run-time clock) or waits for them to stop,
 * depending on GlobalData.IsRunning. Every downloaded event comes back through NotifyView, which
 * filters duplicates, ages out old events, builds planes from mid-magnitude events with
 * SearchPlane and CreatePlane, sets the alarm level and records alarms. State is shared with other
 * views through GlobalData, GlobalConfig and published Prism events.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.Common.MessageEvents;
using Zenrozo.EWS.Client.IBLL;
using Zenrozo.EWS.Client.Models;
using Zenrozo.EWS.Client.PageModule.Common;
using Unity;

namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    /// <summary>
    /// Derives from Prism's BindableBase, so each SetProperty call raises PropertyChanged; several
    /// of these properties are set from background task threads rather than the UI thread.
    /// </summary>
    public class TitleViewModel : BindableBase
    {
        /// <summary>
        /// Used to publish the frequency, last-event, received-event and alarm messages that other
        /// views subscribe to.
        /// </summary>
        private readonly IEventAggregator _ea;
        private readonly ISearchMsEventBLL searchMsEventBLL;
        readonly ILog.ILogHelper _logHelper;
        /// <summary>
        /// Resolved from the Unity container; used to write the alarm-level value and brush into
        /// GlobalData through Invoke.
        /// </summary>
        Dispatcher _dispatcher;
        /// <summary>
        /// 线程是否可运行
        /// </summary>
        private bool isCanRun = true;
        /// <summary>
        /// 系统启动时间
        /// </summary>
        public DateTime SystemRunTime { get; set; }
        /// <summary>
        /// One player is shared by every alarm: the CurAlarmMusic setter points it at a file, and
        /// NotifyView plays it.
        /// </summary>
        private System.Media.SoundPlayer alarmPlayer = new System.Media.SoundPlayer();
        /// <summary>
        /// Filled from the alarm-level JSON file; looked up by Level with First, so the file needs
        /// entries for levels 1 to 4 or the lookups throw.
        /// </summary>
        public List<AlarmLevelModel> ListAlarmLevel;
        /// <summary>
        /// Holds bare file names, without folders, of the .wav files in the audio folder, in the
        /// form CurAlarmMusic expects.
        /// </summary>
        public List<string> ListAlramMusic { get; set; }
        /// <summary>
        /// 可否播放报警声音
        /// </summary>
        private bool canPlayAlarmSound = true;
        /// <summary>
        /// NotifyView reads the backing field before playing an alarm, so clearing this silences
        /// new alarms without stopping the recording of alarm events.
        /// </summary>
        public bool CanPlayAlarmSound
        {
            get
            {
                return canPlayAlarmSound;
            }

            set
            {
                SetProperty(ref canPlayAlarmSound, value);
            }
        }
        public bool IsCanRun
        {
            get
            {
                return isCanRun;
            }

            set
            {
                SetProperty(ref isCanRun, value);
            }
        }
        #region OnePropertyOnly
        /// <summary>
        /// 刷新时间间隔
        /// </summary>
        private int refreshInterval = 3;
        /// <summary>
        /// Seconds between live polls; the live loop multiplies it by 1000. The constructor
        /// replaces the default from the RefreshInterval app setting, and replay mode replaces it
        /// with GlobalConfig.DRefreshInterval.
        /// </summary>
        public int RefreshInterval
        {
            get { return refreshInterval; }
            set { SetProperty(ref refreshInterval, value); }
        }

        private string curAlarmMusic;

        /// <summary>
        /// Setting a value also retargets the shared alarm player, so the value must be a file name
        /// inside the audio folder, such as an entry of ListAlramMusic.
        /// </summary>
        public string CurAlarmMusic
        {
            get { return curAlarmMusic; }
            set
            {
                SetProperty(ref curAlarmMusic, value);
                // The path is joined by plain concatenation, so a value of "a.wav" gives the base
                // directory followed by "audio\a.wav".
                alarmPlayer.SoundLocation = AppDomain.CurrentDomain.BaseDirectory + "audio\\" + curAlarmMusic;
                // Starts loading the new file in the background so that a later play does not have
                // to load it first.
                alarmPlayer.LoadAsync();
            }
        }

        private string runSpan = "0";

        /// <summary>
        /// Rebuilt once a second by the clock loop started in StartMonitorning.
        /// </summary>
        public string RunSpan
        {
            get { return runSpan; }
            set { SetProperty(ref runSpan, value); }
        }
        private int _receivedEventCount;

        /// <summary>
        /// Mirrors the size of GlobalData.ReceivedEvents after NotifyView has removed expired
        /// entries and added the new event.
        /// </summary>
        public int ReceivedEventCount
        {
            get { return _receivedEventCount; }
            set
            {
                SetProperty(ref _receivedEventCount, value);
            }
        }
        private int _alarmedEventCount = 0;

        /// <summary>
        /// Reset to 0 when monitoring starts; afterwards set to the size of GlobalData.AlarmEvents
        /// each time a new alarm event is recorded.
        /// </summary>
        public int AlarmedEventCount
        {
            get { return _alarmedEventCount; }
            set
            {
                SetProperty(ref _alarmedEventCount, value);
            }
        }
        private AlarmSetting _alarmSetting;

        /// <summary>
        /// Loaded from JSON in the constructor; its AlarmSound picks the initial alarm file and its
        /// AlarmThreshold is compared with each event's Energy.
        /// </summary>
        public AlarmSetting AlarmSetting
        {
            get { return _alarmSetting; }
            set
            {
                SetProperty(ref _alarmSetting, value);
            }
        }
        /// <summary>
        /// 当前预警等级对象
        /// </summary>
        private AlarmLevelModel curAlarmLevel;

        /// <summary>
        /// Starts at level 1 and is reselected on every processed event; its Level and ColorStr are
        /// copied into GlobalData on the dispatcher thread.
        /// </summary>
        public AlarmLevelModel CurAlarmLevel
        {
            get { return curAlarmLevel; }
            set { SetProperty(ref curAlarmLevel, value); }
        }
        #endregion

        #region EventCommand
        /// <summary>
        /// Each read builds a new command whose action writes a single info log entry; the file
        /// that is played changes only through the CurAlarmMusic setter.
        /// </summary>
        public ICommand ChangeMusicCommand
        {
            get => new DelegateCommand(() =>
            {
                GlobalConfig.LogObject.Log(System.Reflection.MethodInfo.GetCurrentMethod().Name).Info("===========End==============>>>");
            });

        }
        /// <summary>
        /// Builds a new command on each read; the same command both starts and stops, because
        /// StartMonitorning branches on GlobalData.IsRunning.
        /// </summary>
        public ICommand StartMonitoringCommand => new DelegateCommand(StartMonitorning);
        #endregion
        /// <summary>
        /// 预警结束时间
        /// </summary>
        private DateTime alarmEndTime = DateTime.Now;
        /// <summary>
        /// Steps run in a set order: AlarmSetting must be loaded before CurAlarmMusic reads
        /// AlarmSound, and ListAlarmLevel must be loaded before level 1 is chosen. A missing
        /// app-setting key fails at ToString with a NullReferenceException, which aborts
        /// construction.
        /// </summary>
        public TitleViewModel(IUnityContainer unityContainer, IEventAggregator ea, ISearchMsEventBLL searchMsEventBLL, ILog.ILogHelper logHelper)
        {
            _dispatcher = unityContainer.Resolve<Dispatcher>();
            _ea = ea;
            _logHelper = logHelper;
            this.searchMsEventBLL = searchMsEventBLL;
            // The AlarmSetting app setting holds a file path relative to the application's base
            // directory.
            using (StreamReader file = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + System.Configuration.ConfigurationManager.AppSettings["AlarmSetting"].ToString()))
            {
                AlarmSetting = Newtonsoft.Json.JsonConvert.DeserializeObject<AlarmSetting>(file.ReadToEnd());
            }
            // int.Parse throws a FormatException if the setting is not a whole number, so a value
            // such as "3s" stops construction.
            RefreshInterval = int.Parse(System.Configuration.ConfigurationManager.AppSettings["RefreshInterval"].ToString());//刷新时间间隔
            // Goes through the property setter, so the configured sound begins loading at this
            // point.
            CurAlarmMusic = AlarmSetting.AlarmSound;
            ListAlarmLevel = new List<AlarmLevelModel>();
            using (StreamReader file = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + System.Configuration.ConfigurationManager.AppSettings["AlarmLevelConfig"].ToString()))
            {
                ListAlarmLevel = Newtonsoft.Json.JsonConvert.DeserializeObject<List<AlarmLevelModel>>(file.ReadToEnd());
            }
            // First throws an InvalidOperationException if the level file has no Level 1 entry.
            CurAlarmLevel = ListAlarmLevel.First(la => la.Level == 1);
            // Invoke blocks until the dispatcher runs the action. ConvertFromString accepts colour
            // strings such as "Red" or "#FFFF0000" and throws on text it cannot parse.
            _dispatcher.Invoke(new Action(() =>
            {
                GlobalData.CurAlarmLevelValue = CurAlarmLevel.Level;
                GlobalData.CurAlarmLevelColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(CurAlarmLevel.ColorStr));
            }));
            ListAlramMusic = new List<string>();
            // Directory.GetFiles throws if the audio folder is missing, which stops construction.
            string[] audioFiles = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "audio", "*.wav");
            foreach (var file in audioFiles)
            {
                ListAlramMusic.Add(Path.GetFileName(file));
            }
            // Stays true until the continuation below runs, whether the preload succeeds or fails.
            GlobalConfig.IsInitializing = true;
            // The preload runs on the thread pool so the constructor returns right away;
            // downloaded events go through NotifyView just as live ones do.
            Task.Run(async () =>
            {
                #region InitEvents
                // MseedFilePath is given a trailing backslash so that the download call receives a
                // folder path.
                string dataFilePath = GlobalConfig.ProjectConfig.MseedFilePath + "\\";
                // All of the shared event and plane lists are replaced with empty ones, so a
                // preload starts from no history.
                GlobalData.ListAlarmEventId = new List<int>();
                GlobalData.AlarmEvents = new List<GridItemEventResult>();
                GlobalData.ReceivedEvents = new List<GridItemEventResult>();
                GlobalData.LastEvent = new GridItemEventResult();
                // With an ID of 0 for LastEvent, any event with a positive ID counts as newer in
                // NotifyView and moves LastEvent forward.
                GlobalData.LastEvent.EventID = 0;
                GlobalData.AlarmPlanList = new List<Plane>();
                GlobalData.MidEventList = new List<GridItemEventResult>();
                DateTime timeNow = DateTime.Now;
                // Asks for events in the window that ends now and starts LoadDataTimeLenMins
                // minutes earlier.
                List<GridItemEventResult> events = searchMsEventBLL.GetGridEvents(timeNow.AddMinutes(-GlobalConfig.LoadDataTimeLenMins), timeNow, -3, 0);
                for (int i = 0; i < events.Count; i++)
                {
                    // Each download is awaited before the next one starts, so the events reach
                    // NotifyView one at a time, in the order returned.
                    await searchMsEventBLL.DownloadJsonDataAsync(events[i], dataFilePath, NotifyView);
                    // The 1.0 makes the division floating-point; for 4 events the progress goes
                    // 25, 50, 75, 100. With no events the counter is never written.
                    GlobalConfig.InitializingCounter = ((i + 1.0) / events.Count) * 100;
                }
                #endregion
            }).ContinueWith((Task t) =>
            {
                // The continuation runs whether the preload succeeded or failed, so IsInitializing
                // always clears; a failure is logged.
                if (t.IsFaulted) this._logHelper.Error(this, "预加载，" + t.Exception);
                GlobalConfig.IsInitializing = false;
            });
        }
        /// <summary>
        /// 启动任务
        /// </summary>
        private async void StartMonitorning()
        {
            // The IsRunning flag is expected to have been toggled before this command runs. When
            // it is false, this waits, without holding the UI thread that the loops' callbacks
            // invoke, for the running loops to see the flag and exit; their failures are already
            // logged.
            if (!GlobalData.IsRunning)
            {
                // Stop path: reached when GlobalData.IsRunning is already false.
                this._logHelper.Debug(this, "===========End==============>>>");
                // WhenAll rethrows the exception of any faulted loop, such as a replay query
                // failure; it is dropped here because the loop has already logged it.
                try { await Task.WhenAll(GlobalData.TaskList.ToArray()); } catch (Exception) { }
                // Adds a further two-second pause after every loop has finished.
                await Task.Delay(2000);
            }
            else
            {
                // Start path: reached when GlobalData.IsRunning is true, so the three loops below
                // keep running until it is cleared.
                this._logHelper.Debug(this, "===========Startup==============>>>");
                string dataFilePath = GlobalConfig.ProjectConfig.MseedFilePath + "\\";
                // Resetting the counter and the start time means each start measures its own run
                // time and alarm count.
                AlarmedEventCount = 0;
                SystemRunTime = DateTime.Now;
                // This local is captured by the statistics loop and advanced by it; in live mode
                // it starts at the start time, so the first count covers the hour before the
                // start.
                DateTime eventFreqTime = DateTime.Now;
                // 创建一个后台线程对象
                // Task.Run gives the task of the whole loop, which the stop branch awaits.
                var task1 = Task.Run(async () =>
                {
                    /*先查询出最右边一个坐标的最后一条事件记录，以后每间隔3秒查询该时间后发生的事件并通知界面更新（预警线程）*/
                    if (GlobalConfig.IsDesign)
                    {
                        #region 回放数据调试
                        // Replay uses its own clock: each pass queries the hour that begins at
                        // alarmEndTime and then moves the clock forward by that hour. NotifyView
                        // also uses this field in place of the current time when it ages events
                        // and planes.
                        this.alarmEndTime = new DateTime(2023, 04, 01);
                        // The replay pass itself waits a fixed 500 ms between hours.
                        this.RefreshInterval = GlobalConfig.DRefreshInterval;
                        // The flag is checked only between passes, so a stop takes effect once the
                        // current pass has finished.
                        while (GlobalData.IsRunning)
                        {
                            try
                            {
                                // The query and downloads finish before the next iteration
                                // (Unwrap), and their exceptions are caught here.
                                await Task.Delay(500).ContinueWith(async (Task t) =>
                                {
                                    // For a clock value of T, the query covers T to T plus one
                                    // hour.
                                    List<GridItemEventResult> events = searchMsEventBLL.GetGridEvents(alarmEndTime, alarmEndTime.AddHours(1), -3, 0);
                                    foreach (var item in events)
                                    {
                                        await searchMsEventBLL.DownloadJsonDataAsync(item, dataFilePath, NotifyView);
                                    }
                                    // The clock moves forward only after every download for the
                                    // hour has finished, so the next pass starts where this one
                                    // ended: T, then T plus one hour.
                                    alarmEndTime = alarmEndTime.AddMinutes(60);
                                }).Unwrap();
                            }
                            catch (Exception e)
                            {
                                string strLog = string.Format("查询线程，{0}", e.StackTrace);
                                this._logHelper.Error(this, strLog);
                                // Rethrowing ends the replay loop and faults its task, unlike the
                                // live loop, which keeps polling; the stop path swallows the
                                // exception.
                                throw;
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        // Live polling is seeded with the newest stored event so that only later
                        // IDs are fetched. An empty store keeps LastEvent, so every event that
                        // arrives is fetched.
                        var lastEvent = searchMsEventBLL.GetLastTopEvents(1).FirstOrDefault();
                        if (lastEvent != null)
                        {
                            // Recording the seed ID makes NotifyView skip this event if it is
                            // downloaded again.
                            GlobalData.ListAlarmEventId.Add(lastEvent.EventID);
                            GlobalData.LastEvent = new GridItemEventResult();
                            GlobalData.LastEvent.EventID = lastEvent.EventID;
                            GlobalData.LastEvent.EventTime = lastEvent.EventTime;
                            // DateTime.Parse uses the current culture and throws if EventTime
                            // cannot be read as a date and time.
                            GlobalData.LastEvent.OTime = DateTime.Parse(lastEvent.EventTime);
                        }
                        // Each pass waits RefreshInterval seconds (3 gives 3000 ms) and then
                        // fetches the events that follow LastEvent.
                        while (GlobalData.IsRunning)
                        {
                            try
                            {
                                #region Event实际触发调试
                                await Task.Delay(RefreshInterval * 1000).ContinueWith(async (Task t) =>
                                {
                                    // NotifyView moves LastEvent forward as newer IDs arrive, so
                                    // each poll starts from the highest ID processed so far.
                                    List<GridItemEventResult> events = searchMsEventBLL.GetLastEvents(GlobalData.LastEvent.EventID);
                                    foreach (var item in events)
                                    {
                                        await searchMsEventBLL.DownloadJsonDataAsync(item, dataFilePath, NotifyView);
                                    }
                                }).Unwrap();
                                #endregion
                            }
                            catch (Exception e)
                            {
                                string strLog = string.Format("查询线程，{0}", e.StackTrace);
                                // After logging, the loop goes on to the next poll, so a failed
                                // query does not stop live monitoring.
                                this._logHelper.Error(this, strLog);
                            }
                        }
                    }
                });
                //后台线程执行统计数据更新线程
                var task2 = Task.Run(async () =>
                {
                    if (GlobalConfig.IsDesign)
                    {
                        // Replay counts start at DStartTime. Each 10-second tick counts the hour
                        // that ends at this time and then moves it forward by one hour; a start of
                        // 10:00 gives 09:00–10:00 and then 10:00–11:00.
                        eventFreqTime = GlobalConfig.DStartTime;
                        while (GlobalData.IsRunning)
                        {
                            try
                            {
                                await Task.Delay(10000).ContinueWith(async (t) =>
                                {
                                    DateTime st = eventFreqTime.AddSeconds(-3600);
                                    DateTime et = eventFreqTime;
                                    int StatCount = await this.searchMsEventBLL.StatEventCountAsync(st, et);
                                    // Subscribers of UpdateEventFrequencyEvent receive the count
                                    // for the window.
                                    this._ea.GetEvent<UpdateEventFrequencyEvent>().Publish(StatCount);
                                    eventFreqTime = eventFreqTime.AddSeconds(3600);
                                }).Unwrap();
                            }
                            catch (Exception ex)
                            {
                                string strLog = string.Format("统计线程，{0}", ex.StackTrace);
                                // The failure is also written to the console, as well as to the
                                // log.
                                Console.WriteLine(strLog);
                                this._logHelper.Error(this, strLog);
                            }
                        }
                    }
                    else
                    {
                        while (GlobalData.IsRunning)
                        {
                            try
                            {
                                // Live counts run once a minute over the hour that ends at the
                                // previous tick. After a start at 10:00, the tick at 10:01 counts
                                // 09:00–10:00 and the tick at 10:02 counts 09:01–10:01.
                                await Task.Delay(60000).ContinueWith(async (t) =>
                                {
                                    ///一小时前的事件数：应根据任务开始时间来，一小时后的事件数
                                    DateTime st = eventFreqTime.AddSeconds(-3600);
                                    DateTime et = eventFreqTime;
                                    int StatCount = await this.searchMsEventBLL.StatEventCountAsync(st, et);
                                    this._ea.GetEvent<UpdateEventFrequencyEvent>().Publish(StatCount);
                                    // The next window ends at the time of this tick, so each count
                                    // is up to a minute behind the current time.
                                    eventFreqTime = DateTime.Now;
                                }).Unwrap();
                            }
                            catch (Exception ex)
                            {
                                string strLog = string.Format("统计线程，{0}", ex.StackTrace);
                                this._logHelper.Error(this, strLog);
                            }
                        }
                    }
                });
                /*后台线程执行开始时间任务*/
                var task3 = Task.Run(async () =>
                {
                    while (GlobalData.IsRunning)
                    {
                        // The elapsed time is measured from the SystemRunTime set when monitoring
                        // started.
                        var ts = DateTime.Now - SystemRunTime;
                        // Days, hours, minutes and seconds are the components of the TimeSpan, so
                        // 90061 seconds shows as 1天1小时1分1秒.
                        RunSpan = ts.Days.ToString() + "天" + ts.Hours.ToString() + "小时" + ts.Minutes.ToString() + "分" + ts.Seconds.ToString() + "秒";
                        await Task.Delay(1000);
                    }
                });
                // The tasks are stored so that the stop path can await all of them.
                GlobalData.TaskList.Add(task1);
                GlobalData.TaskList.Add(task2);
                GlobalData.TaskList.Add(task3);
            }
        }
        /// <summary>
        /// Called back by DownloadJsonDataAsync once for each event, from the preload, replay or
        /// live loops. It handles one event from start to finish: duplicate check, LastEvent
        /// update, expiry, plane building and validity, alarm level, then alarm recording.
        /// </summary>
        private void NotifyView(GridItemEventResult gier)
        {
            this._logHelper.Debug(DateTime.Now.ToString("G") + ":回调执行", "回调执行完成");
            // The event ID is the key for duplicates: an ID that was already processed, or the one
            // seeded at live start, is logged and ignored.
            if (GlobalData.ListAlarmEventId.Contains(gier.EventID))
            {
                this._logHelper.Debug(DateTime.Now.ToString("G") + ":回调执行", string.Format("事件ID:{0}已存在，返回", gier.EventID));
            }
            else
            {
                GlobalData.ListAlarmEventId.Add(gier.EventID);
                // Only a higher ID moves LastEvent, so LastEvent always holds the highest ID seen;
                // lower IDs are still processed from the frequency step onward.
                if (gier.EventID > GlobalData.LastEvent.EventID)
                {
                    gier.DominantFreq = GlobalData.GetDominFreq(gier.EventTime);
                    //更新LastEvent事件和Event页面LastEvent事件
                    GlobalData.LastEvent = new GridItemEventResult();
                    GlobalData.LastEvent.EventID = gier.EventID;
                    GlobalData.LastEvent.EventTime = gier.EventTime;
                    GlobalData.LastEvent.OTime = gier.OTime;
                    this._logHelper.Debug(DateTime.Now.ToString("G") + ":回调执行", string.Format("事件ID:{0}LastEvent事件更新。", gier.EventID));
                    // The dominant frequency is published only when an event becomes the new last
                    // event.
                    this._ea.GetEvent<UpdateEventDominFreqMessage>().Publish(gier.DominantFreq);
                    this._logHelper.Debug(DateTime.Now.ToString("G") + ":回调执行", string.Format("事件ID:{0}LastEvent页面更新。", gier.EventID));
                }
                // FM is computed before the event is published, so subscribers receive the
                // computed values.
                EventFunc.ComputeFM(gier);
                this._ea.GetEvent<UpdateLastAlarmEvent>().Publish(gier);
                /*中间处理*/
                gier.DominantFreq = GlobalData.GetDominFreq(gier.EventTime);
                #region 车间级预警
                // Received events are aged out against EventShowTimeout, by the replay clock
                // (alarmEndTime) in replay and by wall-clock time live, as the planes are. Removal
                // runs backwards over the filtered copy, so the source list is never changed while
                // it is being enumerated.
                var olderEventFilter = GlobalData.ReceivedEvents.FindAll(re => ((GlobalConfig.IsDesign ? alarmEndTime : DateTime.Now) - DateTime.Parse(re.EventTime)).TotalSeconds >= GlobalData.EventShowTimeout);
                if (olderEventFilter.ToArray().Length > 0)
                {
                    for (int i = olderEventFilter.ToArray().Length - 1; i >= 0; i--)
                    {
                        GlobalData.ReceivedEvents.Remove(olderEventFilter[i]);
                    }
                }
                // Only events whose ML is at least MidML enter MidEventList and can form planes;
                // this method never removes entries from that list.
                if (gier.ML >= GlobalConfig.MidML)
                {
                    GlobalData.MidEventList.Add(gier);
                    GlobalData.MidEventCount = GlobalData.MidEventList.Count;
                    // The new event is added to MidEventList before SearchPlane runs, and
                    // SearchPlane skips pairs that contain it.
                    SearchPlane(gier);
                }
                // The Contains check keeps the same event object from being added and published
                // twice.
                if (!GlobalData.ReceivedEvents.Contains(gier))
                {
                    GlobalData.ReceivedEvents.Add(gier);
                    GlobalData.PlanesAddEvent(gier);
                    _ea.GetEvent<UpdateReceivedEventMessage>().Publish(gier);
                }
                // The count is taken after expired events are removed and the new one is added.
                ReceivedEventCount = GlobalData.ReceivedEvents.Count();
                if (GlobalConfig.IsDesign)
                {
                    #region PlaneValid
                    // A plane stays valid only while all three of its events are within
                    // ValidSecend seconds of the replay clock. The first stale event marks the
                    // plane invalid and continue skips the remaining checks; with ValidSecend at
                    // 600, an Event2 that is 700 s old ends the plane.
                    foreach (var pla in GlobalData.AlarmPlanList)
                    {
                        if (pla.Valid)
                        {
                            bool isInvalid = (alarmEndTime - DateTime.Parse(pla.Event1.EventTime)).TotalSeconds > GlobalData.ValidSecend;
                            if (isInvalid)
                            {
                                pla.Valid = false;
                                continue;
                            }
                            isInvalid = (alarmEndTime - DateTime.Parse(pla.Event2.EventTime)).TotalSeconds > GlobalData.ValidSecend;
                            if (isInvalid)
                            {
                                pla.Valid = false;
                                continue;
                            }
                            isInvalid = (alarmEndTime - DateTime.Parse(pla.Event3.EventTime)).TotalSeconds > GlobalData.ValidSecend;
                            if (isInvalid)
                            {
                                pla.Valid = false;
                                continue;
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    #region PlaneValid
                    // The same validity rule as in replay, measured against the current time.
                    foreach (var pla in GlobalData.AlarmPlanList)
                    {
                        if (pla.Valid)
                        {
                            bool isInvalid = (DateTime.Now - DateTime.Parse(pla.Event1.EventTime)).TotalSeconds > GlobalData.ValidSecend;
                            if (isInvalid)
                            {
                                pla.Valid = false;
                                continue;
                            }
                            isInvalid = (DateTime.Now - DateTime.Parse(pla.Event2.EventTime)).TotalSeconds > GlobalData.ValidSecend;
                            if (isInvalid)
                            {
                                pla.Valid = false;
                                continue;
                            }
                            isInvalid = (DateTime.Now - DateTime.Parse(pla.Event3.EventTime)).TotalSeconds > GlobalData.ValidSecend;
                            if (isInvalid)
                            {
                                pla.Valid = false;
                                continue;
                            }
                        }
                    }
                    #endregion
                }
                // Invalid planes are removed here, so the loop below only ever sees valid planes.
                GlobalData.AlarmPlanList.RemoveAll(x => !x.Valid);
                GlobalData.AlarmPlanCount = GlobalData.AlarmPlanList.Count();
                int tmpDangerLevel = 0;
                foreach (var pln in GlobalData.AlarmPlanList)
                {
                    if (pln.Valid)
                    {
                        // Events are grouped by the start of their hour, so an OTime of 10:42
                        // falls in the 10:00 group; LINQ GroupBy keeps groups in the order of each
                        // key's first appearance.
                        var groupbyrs = pln.InRangeEventList.GroupBy(e => new DateTime(e.OTime.Year, e.OTime.Month, e.OTime.Day, e.OTime.Hour, 0, 0))
                                          .Select(g => new { Hour = g.Key, Frequency = g.Count() }).ToList();

                        if (groupbyrs != null)
                        {
                            if (groupbyrs.Count > 0)
                            {
                                // The danger value is the largest size, across all planes, of each
                                // plane's last hour group; a plane whose last group has 35 events
                                // gives at least 35.
                                if (groupbyrs[groupbyrs.Count - 1].Frequency > tmpDangerLevel)
                                {
                                    tmpDangerLevel = groupbyrs[groupbyrs.Count - 1].Frequency;
                                }
                            }
                        }
                        // Each plane's frequency list is rebuilt from scratch on every call.
                        pln.EventFrequencyList = new List<EventFrequency>();
                        // unbrokenSameFocalList collects distinct counts, and maxUnbrokenFocal is
                        // a running maximum that this method never lowers.
                        if (!GlobalData.unbrokenSameFocalList.Contains(pln.MaxUnbrokenSameFocalCount))
                        {
                            GlobalData.unbrokenSameFocalList.Add(pln.MaxUnbrokenSameFocalCount);
                        }
                        //统计出连续时间段中最大连续震源相同事件计数次数
                        if (pln.MaxUnbrokenSameFocalCount > GlobalData.maxUnbrokenFocal)
                        {
                            GlobalData.maxUnbrokenFocal = pln.MaxUnbrokenSameFocalCount;
                        }
                        foreach (var item in groupbyrs)
                        {
                            EventFrequency pe = new EventFrequency
                            {
                                StartTime = item.Hour,
                                Frequency = item.Frequency
                            };
                            pln.EventFrequencyList.Add(pe);
                            // maxFrequency and frequencyList likewise only grow across calls: the
                            // first is a running maximum, the second a set of distinct hourly
                            // counts.
                            if (item.Frequency > GlobalData.maxFrequency)
                            { GlobalData.maxFrequency = item.Frequency; }
                            if (!GlobalData.frequencyList.Contains(item.Frequency))
                            {
                                GlobalData.frequencyList.Add(item.Frequency);
                            }
                        }
                    }
                }
                // Thresholds are strict: 41 or more gives level 4, 31 to 40 level 3, 21 to 30
                // level 2, and anything lower, no valid plane included, falls back to level 1.
                // Each First throws if the level file lacks that level.
                if (tmpDangerLevel > 40)
                {
                    CurAlarmLevel = ListAlarmLevel.First(la => la.Level == 4);
                }
                else if (tmpDangerLevel > 30)
                {
                    CurAlarmLevel = ListAlarmLevel.First(la => la.Level == 3);
                }
                else if (tmpDangerLevel > 20)
                {
                    CurAlarmLevel = ListAlarmLevel.First(la => la.Level == 2);
                }
                else
                {
                    CurAlarmLevel = ListAlarmLevel.First(la => la.Level == 1);
                }
                // Invoke blocks this background thread until the dispatcher has applied the level
                // value and brush.
                _dispatcher.Invoke(new Action(() =>
                {
                    GlobalData.CurAlarmLevelValue = CurAlarmLevel.Level;
                    GlobalData.CurAlarmLevelColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(CurAlarmLevel.ColorStr));
                }));
                #endregion
                #region 报警与弹出级预警
                /*报警事件*/
                if (gier.Energy >= AlarmSetting.AlarmThreshold)
                {
                    // The Contains check keeps an event from being recorded, published or sounded
                    // twice.
                    if (!GlobalData.AlarmEvents.Contains(gier))
                    {
                        #region 最后事件值处理
                        GlobalData.AlarmEvents.Add(gier);
                        // The alarm message is published before the sound plays.
                        _ea.GetEvent<UpdateAlarmEventMessage>().Publish(gier);
                        if (canPlayAlarmSound)
                        {
                            // PlaySync blocks this thread until the sound ends, so the download
                            // loop that called NotifyView waits for it as well.
                            alarmPlayer.PlaySync();
                        }
                        // Alarm events expire only in live mode; replay keeps every alarm event.
                        if (!GlobalConfig.IsDesign)
                        {
                            // Expiry uses the same EventShowTimeout as received events and removes
                            // items backwards through a filtered copy.
                            var olderAlarmEventFilter = GlobalData.AlarmEvents.FindAll(ae => (DateTime.Now - DateTime.Parse(ae.EventTime)).TotalSeconds >= GlobalData.EventShowTimeout);
                            if (olderAlarmEventFilter.ToArray().Length > 0)
                            {
                                for (int i = olderAlarmEventFilter.ToArray().Length - 1; i >= 0; i--)
                                {
                                    GlobalData.AlarmEvents.Remove(olderAlarmEventFilter[i]);
                                }
                            }
                        }//去除已过期的报警事件
                        // The count is taken after expired alarm events have been removed.
                        AlarmedEventCount = GlobalData.AlarmEvents.Count;
                        #endregion
                    }
                }
                #endregion
            }
        }
        /// <summary>
        /// PlaneQueue是一个Plane队列，用于存储最近三个事件所取到的面对象
        /// </summary>
        /// <param name="newEvent">当前回调到的事件对象，</param>
        public void SearchPlane(GridItemEventResult newEvent)
        {
            if (GlobalData.MidEventList != null)
            {
                // At least three mid events are needed, and the new event is one of them.
                if (GlobalData.MidEventList.Count > 2)
                {
                    // Each pair i < j of mid events whose IDs differ from each other and from the
                    // new event's ID forms a plane with the new event. For example, IDs 5, 8 and
                    // 12 with new ID 12 give a single plane (5, 8, 12); four earlier events give
                    // six planes.
                    for (int i = 0; i < GlobalData.MidEventList.Count - 1; i++)
                    {
                        for (int j = i + 1; j < GlobalData.MidEventList.Count; j++)
                        {
                            if (GlobalData.MidEventList[i].EventID != GlobalData.MidEventList[j].EventID && GlobalData.MidEventList[i].EventID != newEvent.EventID && GlobalData.MidEventList[j].EventID != newEvent.EventID)
                            {
                                // The plane's ID is the size of the plane list plus one at the
                                // moment it is created.
                                Plane plane = CreatePlane(GlobalData.AlarmPlanList.Count + 1, GlobalData.MidEventList[i], GlobalData.MidEventList[j], newEvent);
                                GlobalData.AlarmPlanList.Add(plane);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a plane from three events, converting each event's absolute coordinates to
        /// relative ones through GlobalConfig. focal is set to 0, 1 or 2 by a new Random.
        /// SetMNPPara runs last, after all three positions have been set.
        /// </summary>
        public Plane CreatePlane(int id, GridItemEventResult pe1, GridItemEventResult pe2, GridItemEventResult pe3)
        {
            Plane pLane = new Plane();
            pLane.ID = id;
            pLane.Event1 = pe1;
            pLane.Pos1 = GlobalConfig.AbsoluteCoord2RelativeCoord(pe1);

            pLane.Event2 = pe2;
            pLane.Pos2 = GlobalConfig.AbsoluteCoord2RelativeCoord(pe2);

            pLane.Event3 = pe3;
            pLane.Pos3 = GlobalConfig.AbsoluteCoord2RelativeCoord(pe3);

            pLane.focal = new Random().Next(3);
            pLane.SetMNPPara();
            return pLane;
        }
    }
}
