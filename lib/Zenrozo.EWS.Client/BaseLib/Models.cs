using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Zenrozo.Microseismic.BaseLib.Models
{
    /// <summary>Focal mechanism codes: 0 strike-slip, 1 dip-slip, 2 tensile. Callers spell the first two both ways.</summary>
    public enum FocalMechanismType
    {
        StrikeSlip = 0,
        DipSlip = 1,
        Tensile = 2,
        Tensile_strikeslip = 3,
        BothDip = 4,
        strikeslip = StrikeSlip,
        dipslip = DipSlip,
    }

    /// <summary>A microseismic event with its phases and focal mechanism.</summary>
    public class MmEvent
    {
        private static List<float> _amps = new List<float>();

        public int EventID { get; set; }
        /// <summary>yyyy-MM-dd HH:mm:ss[.fff]</summary>
        public string EventTimeStr { get; set; }
        public DateTime EventTime { get; set; }
        /// <summary>East.</summary>
        public double X { get; set; }
        /// <summary>North.</summary>
        public double Y { get; set; }
        public double Z { get; set; }
        public double ML { get; set; }
        public double RMS { get; set; }
        public int LocSta { get; set; }
        public int MLSta { get; set; }
        public double Energy { get; set; }
        public double DominantFreq { get; set; }
        public Dictionary<string, int> Phases { get; set; } = new Dictionary<string, int>();
        public string JsonFile { get; set; }
        public string AsciiFile { get; set; }
        public FocalMechanismType FocalType { get; set; }
        /// <summary>Strike azimuth in degrees, clockwise from north.</summary>
        public double Direction { get; set; }

        /// <summary>lg E = 4.83 + 1.47·ML rounded to 4 places; E rounded to a whole number.</summary>
        public void SetEnergy() => Energy = Math.Round(Math.Pow(10, Math.Round(4.83 + 1.47 * ML, 4)), 0);

        /// <summary>Keeps the amplitudes of the event last read.</summary>
        public static void SetAmp(List<float> amps) => _amps = amps;
    }

    /// <summary>A station: its position, its waveform lists and the queues the playback reads.</summary>
    public class StationModel
    {
        public string Name { get; set; }
        public double E { get; set; }
        public double N { get; set; }
        public double Z { get; set; }
        public string FilePath { get; set; }
        public List<double> dz { get; set; } = new List<double>();
        public List<double> dn { get; set; } = new List<double>();
        public List<double> de { get; set; } = new List<double>();
        public ConcurrentQueue<double> cz { get; } = new ConcurrentQueue<double>();
        public ConcurrentQueue<double> ce { get; } = new ConcurrentQueue<double>();
        public ConcurrentQueue<double> cn { get; } = new ConcurrentQueue<double>();
    }
}

namespace Zenrozo.Microseismic.BaseLib.Entitys
{
    public class MmEventEntity
    {
        public double X { get; set; }
        public double Y { get; set; }
        public DateTime EventTime { get; set; }
        public int LocSta { get; set; }
        public int MLSta { get; set; }
        public double ML { get; set; }
    }
}
