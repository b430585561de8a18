using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenrozo.EWS.Client.Models;
using Zenrozo.Microseismic.BaseLib.Models;

namespace Zenrozo.EWS.Client.IBLL
{
    /// <summary>Event queries over the result table, and downloads from the wave table.</summary>
    public interface ISearchMsEventBLL
    {
        /// <summary>Events with start ≤ EventTime &lt; end and mlMin ≤ ML ≤ mlMax, oldest first.</summary>
        List<GridItemEventResult> GetGridEvents(DateTime start, DateTime end, double mlMin, double mlMax);
        /// <summary>The newest n events by EventID, newest first.</summary>
        List<GridItemEventResult> GetLastTopEvents(int n);
        /// <summary>Events whose EventID is above lastEventId, oldest first.</summary>
        List<GridItemEventResult> GetLastEvents(int lastEventId);
        /// <summary>The number of events with start ≤ EventTime &lt; end.</summary>
        Task<int> StatEventCountAsync(DateTime start, DateTime end);
        /// <summary>The event at that time, or null.</summary>
        MmEvent GetEvent(string eventTime);
        /// <summary>Writes the event's waveform to folder + baseName + ".mseed"; returns its length.</summary>
        int DownLoadWavedata(string eventTime, string folder, string baseName, string table);
        /// <summary>Downloads the event's JSON into root\yyyyMMdd\ unless it is there, then calls back with the event.</summary>
        Task DownloadJsonDataAsync(GridItemEventResult e, string root, Action<GridItemEventResult> callback);
    }
}
