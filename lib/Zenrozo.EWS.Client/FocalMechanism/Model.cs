/*
 * Data shapes for the focal mechanism solver. They cover its input (event position and the
 * stations split by first-motion sign), its result, the station grid around a centre, and points
 * and lines for fracture traces. FmGrid needs its bounds set and initZeroCenter called before
 * computeDistance, which fills each station's Distance from that centre.
 */
using System;
using System.Collections.Generic;
using Zenrozo.Microseismic.BaseLib.Models;

namespace Zenrozo.EWS.Client.FocalMechanism.Model
{
    /// <summary>The solver's input: the event's position (relative to the work area's EMin/NMin)
    /// and the stations whose first motion was positive or negative.</summary>
    public class FMMap
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double R { get; set; }
        public List<string> posStation { get; set; } = new List<string>();
        public List<string> negStation { get; set; } = new List<string>();
    }

    public class ComputationResult
    {
        public FocalMechanismType FocalType { get; set; }
        /// <summary>Strike azimuth in degrees in [0, 180), clockwise from north.</summary>
        public double Direction { get; set; }
    }

    public class FMStation
    {
        public FMStation(int index, string name, double x, double y)
        {
            Index = index;
            Name = name;
            X = x;
            Y = y;
        }

        public int Index { get; }
        public string Name { get; }
        public double X { get; }
        public double Y { get; }
        /// <summary>Distance from the grid centre, set by <see cref="FmGrid.computeDistance"/>.</summary>
        public double Distance { get; set; }
    }

    /// <summary>The solver grid and its stations.</summary>
    public class FmGrid
    {
        public double xmin { get; set; }
        public double xmax { get; set; }
        public double ymin { get; set; }
        public double ymax { get; set; }
        /// <summary>
        /// StationCount is a separate number and is not kept in step with StationList here.
        /// </summary>
        public int StationCount { get; set; }
        public List<FMStation> StationList { get; set; } = new List<FMStation>();
        public double CenterX { get; private set; }
        public double CenterY { get; private set; }

        public void initZeroCenter()
        {
            // The centre is the middle of the bounds: xmin 0, xmax 400, ymin 0, ymax 300 give
            // (200, 150).
            CenterX = (xmin + xmax) / 2;
            CenterY = (ymin + ymax) / 2;
        }

        public void computeDistance()
        {
            // Plane distance from the centre: a station at (500, 550) is 500 from (200, 150).
            // Before initZeroCenter runs, the centre is (0, 0).
            foreach (var s in StationList)
                s.Distance = Math.Sqrt((s.X - CenterX) * (s.X - CenterX) + (s.Y - CenterY) * (s.Y - CenterY));
        }
    }

    public class FracturePoint
    {
        public FracturePoint() { }
        public FracturePoint(float x, float y) { X = x; Y = y; }
        /// <summary>
        /// These are single-precision, unlike the double coordinates of the other types.
        /// </summary>
        public float X { get; set; }
        public float Y { get; set; }
    }

    public class FractureLine
    {
        public FracturePoint p1 { get; set; }
        public FracturePoint p2 { get; set; }
    }
}
