using FreeSql.DataAnnotations;

namespace Zenrozo.EWS.Client.Entity
{
    /// <summary>A row of the remote result table; X is north and Y is east.</summary>
    [Table(Name = "realtime_result")]
    public class RemoteRealtimeResultEntity
    {
        public int EventID { get; set; }
        public string EventTime { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double ML { get; set; }
        public double RMS { get; set; }
        public int LocSta { get; set; }
        public int MLSta { get; set; }
    }

    /// <summary>A row of the local SQLite result store.</summary>
    public class LocalRealtimeResultEntity
    {
        public int RTEventID { get; set; }
        public string EventTime { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double ML { get; set; }
        public int LocSta { get; set; }
        public int MLSta { get; set; }
    }
}
