using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Windows.Media;
using log4net;
using Newtonsoft.Json;
using Zenrozo.EWS.Client.FocalMechanism.Core;
using Zenrozo.EWS.Client.FocalMechanism.Model;
using Zenrozo.EWS.Client.Models;
using Zenrozo.Microseismic.BaseLib.Models;

namespace Zenrozo.EWS.Client.Common
{
    public class WorkArea
    {
        public double EMin { get; set; }
        public double EMax { get; set; }
        public double NMin { get; set; }
        public double NMax { get; set; }
        /// <summary>Elevation.</summary>
        public double ZMin { get; set; }
        public double ZMax { get; set; }
    }

    /// <summary>The project file: data folders, the CAD drawing, the work area and the stations (upper-case codes).</summary>
    public class ProjectConfig
    {
        public string MseedFilePath { get; set; }
        public string TxtFilePath { get; set; }
        public string CadFileName { get; set; }
        public WorkArea WorkArea { get; set; } = new WorkArea();
        public Dictionary<string, StationModel> StationDic { get; set; } = new Dictionary<string, StationModel>();
    }

    /// <summary>Hands out log4net loggers by name.</summary>
    public class LogObject
    {
        public log4net.ILog Log(string name) => LogManager.GetLogger(typeof(LogObject).Assembly, name);
    }

    /// <summary>
    /// The settings, loaded once from the application's appSettings (a key per member, named
    /// after it) and the project file the key ProjectConfig names, relative to the application
    /// folder.
    /// </summary>
    public static class GlobalConfig
    {
        public static ProjectConfig ProjectConfig = JsonConvert.DeserializeObject<ProjectConfig>(File.ReadAllText(SettingFile("ProjectConfig")));
        public static string DataTypeString = Setting("DataTypeString");
        public static string UseResultTable = Setting("UseResultTable");
        public static string UseWaveDataTable = Setting("UseWaveDataTable");
        public static bool IsDesign = bool.Parse(Setting("IsDesign"));
        public static DateTime DStartTime = DateTime.Parse(Setting("DStartTime"), CultureInfo.InvariantCulture);
        public static int DRefreshInterval = int.Parse(Setting("DRefreshInterval"));
        public static int LoadDataTimeLenMins = int.Parse(Setting("LoadDataTimeLenMins"));
        public static int DataCacheTimeLenMins = int.Parse(Setting("DataCacheTimeLenMins"));
        public static bool IsInitializing;
        public static double InitializingCounter;
        public static double MidML = Number("MidML");
        /// <summary>Only the clock time is used: the report day starts then.</summary>
        public static DateTime DailyReportStartTime = DateTime.Parse(Setting("DailyReportStartTime"), CultureInfo.InvariantCulture);
        public static double DailyReportPlanOffX = Number("DailyReportPlanOffX");
        public static double DailyReportPlanOffY = Number("DailyReportPlanOffY");
        public static string WorkAreaName = Setting("WorkAreaName");
        public static double eventDSize = Number("eventDSize");
        public static int ColorCountDefault = int.Parse(Setting("ColorCountDefault"));
        public static double BaseX = Number("BaseX");
        public static double BaseY = Number("BaseY");
        public static double BaseZ = Number("BaseZ");
        /// <summary>An event joins a plane's InRangeEventList within this distance, in metres.</summary>
        public static double PlaneDistance = Number("PlaneDistance");
        public static LogObject LogObject = new LogObject();
        public static ProcessCore fmCore = CreateFmCore();

        private static Color[] _eventDepthColor;
        private static List<CadLayerModel> _cadLayerConfigs;

        /// <summary>ColorCountDefault + 1 colours from blue (ZMin) through green to red (ZMax).</summary>
        public static Color[] eventDepthColor => _eventDepthColor ??= CreateDepthColors();

        /// <summary>The CAD layers to draw, from the JSON file the key CadLayerConfigs names.</summary>
        public static List<CadLayerModel> CadLayerConfigs =>
            _cadLayerConfigs ??= JsonConvert.DeserializeObject<List<CadLayerModel>>(File.ReadAllText(SettingFile("CadLayerConfigs")));

        /// <summary>The event's position relative to the work area's EMin and NMin.</summary>
        public static Vector3 AbsoluteCoord2RelativeCoord(GridItemEventResult e) =>
            new Vector3((float)(e.X - ProjectConfig.WorkArea.EMin), (float)(e.Y - ProjectConfig.WorkArea.NMin), (float)e.Z);

        private static string Setting(string key) =>
            ConfigurationManager.AppSettings[key] ?? throw new ConfigurationErrorsException("appSettings has no key " + key);

        private static double Number(string key) => double.Parse(Setting(key), CultureInfo.InvariantCulture);

        private static string SettingFile(string key) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Setting(key));

        /// <summary>Built as FocalMechanismView.SetFacotry builds its own: the grid spans the work area, stations sit at E-EMin, N-NMin.</summary>
        private static ProcessCore CreateFmCore()
        {
            var area = ProjectConfig.WorkArea;
            var grid = new FmGrid { xmin = 0, xmax = area.EMax - area.EMin, ymin = 0, ymax = area.NMax - area.NMin, StationCount = ProjectConfig.StationDic.Count };
            int i = 0;
            foreach (var s in ProjectConfig.StationDic)
                grid.StationList.Add(new FMStation(i++, s.Key, s.Value.E - area.EMin, s.Value.N - area.NMin));
            grid.initZeroCenter();
            grid.computeDistance();
            return new ProcessCore(grid);
        }

        private static Color[] CreateDepthColors()
        {
            var colors = new Color[ColorCountDefault + 1];
            for (int i = 0; i <= ColorCountDefault; i++)
            {
                // Hue runs from 240 (blue) down to 0 (red).
                double hue = 240.0 * (1 - (double)i / Math.Max(1, ColorCountDefault)) / 60;
                byte Channel(double n) => (byte)(255 * (1 - Math.Max(0, Math.Min(Math.Min((n + hue) % 6, 4 - (n + hue) % 6), 1))));
                colors[i] = Color.FromRgb(Channel(5), Channel(3), Channel(1));
            }
            return colors;
        }
    }
}
