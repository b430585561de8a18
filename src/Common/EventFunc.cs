/*
 * Computes a focal mechanism for a seismic event, with parallel code paths for MmEvent and
 * GridItemEventResult objects. Each ComputeFM builds a local JSON path from the event time and
 * downloads the file if it is absent. It then reads per-station first-motion polarities from the
 * file's first element and passes them, with the event's offset position and RMS, to CreateFM.
 * GlobalConfig.fmCore turns that map into a result, and the result's focal type and direction are
 * written back onto the event. GetEnergy derives energy from local magnitude.
 */
using MySqlX.XDevAPI.Relational;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.FocalMechanism.Model;
using Zenrozo.EWS.Client.Models;
using Zenrozo.EWS.Client.PageModule.Services;
using Zenrozo.EWS.Client.PageModule.ViewModels;

namespace Zenrozo.EWS.Client.PageModule.Common
{
    public class EventFunc
    {
        /// <summary>
        /// 震源机制解
        /// </summary>
        /// <param name="mmEvent"></param>
        public static void ComputeFM(Zenrozo.Microseismic.BaseLib.Models.MmEvent mmEvent)
        {
            string eventTime = mmEvent.EventTimeStr;
            // The time text must have at least 19 characters. The folder name keeps characters
            // 0–3, 5–6 and 8–9, dropping the separators at positions 4 and 7.
            string mseedDirectory = eventTime.Substring(0, 4) + eventTime.Substring(5, 2) + eventTime.Substring(8, 2);
            // The file name adds characters 10–12, 14–15 and 17–18 to the same date part, dropping
            // positions 13 and 16, then appends ".01" and the configured data type suffix.
            string mseedFile = "HA." + eventTime.Substring(0, 4) + eventTime.Substring(5, 2) + eventTime.Substring(8, 2) + eventTime.Substring(10, 3) + eventTime.Substring(14, 2) + eventTime.Substring(17, 2) + ".01" + GlobalConfig.DataTypeString + ".json";
            string path = GlobalConfig.ProjectConfig.MseedFilePath + @"\" + mseedDirectory + @"\";
            // Download runs only when the file is missing. If the file still does not exist
            // afterwards, File.OpenText below throws FileNotFoundException.
            if (!File.Exists(path + mseedFile))
            {
                var download = new DownloadJsonFile();
                download.Download(eventTime, path, mseedFile, GlobalConfig.UseWaveDataTable);
            }
            using (StreamReader s = File.OpenText(path + mseedFile))
            {
                // This is set only after the file has opened.
                mmEvent.JsonFile = path + mseedFile;
                using (JsonTextReader jt = new JsonTextReader(s))
                {
                    // The root must be a JSON array whose first element is an object, or the casts
                    // throw InvalidCastException. Later elements are ignored.
                    var jarr = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.Linq.JObject.ReadFrom(jt);
                    var js = (Newtonsoft.Json.Linq.JObject)jarr[0];
                    mmEvent.Energy = GetEnergy(mmEvent.ML);
                    // A new dictionary replaces any earlier phases, so running this again does not
                    // merge stations.
                    mmEvent.Phases = new Dictionary<string, int>();
                    var fmphases = Newtonsoft.Json.Linq.JArray.FromObject(js["phases"]);
                    for (int i=0;i<fmphases.Count;i++)
                    {
                        // Phases without a first_motion_direct property are skipped. The key is
                        // characters 3–5 of the phase id, and a repeated key makes Dictionary.Add
                        // throw.
                        if (fmphases[i]["first_motion_direct"] != null)
                            mmEvent.Phases.Add(fmphases[i]["id"].ToString().Substring(3, 3), int.Parse(fmphases[i]["first_motion_direct"].ToString()));
                    }
                }
            }
            Zenrozo.EWS.Client.FocalMechanism.Model.FMMap fmMap = CreateFM(mmEvent, GlobalConfig.ProjectConfig.WorkArea.EMin, GlobalConfig.ProjectConfig.WorkArea.NMin);
            var  result = GlobalConfig.fmCore.ComputeResult(fmMap);
            // On a null result, JsonFile, Energy and Phases have already been updated, but
            // FocalType and Direction keep their previous values.
            if (result == null)
                return;
            
            mmEvent.FocalType = result.FocalType;
            mmEvent.Direction = result.Direction;
           
        }

        /// <summary>
        /// 一键计算
        /// </summary>
        /// <param name="eventResult"></param>
        public static void ComputeFM(Zenrozo.EWS.Client.Models.GridItemEventResult eventResult)
        {
            string eventTime = eventResult.EventTime;
            string mseedDirectory = eventTime.Substring(0, 4) + eventTime.Substring(5, 2) + eventTime.Substring(8, 2);
            string mseedFile = "HA." + eventTime.Substring(0, 4) + eventTime.Substring(5, 2) + eventTime.Substring(8, 2) + eventTime.Substring(10, 3) + eventTime.Substring(14, 2) + eventTime.Substring(17, 2) + ".01" + GlobalConfig.DataTypeString + ".json";
            string path = GlobalConfig.ProjectConfig.MseedFilePath + @"\" + mseedDirectory + @"\";
            if (!File.Exists(path + mseedFile))
            {
                var download = new DownloadJsonFile();
                download.Download(eventTime, path, mseedFile, GlobalConfig.UseWaveDataTable);
            }
            using (StreamReader s = File.OpenText(path + mseedFile))
            {
                eventResult.JsonFile = path + mseedFile;
                using (JsonTextReader jt = new JsonTextReader(s))
                {
                    var jarr = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.Linq.JObject.ReadFrom(jt);
                    var js = (Newtonsoft.Json.Linq.JObject)jarr[0];
                    // Energy here comes from the object's own SetEnergy, not from GetEnergy.
                    eventResult.SetEnergy();
                    eventResult.Phases = new Dictionary<string, int>();
                    var fmphases = Newtonsoft.Json.Linq.JArray.FromObject(js["phases"]);
                    for (int i = 0; i < fmphases.Count; i++)
                    {
                        if (fmphases[i]["first_motion_direct"] != null)
                            eventResult.Phases.Add(fmphases[i]["id"].ToString().Substring(3, 3), int.Parse(fmphases[i]["first_motion_direct"].ToString()));
                    }
                }
            }
            Zenrozo.EWS.Client.FocalMechanism.Model.FMMap fmMap = CreateFM(eventResult, GlobalConfig.ProjectConfig.WorkArea.EMin, GlobalConfig.ProjectConfig.WorkArea.NMin);
            var result = GlobalConfig.fmCore.ComputeResult(fmMap);
            if (result == null)
                return;
            // The focal type is stored as its integer value in SourceChara.
            eventResult.SourceChara = (int)result.FocalType;
            eventResult.Direction = result.Direction;
            
        }

        /// <summary>
        /// Builds the map fmCore consumes, shifting the position so the work area's EMin/NMin
        /// corner becomes the origin: X 500 with EMin 200 gives 300.
        /// </summary>
        public static Zenrozo.EWS.Client.FocalMechanism.Model.FMMap CreateFM(GridItemEventResult gier, double BaseX, double BaseY)
        {
            var fmMap = new Zenrozo.EWS.Client.FocalMechanism.Model.FMMap();
            fmMap.X = gier.X - BaseX;
            fmMap.Y = gier.Y - BaseY;
            fmMap.R = gier.RMS;
            foreach (var phase in gier.Phases)
            {
                // Only -1 counts as a negative first motion; 0, 1 or any other value goes to
                // posStation.
                if (phase.Value == -1)
                {
                    fmMap.negStation.Add(phase.Key);
                }
                else
                {
                    fmMap.posStation.Add(phase.Key);
                }
            }
            return fmMap;
        }

        /// <summary>
        /// Same construction as the GridItemEventResult overload, reading the MmEvent fields.
        /// </summary>
        public static Zenrozo.EWS.Client.FocalMechanism.Model.FMMap CreateFM(Zenrozo.Microseismic.BaseLib.Models.MmEvent mmEvent, double BaseX, double BaseY)
        {
            var fmMap = new Zenrozo.EWS.Client.FocalMechanism.Model.FMMap();
            fmMap.X = mmEvent.X - BaseX;
            fmMap.Y = mmEvent.Y - BaseY;
            fmMap.R = mmEvent.RMS;
            foreach (var phase in mmEvent.Phases)
            {
                if(phase.Value == -1)
                {
                    fmMap.negStation.Add(phase.Key);
                }
                else
                {
                    fmMap.posStation.Add(phase.Key);
                }
            }
            return fmMap;
        }

        /// <summary>
        /// Computes lg E = 4.83 + 1.47·ML, rounded to four decimals, then E = 10^lgE rounded to a
        /// whole number. For ML 1, lg E is 6.3 and E is 1995262.
        /// </summary>
        public static double GetEnergy(double ml)
        {
            var lge = Math.Round((4.83 + (1.47 * ml)), 4);
            return Math.Round(Math.Pow(10,lge),0);
        }

    }
}
