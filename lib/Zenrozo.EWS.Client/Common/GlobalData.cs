/*
 * Shared state for the pages is kept in static fields: lists of received, alarmed and mid events,
 * the alarm planes, query results and counters, and two timeouts read from appSettings.
 * PlanesAddEvent shifts an event into the work-area-relative frame from GlobalConfig and appends
 * it to each valid plane's InRangeEventList. GetDominFreq finds an event's JSON file by slicing
 * the event time string and reduces its phases to one integer. FocalMechanismIndex2String turns a
 * focal code into its display label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Newtonsoft.Json.Linq;
using Zenrozo.EWS.Client.Models;

namespace Zenrozo.EWS.Client.Common
{
    /// <summary>The state the pages share: monitoring, received and alarmed events, planes, the last query.</summary>
    public static class GlobalData
    {
        private static volatile bool _isRunning;
        /// <summary>Monitoring on or off; the title bar's toggle sets it before the start command runs.</summary>
        public static bool IsRunning { get => _isRunning; set => _isRunning = value; }
        public static List<System.Threading.Tasks.Task> TaskList = new List<System.Threading.Tasks.Task>();
        public static List<int> ListAlarmEventId = new List<int>();
        public static List<GridItemEventResult> AlarmEvents = new List<GridItemEventResult>();
        public static List<GridItemEventResult> ReceivedEvents = new List<GridItemEventResult>();
        public static List<GridItemEventResult> MidEventList = new List<GridItemEventResult>();
        public static GridItemEventResult LastEvent = new GridItemEventResult();
        public static List<Plane> AlarmPlanList = new List<Plane>();
        public static int AlarmPlanCount;
        public static int MidEventCount;
        /// <summary>Seconds after which received and alarmed events are dropped (appSettings EventShowTotalSeconds).</summary>
        public static int EventShowTimeout = int.Parse(ConfigurationManager.AppSettings["EventShowTotalSeconds"]);
        /// <summary>Seconds a plane's events stay valid (appSettings ValidSecend).</summary>
        public static int ValidSecend = int.Parse(ConfigurationManager.AppSettings["ValidSecend"]);
        public static int CurAlarmLevelValue;
        private static Brush _curAlarmLevelColor;
        /// <summary>The current alarm level's colour; bound in the early-warning page, so a change is announced.</summary>
        public static Brush CurAlarmLevelColor
        {
            get => _curAlarmLevelColor;
            // The sender is null because the property is static; the event fires on every set,
            // even when the value is unchanged.
            set { _curAlarmLevelColor = value; StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(nameof(CurAlarmLevelColor))); }
        }
        /// <summary>The change event WPF listens to for static properties.</summary>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;
        public static List<GridItemEventResult> QueryEventList { get; set; } = new List<GridItemEventResult>();
        public static bool AppendEvent;
        public static List<int> unbrokenSameFocalList = new List<int>();
        public static int maxUnbrokenFocal { get; set; }
        public static List<int> frequencyList = new List<int>();
        public static int maxFrequency;

        /// <summary>The magnitude levels of the daily report.</summary>
        public static List<ReportEventLevel> ReportEventLevelList = new List<ReportEventLevel>
        {
            new ReportEventLevel { lowerbound = double.MinValue, upperbound = -2, describe = "<负2级", color = "#052d6e" },
            new ReportEventLevel { lowerbound = -2, upperbound = -1, describe = "负2级至负1级", color = "#284a7e" },
            new ReportEventLevel { lowerbound = -1, upperbound = -0.5, describe = "负1级至负0.5级", color = "#ffa200" },
            new ReportEventLevel { lowerbound = -0.5, upperbound = double.MaxValue, describe = "负0.5级以上", color = "#a66a00" },
        };

        /// <summary>Adds the event to every valid plane it lies within GlobalConfig.PlaneDistance of.</summary>
        public static void PlanesAddEvent(GridItemEventResult e)
        {
            // EMin and NMin are subtracted from X and Y, and Z is kept as it is.
            var p = GlobalConfig.AbsoluteCoord2RelativeCoord(e);
            // Invalid planes are skipped, so an event is never added to them.
            foreach (var plane in AlarmPlanList.Where(pl => pl.Valid))
            {
                // A plane built from three points on one line gives a NaN distance, and NaN <=
                // PlaneDistance is false, so that plane gathers nothing.
                if (plane.Distance(p) <= GlobalConfig.PlaneDistance)
                    plane.InRangeEventList.Add(e);
            }
        }

        /// <summary>The trimmed mean of the phases' fmd_semi_period, ×1000, from the event's JSON file; 0 when
        /// the file is missing, short or unreadable, or has three values or fewer.</summary>
        public static int GetDominFreq(string eventTime)
        {
            // The slicing runs outside the try, so a time string shorter than 19 characters throws
            // ArgumentOutOfRangeException to the caller instead of returning 0.
            string folderName = eventTime.Substring(0, 4) +
            eventTime.Substring(5, 2) +
            eventTime.Substring(8, 2);
            // The name is "HA." + yyyyMMdd + the characters at indexes 10–12 (the separator and
            // the hour) + minutes + seconds + ".01" + DataTypeString + ".json".
            string fileName = "HA." + eventTime.Substring(0, 4) +
             eventTime.Substring(5, 2) +
             eventTime.Substring(8, 2) +
             eventTime.Substring(10, 3) +
            eventTime.Substring(14, 2) +
            eventTime.Substring(17, 2) +
            ".01" + GlobalConfig.DataTypeString + ".json"
            ;
            // The file sits in a yyyyMMdd subfolder of MseedFilePath, joined with backslashes.
            string filePath = GlobalConfig.ProjectConfig.MseedFilePath + "\\" + folderName + "\\" + fileName;
            int semi = 0;
            if (File.Exists(filePath))
            {
                FileInfo fileInfo = new FileInfo(filePath);
                // A file shorter than 100 bytes returns 0 without being parsed.
                if (fileInfo.Length < 100)
                {
                    return semi;
                }
                try
                {
                    using (FileStream fs = new FileStream(filePath, FileMode.Open, System.IO.FileAccess.Read))
                    {

                        List<double> values = new List<double>();
                        StreamReader sr = new StreamReader(fs);
                        var myJO = JArray.Parse(sr.ReadToEnd());

                        // Only the first element of the top-level array is read. A missing
                        // "phases" key or a non-array root throws and is caught below, giving 0.
                        JArray ds = JArray.FromObject(myJO[0]["phases"]);
                        for (int i = 0; i < ds.Count; i++)
                        {
                            // Phases without fmd_semi_period are left out, so they shrink the
                            // count rather than adding zeros.
                            if (ds[i]["fmd_semi_period"] != null)
                            {
                                values.Add(double.Parse(ds[i]["fmd_semi_period"].ToString()));
                            }
                        }
                        if (values.Count > 0)
                        {
                            // Worked example: for 0.002, 0.003, 0.004 and 0.009, the min and max
                            // are removed, leaving 0.003 and 0.004. Their mean is 0.0035, and
                            // ×1000 gives 3.5, which the cast truncates to 3.
                            if (values.Count > 3)
                            {
                                double min = values.Min();
                                double max = values.Max();
                                // List.Remove drops only the first match, so a repeated minimum or
                                // maximum keeps its other copies in the mean.
                                values.Remove(min);
                                values.Remove(max);
                                semi = (int)(values.Sum() / values.Count * 1000);

                            }
                        }
                    }

                }
                catch (Exception)
                {

                    // Any failure while opening, parsing or converting returns 0, as the summary
                    // states.
                    return 0;
                }


            }
            return semi;
        }

        /// <summary>
        /// Codes 0–2 match the SourceChara and Plane.focal codes; any other value gets the fallback
        /// label.
        /// </summary>
        public static string FocalMechanismIndex2String(int index)
        {
            switch (index)
            {
                case 0: return "走滑";
                case 1: return "倾滑";
                case 2: return "张性";
                default: return "未识别";
            }
        }
    }
}
