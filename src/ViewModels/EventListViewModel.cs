/*
 * Searches a remote results table for microseismic events and turns each row into a grid row with
 * focal mechanism, dominant frequency and energy. A search builds SQL from the filter conditions
 * and runs it on the thread pool. For each event it finds or downloads a JSON phase file, reads
 * first-motion directions from it, and passes them to GlobalConfig.fmCore to get a focal type and
 * direction. The finished list is stored in GlobalData.QueryEventList and QueryEventList, filtered
 * into the mid-energy list, and published through the event aggregator. The view model reports row
 * selection through the aggregator as well.
 */
using Newtonsoft.Json;
using Prism.Events;
using Prism.Regions;
using FreeSql;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Zenrozo.EWS.Client.Entity;
using Zenrozo.EWS.Client.IBLL;
using System;
using Prism.Mvvm;
using Prism.Commands;
using OxyPlot;
using OxyPlot.Axes;
using System.Text;
using System.ComponentModel.DataAnnotations;
using Zenrozo.EWS.Client.Common;
using System.Media;
using Arction.Wpf.SignalProcessing;
using System.Diagnostics;
using System.Windows.Threading;
using Zenrozo.EWS.Client.Common.MessageEvents;
using Zenrozo.EWS.Client.Models;
using Zenrozo.EWS.Client.Common.Enums;
using Zenrozo.Microseismic.BaseLib.Models;

using Newtonsoft.Json.Linq;
using Zenrozo.EWS.Client.PageModule.Services;
using System.Windows;
using System.Threading.Tasks;
using Zenrozo.EWS.Client.ILog;
using Zenrozo.EWS.Client.FocalMechanism;
using Zenrozo.EWS.Client.FocalMechanism.Model;
using System.Windows.Input;
using Unity;

namespace Zenrozo.EWS.Client.PageModule.ViewModels
{
    public class EventListViewModel: BindableBase,INavigationAware
    {
        private readonly IEventAggregator ea;
        private readonly ISearchMsEventBLL searchMsEventBLL;
        private readonly ILogHelper _logHelper;
        /// <summary>
        /// Both search paths send their SQL through this remote connection.
        /// </summary>
        private IFreeSql fsqlTencent= FreeSqlTencent.tencentRemoteMySQL;
        private IFreeSql fsqlSqLite = FreeSqlLocalSqLite.freeLocalSqLite;

        private Dispatcher _dispatcher;
        private int middleEventCount = 0;
        public int MiddleEventCount
        {
            get => middleEventCount;
            set=> SetProperty(ref middleEventCount, value);
        }
        private double middleEnergy;
        /// <summary>
        /// Threshold for the mid-energy list, 200 after construction; an event counts when its
        /// Energy is greater than or equal to this value.
        /// </summary>
        public double MiddleEnergy
        {
            get => middleEnergy;
            set => SetProperty(ref middleEnergy, value);
        }

        #region 过滤器
        /// <summary>
        /// Each filter holds an IsUse flag and two bounds; only filters with IsUse set add a clause
        /// to the search SQL.
        /// </summary>
        private FilterCondition<DateTime> _timeFC;
        private FilterCondition<double> _mlFC;
        private FilterCondition<double> _energyFC;
        private FilterCondition<double> _depthFC;
        private FilterCondition<double> _eastFC;
        private FilterCondition<double> _northFC;

        public FilterCondition<DateTime> TimeFC { get => _timeFC; set =>  _timeFC = value ; }
        public FilterCondition<double> MLFC { get => _mlFC; set => _mlFC = value; }
        public FilterCondition<double> EnergyFC { get => _energyFC; set => _energyFC = value; }
        public FilterCondition<double> DepthFC { get => _depthFC; set => _depthFC = value; }
        public FilterCondition<double> EastFC { get => _eastFC; set => _eastFC = value; }
        public FilterCondition<double> NorthFC { get => _northFC; set => _northFC = value; }
        #endregion

        #region 顶部条件筛选栏
        private SelectSort _selectSortMode;
    
        public SelectSort SelectSortMode
        {
            get => _selectSortMode;
            set => SetProperty(ref _selectSortMode, value);
        }

        private DateTime _startTime;
        private DateTime _endTime;
        private int _searchCount = 0;
        private string? _likeCondition;
        private int _sortMode = 1;

   
        public DateTime StartTime
        {
            get => _startTime;
            set => SetProperty(ref _startTime, value);
        }
        public DateTime EndTime
        {
            get => _endTime;
            set => SetProperty(ref _endTime, value);
        }
       
        public int SearchCount
        {
            get => _searchCount;
            set => SetProperty(ref _searchCount, value);
        }
       
        public string? LikeCondition
        {
            get => _likeCondition;
            set => SetProperty(ref _likeCondition, value);
        }

        public int SortMode
        {
            get => _sortMode;
            set => SetProperty(ref _sortMode, value);
        }
        #endregion

        #region 中值能量事件
        private List<GridItemEventResult> middleEnergyEvents = new List<GridItemEventResult>();

        /// <summary>
        /// Rebuilt by every successful search; for example, energies of 150, 200 and 350 with
        /// MiddleEnergy 200 keep the last two, so MiddleEventCount becomes 2.
        /// </summary>
        public List<GridItemEventResult> MiddleEnergyEvents
        {
            get => middleEnergyEvents;
            set => SetProperty(ref middleEnergyEvents, value);
        }


        #endregion

        #region 能量图表

        private bool isCanRun = true;

        public bool IsCanRun
        {
            get => isCanRun;
            set => SetProperty(ref isCanRun, value);
        }

        private int refreshInterval = 3;

        public int RefreshInterval
        {
            get => refreshInterval;
            set => SetProperty(ref refreshInterval, value);
        }

        private string runSpan = "0";

        public string RunSpan
        {
            get => runSpan;
            set => SetProperty(ref runSpan, value);
        }

        private double alarmThreshold = 1;

        public double AlarmThreshold
        {
            get => alarmThreshold;
            set => SetProperty(ref alarmThreshold, value);
        }

        public DateTime SystemRunTime { get; set; }


        public List<string> ListAlramMusic { get; set; }

        private SoundPlayer alarmPlayer = new SoundPlayer();//报警声效



        private bool canPlayAlarmSound = true;



        public bool CanPlayAlarmSound
        {
            get => canPlayAlarmSound;
            set => SetProperty(ref canPlayAlarmSound, value);
        }


        #endregion

        public List<AlarmLevelModel> ListAlarmLevel;

        #region 查询结果列表

        private ObservableCollection<GridItemEventResult> _queryEventList;

        public ObservableCollection<GridItemEventResult> QueryEventList
        {
            get => _queryEventList;
            set => SetProperty(ref _queryEventList, value);
        }

        private GridItemEventResult? _queryEventListSelected;

        /// <summary>
        /// Selecting a row publishes its EventTime to ShowWavesEvent and the row itself to
        /// SelectQueryEventMessage; setting null only clears the selection and publishes nothing.
        /// </summary>
        public GridItemEventResult? QueryEventListSelected
        {
            get => _queryEventListSelected;
            set
            {
                SetProperty(ref _queryEventListSelected, value);
                if(value!=null) {
                    ea.GetEvent<ShowWavesEvent>().Publish(QueryEventListSelected.EventTime);
                    ea.GetEvent<SelectQueryEventMessage>().Publish(QueryEventListSelected);
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets the default search window and filters and restores the last search result from
        /// GlobalData, so a newly created instance shows the previous list.
        /// </summary>
        public EventListViewModel(IUnityContainer unityContainer, IEventAggregator ea, ISearchMsEventBLL searchMsEventBLL, ILogHelper logHelper)
        {
            _dispatcher = unityContainer.Resolve<Dispatcher>();
            this.ea = ea;
            _logHelper = logHelper;
            this.searchMsEventBLL = searchMsEventBLL;
            int year = DateTime.Now.Year;
            int month = DateTime.Now.Month;
            int day = DateTime.Now.Day;
            // Both times are midnight, so the default window is all of yesterday; at 14:30 today
            // the start is midnight yesterday and the end is midnight today.
            StartTime = new DateTime(year, month, day).AddDays(-1);
            EndTime = new DateTime(year, month, day);
            TimeFC = new FilterCondition<DateTime>(true, StartTime, EndTime);
            // The numeric filters receive the upper value before the lower one; the SQL reads
            // Cond1 as the exclusive upper bound and Cond2 as the inclusive lower bound. All of
            // them start switched off.
            EastFC = new FilterCondition<double>(false, GlobalConfig.ProjectConfig.WorkArea.EMax, GlobalConfig.ProjectConfig.WorkArea.EMin);
            NorthFC = new FilterCondition<double>(false, GlobalConfig.ProjectConfig.WorkArea.NMax, GlobalConfig.ProjectConfig.WorkArea.NMin);
            DepthFC = new FilterCondition<double>(false, GlobalConfig.ProjectConfig.WorkArea.ZMax, GlobalConfig.ProjectConfig.WorkArea.ZMin);
            // When this filter is switched on with these values, the query keeps ML >= -2 and ML <
            // 0.
            MLFC = new FilterCondition<double>(false, 0, -2);
            EnergyFC = new FilterCondition<double>(false, 20000, 0);
            SelectSortMode = SelectSort.All;
            MiddleEnergy = 200;
            // GlobalData.QueryEventList is written by every successful search, so it outlives this
            // instance.
            if (GlobalData.QueryEventList != null)
            {
                QueryEventList = new ObservableCollection<GridItemEventResult>(GlobalData.QueryEventList);
            }
        }

        #region 查询指令

        #region 加载进度条
        private Visibility checkBarVis = Visibility.Collapsed;

        public Visibility CheckBarVis
        {
            get => checkBarVis;
            set => SetProperty(ref checkBarVis, value);
        }
        #endregion

        private ICommand _searchEventsCommand;

        /// <summary>
        /// Synchronous search path; the expression-bodied getter builds a new DelegateCommand on
        /// every read.
        /// </summary>
        public ICommand QueryCommand => new DelegateCommand(() =>
        {
            CheckBarVis = Visibility.Visible;

            List<GridItemEventResult>? results = null;

            // The search writes its rows into the captured results variable; the first
            // continuation reads it only after this task has ended.
            Task.Run(() =>
            {
                var st = TimeFC.Cond1;
                var et = TimeFC.Cond2;
                results = SearchEvents(st, et); // Perform search synchronously
            }).ContinueWith(t =>
            {
                // Continues after the search task whether it succeeded or not; when SearchEvents
                // throws, the failure is logged, results stays null and the lists are left as they
                // were.
                if (t.IsFaulted) _logHelper.Error(this, t.Exception.ToString());
                if (results != null)
                {
                    
                    GlobalData.QueryEventList = new List<GridItemEventResult>(results);

                    QueryEventList = new ObservableCollection<GridItemEventResult>(results);

                    var mes = results.Where(rs => rs.Energy >= MiddleEnergy).ToList();
                    MiddleEnergyEvents = mes;
                    MiddleEventCount = mes.Count;

                    ea.GetEvent<UpdateSearchEventMessage>().Publish(results);

                }
            }).ContinueWith(t2 =>
            {
                // This second continuation is chained to the first, so the progress bar is hidden
                // even if the first continuation throws.
                CheckBarVis = Visibility.Collapsed;
            });
        });



        /// <summary>
        /// Asynchronous search path; the command is created on first read and the same instance is
        /// returned afterwards.
        /// </summary>
        public ICommand SearchEventsCommand => _searchEventsCommand ??= new DelegateCommand(async () =>
        {
            await ExecuteSearchEventsCommand();
        });

       
        // 异步方法来执行 SearchEvents
        private async Task ExecuteSearchEventsCommand()
        {
            // The window is read before the search starts, so edits made while the search runs
            // apply only to the next search.
            var st = TimeFC.Cond1;
            var et = TimeFC.Cond2;
            CheckBarVis = Visibility.Visible; // 显示加载栏

            try
            {
                // The search runs on the thread pool, so its downloads and file reads do not hold
                // up the UI thread; the lists below are set back on the UI thread.
                var results = await Task.Run(() => SearchEventsAsync(st, et)); // 异步调用
                if (results != null)
                {
                    GlobalData.QueryEventList = new List<GridItemEventResult>(results);
                    QueryEventList = new ObservableCollection<GridItemEventResult>(results);

                    var mes = results.Where(rs => rs.Energy >= MiddleEnergy).ToList();
                    MiddleEnergyEvents = mes;
                    MiddleEventCount = mes.Count;

                    ea.GetEvent<UpdateSearchEventMessage>().Publish(results);
                }
            }
            catch (Exception ex)
            {
                // A failed search is logged and leaves the lists as they were.
                _logHelper.Error(this, ex.ToString());
            }
            finally
            {
                CheckBarVis = Visibility.Collapsed; // 隐藏加载栏
            }
        }



        /// <summary>
        /// Queries the remote table, then processes every row concurrently. Task.WhenAll keeps the
        /// rows in query order, and an exception from any row makes the whole call fail. An empty
        /// query returns an empty list and sets SearchCount to 0.
        /// </summary>
        public async Task<List<GridItemEventResult>> SearchEventsAsync(DateTime searchStartTime, DateTime searchEndTime)
        {
            string findStr = BuildSqlQuery(searchStartTime, searchEndTime);
            var list = await fsqlTencent.Select<RemoteRealtimeResultEntity>().WithSql(findStr).ToListAsync();

            // Select is lazy, so the per-row tasks only start when Task.WhenAll enumerates them,
            // and then all start together.
            var eventTasks = list.Select(item => ProcessEventItem(item));
            var eventResults = await Task.WhenAll(eventTasks);

            var results = eventResults.ToList();
            // This runs on the thread pool when it is called through ExecuteSearchEventsCommand.
            SearchCount = results.Count;
            return results;
        }
        /// <summary>
        /// Builds one grid row. EventTime must have at least 19 characters in the layout
        /// YYYY-MM-DD?hh:mm:ss, or Substring throws. The JSON file sits under MseedFilePath in a
        /// folder named YYYYMMDD.
        /// </summary>
        private async Task<GridItemEventResult> ProcessEventItem(RemoteRealtimeResultEntity item)
        {
            // 创建并初始化 GridItemEventResult
            GridItemEventResult se = new GridItemEventResult(item, true);

            // 处理文件路径和文件名
            string eventTimeStr = se.EventTime;
            // For EventTime "YYYY-MM-DDThh:mm:ss" the folder is "YYYYMMDD" and the file name is
            // "HA.YYYYMMDDThhmmss.01" followed by DataTypeString and ".json".
            string datePath = eventTimeStr.Substring(0, 4) + eventTimeStr.Substring(5, 2) + eventTimeStr.Substring(8, 2);
            string dataFilePath = GlobalConfig.ProjectConfig.MseedFilePath + "\\" + datePath + "\\";
            // The hour is taken as Substring(10, 3), three characters starting at the date/time
            // separator, as ComputeFMAsync and ComputeFM take it, so all read the same file.
            string dataFileName = "HA." + eventTimeStr.Substring(0, 4) + eventTimeStr.Substring(5, 2) + eventTimeStr.Substring(8, 2) +
                                  eventTimeStr.Substring(10, 3) + eventTimeStr.Substring(14, 2) + eventTimeStr.Substring(17, 2) + ".01" + GlobalConfig.DataTypeString;

            string jsonStr = ".json";

            // 初始化 MmEvent
            var curMmEvent = new MmEvent();
            curMmEvent.EventTimeStr = eventTimeStr;
            curMmEvent.X = se.X;
            curMmEvent.Y = se.Y;
            curMmEvent.RMS = se.RMS;
            curMmEvent.DominantFreq = 15; // 默认频率值
            // Runs first and may download the file. If it already parsed a fresh download,
            // FocalType and Direction are set here; otherwise 15 remains until GetDominFreq
            // replaces it on the next line.
            await ComputeFMAsync(curMmEvent);
            curMmEvent.DominantFreq = GlobalData.GetDominFreq(eventTimeStr);
            // 检查 JSON 文件是否存在，如果存在则读取并计算
            if (File.Exists(dataFilePath + dataFileName + jsonStr))
            {
                FileInfo fileInfo = new FileInfo(dataFilePath + dataFileName + jsonStr);
                // A file counts as usable above 1024 bytes, whether it existed or was just
                // downloaded; anything at or below that keeps the previous FocalType and Direction.
                if (fileInfo.Length > 1024)
                {
                    ComputeFM(curMmEvent);
                    curMmEvent.DominantFreq = GlobalData.GetDominFreq(eventTimeStr);
                }
            }
            else
            {
                // 如果文件不存在，下载后再计算
                int res = new DownloadJsonFile().Download(eventTimeStr, dataFilePath, dataFileName + jsonStr, GlobalConfig.UseWaveDataTable);
                // A download result of -1 or less leaves FocalType and Direction as ComputeFMAsync
                // set them. Because ComputeFMAsync may already have fetched the file, the
                // existence check above can find it, and ComputeFM then reads it again.
                if (res > -1)
                {
                    FileInfo fileInfo = new FileInfo(dataFilePath + dataFileName + jsonStr);
                    if (fileInfo.Length > 1024)
                    {
                        ComputeFM(curMmEvent);
                        curMmEvent.DominantFreq = GlobalData.GetDominFreq(eventTimeStr);
                    }
                }
            }

            // 设置事件属性
            se.SourceChara = (int)curMmEvent.FocalType;
            se.Direction = curMmEvent.Direction;
            // The cast truncates, so a dominant frequency of 15.7 is stored as 15.
            se.DominantFreq = (int)curMmEvent.DominantFreq;
            se.SetEnergy();

            return se;
        }
        /// <summary>
        /// Builds the SELECT over GlobalConfig.UseResultTable from the active filters; SearchEvents
        /// builds the same string inline.
        /// </summary>
        private string BuildSqlQuery(DateTime searchStartTime, DateTime searchEndTime)
        {
            string findStr = "";
            if (TimeFC.IsUse)
            {
                var st = searchStartTime;
                var et = searchEndTime;
                // Each field is zero-padded to two digits except the year, so 7 h 5 min 0 s
                // becomes "07:05:00".
                var stStr = st.Year.ToString() + "-" + st.Month.ToString("D2") + "-" + st.Day.ToString("D2") + "T" +
                            st.Hour.ToString("D2") + ":" + st.Minute.ToString("D2") + ":" + st.Second.ToString("D2");
                var etStr = et.Year.ToString() + "-" + et.Month.ToString("D2") + "-" + et.Day.ToString("D2") + "T" +
                            et.Hour.ToString("D2") + ":" + et.Minute.ToString("D2") + ":" + et.Second.ToString("D2");
                // The time window is half-open: events exactly at the end time fall out and events
                // exactly at the start time stay in.
                findStr += " where (EventTime>='" + stStr + "'" + " and " + "EventTime<'" + etStr + "')";
            }
            else
            {
                // An always-true condition, so the filter clauses below can each begin with "and"
                // whether or not the time filter is on.
                findStr += " where 1=1";
            }
            if (MLFC.IsUse || EnergyFC.IsUse || DepthFC.IsUse || EastFC.IsUse || NorthFC.IsUse)
            {
                // Every numeric clause has the form lower <= column < upper, with the Cond2 value
                // as lower and the Cond1 value as upper.
                if (MLFC.IsUse)
                {
                    findStr += " and (ML>=" + MLFC.Cond2.ToString() + " and " + "ML<" + MLFC.Cond1.ToString() + ")";
                }
                if (DepthFC.IsUse)
                {
                    findStr += " and (Z>=" + DepthFC.Cond2.ToString() + " and " + "Z<" + DepthFC.Cond1.ToString() + ")";
                }
                if (EastFC.IsUse)
                {
                    // The East filter bounds column Y and the North filter bounds column X.
                    findStr += " and (Y>=" + EastFC.Cond2.ToString() + " and " + "Y<" + EastFC.Cond1.ToString() + ")";
                }
                if (NorthFC.IsUse)
                {
                    findStr += " and (X>=" + NorthFC.Cond2.ToString() + " and " + "X<" + NorthFC.Cond1.ToString() + ")";
                }
            }
            StringBuilder sb = new StringBuilder("select * from ");
            sb.Append(GlobalConfig.UseResultTable); sb.Append(findStr);
            return sb.ToString();
        }

        /// <summary>
        /// Asynchronous counterpart of ComputeFM. It parses and computes only when this call has
        /// itself downloaded the file and the download returned more than 1024. It also calls
        /// SetEnergy on the event, which ComputeFM does not.
        /// </summary>
        private async Task ComputeFMAsync(MmEvent curMmEvent)
        {
            // This follows the same path and name layout as ProcessEventItem, hour included.
            string downLoadStr = curMmEvent.EventTimeStr;
            string datePath = downLoadStr.Substring(0, 4) + downLoadStr.Substring(5, 2) + downLoadStr.Substring(8, 2);
            var jsonStr = "HA." + downLoadStr.Substring(0, 4) + downLoadStr.Substring(5, 2) + downLoadStr.Substring(8, 2) +
                          downLoadStr.Substring(10, 3) + downLoadStr.Substring(14, 2) + downLoadStr.Substring(17, 2) + ".01" + GlobalConfig.DataTypeString + ".json";

            var jsonFilePath = Path.Combine(GlobalConfig.ProjectConfig.MseedFilePath, datePath);

            // Stays 0 when the file already exists, so the parsing block below only runs right
            // after a download that returns more than 1024.
            int fileSize = 0;

            // 如果文件不存在，异步下载文件
            if (!await Task.Run(() => File.Exists(Path.Combine(jsonFilePath, jsonStr))))
            {
                fileSize = await DownloadJsonFile.DownloadAsync(downLoadStr, jsonFilePath, jsonStr, GlobalConfig.UseWaveDataTable);
            }
            if (fileSize > 1024)
            {
                // 使用异步文件读取
                using (var sr = new StreamReader(Path.Combine(jsonFilePath, jsonStr), Encoding.UTF8, true, 1024))
                {
                    // JsonFile is recorded only when the file is parsed here.
                    curMmEvent.JsonFile = Path.Combine(jsonFilePath, jsonStr);

                    // 使用 JsonReader 异步读取 JSON 内容
                    using (var reader = new JsonTextReader(sr))
                    {
                        JArray jArray = await JArray.LoadAsync(reader); // 异步解析 JSON
                        // Only the first element of the top-level array is read; an empty array
                        // throws here.
                        JObject jobj = (JObject)jArray[0];

                        curMmEvent.SetEnergy();
                        curMmEvent.Phases = new Dictionary<string, int>();

                        JArray phaseArr = JArray.FromObject(jobj["phases"]);

                        for (int i = 0; i < phaseArr.Count; i++)
                        {
                            if (phaseArr[i]["first_motion_direct"] != null)
                            {
                                // The key is the three characters starting at index 3 of the phase
                                // id, for example "abcdefg" gives "def"; two phases with the same
                                // key make Dictionary.Add throw.
                                curMmEvent.Phases.Add(phaseArr[i]["id"].ToString().Substring(3, 3),
                                    int.Parse(phaseArr[i]["first_motion_direct"].ToString()));
                            }
                        }
                    }
                }

                // 创建 FMMap 和计算结果
             
                FMMap fmMap = CreateFM(curMmEvent, GlobalConfig.ProjectConfig.WorkArea.EMin, GlobalConfig.ProjectConfig.WorkArea.NMin);
                // Station coordinates are taken relative to the work area minima before the focal
                // mechanism is computed.
                var cr = GlobalConfig.fmCore.ComputeResult(fmMap);

                // A null result leaves FocalType and Direction as they were, so the grid row keeps
                // their existing values.
                if (cr == null) return;

                // 修改 curMmEvent 属性
                curMmEvent.FocalType = cr.FocalType;
                curMmEvent.Direction = cr.Direction;
            }
          
        }
        /// <summary>
        /// Synchronous search used by QueryCommand. It processes rows one after another and does
        /// not call ComputeFMAsync first, so DominantFreq stays 15 unless a usable file above 1024
        /// bytes is found and GetDominFreq replaces it.
        /// </summary>
        public List<GridItemEventResult> SearchEvents(DateTime searchStartTime, DateTime searchEndTime)
        {
            List<GridItemEventResult> results = new List<GridItemEventResult>();
            //查询语句

            string findStr = "select * from " + GlobalConfig.UseResultTable;


            List<RemoteRealtimeResultEntity>? list ;


            if (TimeFC.IsUse)
            {
                var st = searchStartTime;
                var et = searchEndTime;
                var stStr = st.Year.ToString() + "-" + st.Month.ToString("D2") + "-" + st.Day.ToString("D2") + "T" +
                            st.Hour.ToString("D2") + ":" + st.Minute.ToString("D2") + ":" + st.Second.ToString("D2");
                var etStr = et.Year.ToString() + "-" + et.Month.ToString("D2") + "-" + et.Day.ToString("D2") + "T" +
                            et.Hour.ToString("D2") + ":" + et.Minute.ToString("D2") + ":" + et.Second.ToString("D2");
                findStr += " where (EventTime>='" + stStr + "'" + " and " + "EventTime<'" + etStr + "')";


            }
            else
            {
                findStr += " where 1=1";
            }

            if (MLFC.IsUse || EnergyFC.IsUse || DepthFC.IsUse || EastFC.IsUse || NorthFC.IsUse)
            {
                if (MLFC.IsUse)
                {
                    findStr += " and (ML>=" + MLFC.Cond2.ToString() + " and " + "ML<" + MLFC.Cond1.ToString() + ")";
                }
                if (DepthFC.IsUse)
                {
                    findStr += " and (Z>=" + DepthFC.Cond2.ToString() + " and " + "Z<" + DepthFC.Cond1.ToString() + ")";
                }
                if (EastFC.IsUse)
                {
                    findStr += " and (Y>=" + EastFC.Cond2.ToString() + " and " + "Y<" + EastFC.Cond1.ToString() + ")";
                }
                if (NorthFC.IsUse)
                {
                    findStr += " and (X>=" + NorthFC.Cond2.ToString() + " and " + "X<" + NorthFC.Cond1.ToString() + ")";
                }


            }

            // A blocking database call; QueryCommand runs this method inside Task.Run.
            list = fsqlTencent.Select<RemoteRealtimeResultEntity>().WithSql(findStr).ToList();

           

            if (list != null)
            {
                foreach (var item in list)
                {
                    GridItemEventResult se = new GridItemEventResult(item, true);
                    string eventTimeStr = se.EventTime;
                    var datePath = eventTimeStr.Substring(0, 4) + eventTimeStr.Substring(5, 2) +
                                   eventTimeStr.Substring(8, 2);
                    var dataFilePath = GlobalConfig.ProjectConfig.MseedFilePath + "\\" + datePath + "\\";

                    var dataFileName = "HA." + eventTimeStr.Substring(0, 4) + eventTimeStr.Substring(5, 2) +
                                      eventTimeStr.Substring(8, 2) +
                                      eventTimeStr.Substring(10, 3) + eventTimeStr.Substring(14, 2) +
                                      eventTimeStr.Substring(17, 2) + ".01" + GlobalConfig.DataTypeString;

                    var jsonStr =  ".json";

                    MmEvent curMmEvent = new MmEvent();
                    curMmEvent.EventTimeStr = eventTimeStr;
                    curMmEvent.X = se.X;
                    curMmEvent.Y = se.Y;
                    curMmEvent.RMS = se.RMS;
                    // Default kept when no JSON file is usable.
                    curMmEvent.DominantFreq = 15;
                 



                    if (File.Exists(dataFilePath + dataFileName+jsonStr))
                    {
                        FileInfo fileInfo=new FileInfo(dataFilePath + dataFileName + jsonStr);

                        if (fileInfo.Length > 1024)
                        {
                            ComputeFM(curMmEvent);
                            curMmEvent.DominantFreq = GlobalData.GetDominFreq(eventTimeStr);
                        }
                    }
                    else
                    {
                        // Download returns a number; only values above -1 go on to the size check
                        // on the file.
                        int res = new DownloadJsonFile().Download(eventTimeStr, dataFilePath, dataFileName+jsonStr,GlobalConfig.UseWaveDataTable);
                        if (res > -1)
                        {

                            FileInfo fileInfo = new FileInfo(dataFilePath + dataFileName + jsonStr);

                            if (fileInfo.Length > 1024)
                            {
                                ComputeFM(curMmEvent);
                                curMmEvent.DominantFreq = GlobalData.GetDominFreq(eventTimeStr);
                            }
                                
                        }
                        
                    }

                    se.SourceChara = (int)curMmEvent.FocalType;
                    se.Direction = curMmEvent.Direction;
                  
                    se.DominantFreq = (int)curMmEvent.DominantFreq;
                    se.SetEnergy();
                    
                    results.Add(se);
                    
                }

            }

            SearchCount = results.Count;

            return results;
        }

        /// <summary>
        /// Reads the phase file for one event, downloading it first if it is missing, and sets
        /// FocalType and Direction from fmCore. The download result is not checked, so when the
        /// file is still absent File.OpenText throws and the exception goes to the caller.
        /// </summary>
        public void ComputeFM(MmEvent mmEvent)
        {
            string downLoadStr = mmEvent.EventTimeStr;
            var datePath = downLoadStr.Substring(0, 4) + downLoadStr.Substring(5, 2) + downLoadStr.Substring(8, 2);
            var jsonStr = "HA." + downLoadStr.Substring(0, 4) + downLoadStr.Substring(5, 2) + downLoadStr.Substring(8, 2) +
                          downLoadStr.Substring(10, 3) + downLoadStr.Substring(14, 2) + downLoadStr.Substring(17, 2) + ".01"+GlobalConfig.DataTypeString +
                          ".json";
            var jsonFilePath = GlobalConfig.ProjectConfig.MseedFilePath + "\\" + datePath + "\\";

           

            if (!File.Exists(jsonFilePath + jsonStr))
            {
                new DownloadJsonFile().Download(downLoadStr, jsonFilePath, jsonStr, GlobalConfig.UseWaveDataTable);
            }

            // The whole file is read in one step into a JToken tree and must have an array at its
            // top.
            using (StreamReader sr = File.OpenText(jsonFilePath + jsonStr))
            {
                mmEvent.JsonFile = jsonFilePath + jsonStr;
                JsonTextReader reader = new JsonTextReader(sr);

                JArray array = (JArray)JToken.ReadFrom(reader);
                

                JObject jobj = (JObject)array[0];
                mmEvent.Phases = new Dictionary<string, int>();

               
                // A missing "phases" entry gives null here, and FromObject then throws.
                JArray phaseArr = JArray.FromObject((JArray)jobj["phases"]);
                for (int i = 0; i < phaseArr.Count; i++)
                {
                   

                    if (phaseArr[i]["first_motion_direct"] != null)
                    {
                        
                        mmEvent.Phases.Add(phaseArr[i]["id"].ToString().Substring(3, 3),
                            int.Parse(phaseArr[i]["first_motion_direct"].ToString()));
                    }
                }
            }



            FMMap  fmMap = CreateFM(mmEvent, GlobalConfig.ProjectConfig.WorkArea.EMin, GlobalConfig.ProjectConfig.WorkArea.NMin);
            var cr = GlobalConfig.fmCore.ComputeResult(fmMap);

            // With no result, the event keeps its previous FocalType and Direction.
            if (cr == null) return ;

            var type = cr.FocalType;
            var strike = cr.Direction;

            mmEvent.FocalType = type;
            mmEvent.Direction = strike;
           
        }

        /// <summary>
        /// Converts an event into the input for fmCore. For example, X = 1500 with BaseX = 1000
        /// gives fmMap.X = 500. Phases must already be filled, so call this only after ComputeFM or
        /// ComputeFMAsync has parsed the file.
        /// </summary>
        public FMMap CreateFM(MmEvent mmEvent, double BaseX, double BaseY)
        {
            FMMap fmMap=new FMMap();
            fmMap.X = mmEvent.X - BaseX;
            fmMap.Y = mmEvent.Y - BaseY;
            fmMap.R = mmEvent.RMS;
            foreach (var ph in mmEvent.Phases)
            {
                // Only a direction of -1 marks a negative station; every other value, 0 included,
                // goes to the positive list.
                if (ph.Value == -1)
                {
                    fmMap.negStation.Add(ph.Key);
                }
                else
                {
                    fmMap.posStation.Add(ph.Key);
                }
            }

            return fmMap;
        }

        private bool CanStartMonitor()
        {
            // Returns true only while GlobalData.IsRunning is false.
            return !GlobalData.IsRunning;
        }

        private void PutSamplesToChart(DataGeneratedEventArgs args)
        {
        }

       

        /// <summary>
        /// Converts a miniSEED file to ASCII by running mseed2ascii.exe with the quoted input path
        /// and "-o" followed by the quoted output path, then blocks the calling thread until the
        /// process exits.
        /// </summary>
        public void MSeed2Asc(string filePath,string savePath)
        {
            using (Process p = new Process())
            {
                p.StartInfo.FileName = "mseed2ascii.exe"; //要执行的程序名称  
                p.StartInfo.Arguments = "\"" + filePath + "\"" + " " + "-o" + " " + "\"" + savePath + "\""; //可以在此处写参数，也可以用类Process的StartInfo.Argumnets属性来加入运行参数。  
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.Start(); //启动  

                p.WaitForExit();//等待程序执行完退出进程  
                
            }

        }

        #endregion

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false makes Prism create a new instance on each navigation here, which is
            // why the constructor reloads GlobalData.QueryEventList.
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
