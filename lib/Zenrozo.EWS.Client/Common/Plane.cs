using System;
using System.Collections.Generic;
using System.Numerics;
using Zenrozo.EWS.Client.Models;

namespace Zenrozo.EWS.Client.Common
{
    public class EventFrequency
    {
        public DateTime StartTime { get; set; }
        public int Frequency { get; set; }
    }

    /// <summary>A plane through three mid events; later events near it gather in InRangeEventList.</summary>
    public class Plane
    {
        public int ID { get; set; }
        public GridItemEventResult Event1 { get; set; }
        public GridItemEventResult Event2 { get; set; }
        public GridItemEventResult Event3 { get; set; }
        public Vector3 Pos1 { get; set; }
        public Vector3 Pos2 { get; set; }
        public Vector3 Pos3 { get; set; }
        /// <summary>Focal code 0 strike-slip, 1 dip-slip, 2 tensile.</summary>
        public int focal { get; set; }
        public bool Valid { get; set; } = true;
        public List<GridItemEventResult> InRangeEventList { get; } = new List<GridItemEventResult>();
        public List<EventFrequency> EventFrequencyList { get; set; } = new List<EventFrequency>();
        /// <summary>The plane M·x + N·y + P·z + D = 0.</summary>
        public double M { get; private set; }
        public double N { get; private set; }
        public double P { get; private set; }
        public double D { get; private set; }

        /// <summary>The longest run of consecutive gathered events whose focal code is the plane's.</summary>
        public int MaxUnbrokenSameFocalCount
        {
            get
            {
                int max = 0, run = 0;
                foreach (var e in InRangeEventList)
                {
                    run = e.SourceChara == focal ? run + 1 : 0;
                    max = Math.Max(max, run);
                }
                return max;
            }
        }

        /// <summary>Computes the plane through Pos1, Pos2 and Pos3.</summary>
        public void SetMNPPara()
        {
            Vector3 n = Vector3.Cross(Pos2 - Pos1, Pos3 - Pos1);
            M = n.X;
            N = n.Y;
            P = n.Z;
            D = -Vector3.Dot(n, Pos1);
        }

        /// <summary>Distance of a point from the plane; NaN when the three positions are on one line.</summary>
        public double Distance(Vector3 p) => Math.Abs(M * p.X + N * p.Y + P * p.Z + D) / Math.Sqrt(M * M + N * N + P * P);
    }
}
