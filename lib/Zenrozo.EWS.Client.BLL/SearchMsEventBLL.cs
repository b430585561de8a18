/*
 * Gets event results from the remote MySQL database through FreeSql and returns them as grid rows
 * or as one MmEvent. It also fetches an event's waveform files. Every query passes through Query,
 * which puts a caller's condition after the configured result table and binds values as named
 * parameters. ToGrid then wraps each entity row. Downloads are handed to DownloadWavedata and
 * DownloadJsonFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.Entity;
using Zenrozo.EWS.Client.IBLL;
using Zenrozo.EWS.Client.Models;
using Zenrozo.EWS.Client.PageModule.Services;
using Zenrozo.Microseismic.BaseLib.Models;

namespace Zenrozo.EWS.Client.BLL
{
    /// <summary>Event queries over GlobalConfig.UseResultTable and downloads from GlobalConfig.UseWaveDataTable.</summary>
    public class SearchMsEventBLL : ISearchMsEventBLL
    {
        private static List<RemoteRealtimeResultEntity> Query(string where, Dictionary<string, object> parms) =>
            FreeSqlTencent.tencentRemoteMySQL.Select<RemoteRealtimeResultEntity>()
                .WithSql("select * from " + GlobalConfig.UseResultTable + " where " + where, parms).ToList();

        private static List<GridItemEventResult> ToGrid(List<RemoteRealtimeResultEntity> rows) =>
            rows.Select(r => new GridItemEventResult(r, true)).ToList();

        /// <summary>
        /// Start is inclusive and end exclusive, so back-to-back windows never share an event. Both
        /// magnitude bounds are inclusive. Rows come oldest first.
        /// </summary>
        public List<GridItemEventResult> GetGridEvents(DateTime start, DateTime end, double mlMin, double mlMax) =>
            ToGrid(Query("EventTime>=@st and EventTime<@et and ML>=@mlMin and ML<=@mlMax order by EventTime",
                new Dictionary<string, object> { ["st"] = start, ["et"] = end, ["mlMin"] = mlMin, ["mlMax"] = mlMax }));

        /// <summary>
        /// Gives the n rows with the highest EventID, newest first. The "1=1" fills the where
        /// clause that Query always writes.
        /// </summary>
        public List<GridItemEventResult> GetLastTopEvents(int n) =>
            ToGrid(Query("1=1 order by EventID desc limit @n", new Dictionary<string, object> { ["n"] = n }));

        /// <summary>
        /// Gives only rows after lastEventId, in ascending order, so the last row returned holds
        /// the highest ID seen.
        /// </summary>
        public List<GridItemEventResult> GetLastEvents(int lastEventId) =>
            ToGrid(Query("EventID>@id order by EventID", new Dictionary<string, object> { ["id"] = lastEventId }));

        /// <summary>
        /// Counts by fetching just the EventID column for the window and taking the list length. It
        /// uses the same half-open window as GetGridEvents.
        /// </summary>
        public async Task<int> StatEventCountAsync(DateTime start, DateTime end) =>
            (await FreeSqlTencent.tencentRemoteMySQL.Select<RemoteRealtimeResultEntity>()
                .WithSql("select EventID from " + GlobalConfig.UseResultTable + " where EventTime>=@st and EventTime<@et",
                    new Dictionary<string, object> { ["st"] = start, ["et"] = end }).ToListAsync()).Count;

        public MmEvent GetEvent(string eventTime)
        {
            // The time text must match exactly. No row gives null, and if several rows match, only
            // the first is used.
            var row = Query("EventTime=@t", new Dictionary<string, object> { ["t"] = eventTime }).FirstOrDefault();
            if (row == null)
                return null;
            var e = new MmEvent
            {
                EventID = row.EventID,
                EventTimeStr = row.EventTime,
                EventTime = DateTime.Parse(row.EventTime),
                X = row.Y,
                Y = row.X,
                Z = row.Z,
                ML = row.ML,
                RMS = row.RMS,
                LocSta = row.LocSta,
                MLSta = row.MLSta,
            };
            e.SetEnergy();
            return e;
        }

        /// <summary>
        /// Returns whatever DownloadWavedata.Download returns. The file written is baseName plus
        /// ".mseed" inside folder.
        /// </summary>
        public int DownLoadWavedata(string eventTime, string folder, string baseName, string table) =>
            new DownloadWavedata().Download(eventTime, folder, baseName + ".mseed", table);

        public async Task DownloadJsonDataAsync(GridItemEventResult e, string root, Action<GridItemEventResult> callback)
        {
            string t = e.EventTime;
            // For time text laid out as yyyy-MM-dd HH:mm:ss, this takes the characters at 0–3, 5–6
            // and 8–9, giving a yyyyMMdd folder name. The next line keeps index 10, the separator,
            // together with the hour.
            string day = t.Substring(0, 4) + t.Substring(5, 2) + t.Substring(8, 2);
            string name = "HA." + day + t.Substring(10, 3) + t.Substring(14, 2) + t.Substring(17, 2) + ".01" + GlobalConfig.DataTypeString + ".json";
            // Root and day are joined by plain concatenation, so root must end with a path
            // separator. The file is fetched only when it is absent, and the callback runs in both
            // cases, after any download finishes.
            if (!File.Exists(Path.Combine(root + day, name)))
                await DownloadJsonFile.DownloadAsync(t, root + day, name, GlobalConfig.UseWaveDataTable);
            callback(e);
        }
    }
}
