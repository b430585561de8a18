using System;
using System.Collections.Generic;
using Zenrozo.EWS.Client.Entity;

namespace Zenrozo.EWS.Client.Models
{
    /// <summary>An event as the pages show it: X is east, Y is north.</summary>
    public class GridItemEventResult
    {
        public GridItemEventResult() { }

        /// <summary>The result table stores X as north and Y as east, so they are swapped here.</summary>
        public GridItemEventResult(RemoteRealtimeResultEntity entity, bool isSelected)
        {
            EventID = entity.EventID;
            EventTime = entity.EventTime;
            OTime = DateTime.Parse(entity.EventTime);
            X = entity.Y;
            Y = entity.X;
            Z = entity.Z;
            ML = (float)entity.ML;
            RMS = entity.RMS;
            LocSta = entity.LocSta;
            IsSelected = isSelected;
        }

        public int EventID { get; set; }
        /// <summary>yyyy-MM-dd HH:mm:ss[.fff]</summary>
        public string EventTime { get; set; }
        public DateTime OTime { get; set; }
        public float ML { get; set; }
        public double Energy { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double RMS { get; set; }
        public int LocSta { get; set; }
        public int DominantFreq { get; set; }
        /// <summary>Focal code 0 strike-slip, 1 dip-slip, 2 tensile.</summary>
        public int SourceChara { get; set; }
        public double Direction { get; set; }
        public string JsonFile { get; set; }
        public Dictionary<string, int> Phases { get; set; } = new Dictionary<string, int>();
        public bool IsSelected { get; set; }

        /// <summary>lg E = 4.83 + 1.47·ML rounded to 4 places; E rounded to a whole number.</summary>
        public void SetEnergy() => Energy = Math.Round(Math.Pow(10, Math.Round(4.83 + 1.47 * ML, 4)), 0);
    }
}
