/*
 * Checks the focal mechanism solver and the view model's drawing helpers. Solve places synthetic
 * stations on a 100 m circle around a fixed event and sorts them into the map's positive and
 * negative lists by sign. It then prepares the grid and runs ProcessCore, and each test asserts
 * the mechanism type and direction that come back. The last test calls the drawing methods on a
 * view model whose constructor never ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using OxyPlot.Annotations;
using Xunit;
using Zenrozo.EWS.Client.FocalMechanism.Core;
using Zenrozo.EWS.Client.FocalMechanism.Model;
using Zenrozo.EWS.Client.PageModule.ViewModels;
using Zenrozo.Microseismic.BaseLib.Models;

namespace Zenrozo.EWS.Client.Tests
{
    public class FocalMechanismSolverTests
    {
        private const double EventX = 1000, EventY = 1000;

        /// <summary>Builds the solver as the program does, with one station per (azimuth, sign) 100 m from the event.</summary>
        private static ComputationResult Solve(params (double Azimuth, int Sign)[] stations)
        {
            // The 0..2000 bounds contain the whole ring around the event at (1000, 1000), and
            // StationCount matches the list built below.
            var grid = new FmGrid { xmin = 0, xmax = 2000, ymin = 0, ymax = 2000, StationCount = stations.Length, StationList = new List<FMStation>() };
            var map = new FMMap { X = EventX, Y = EventY };
            for (int i = 0; i < stations.Length; i++)
            {
                // The azimuth is taken clockwise from north: sine gives the X offset and cosine
                // the Y offset, so 90 degrees puts a station 100 m east at (1100, 1000).
                double a = stations[i].Azimuth * Math.PI / 180;
                grid.StationList.Add(new FMStation(i, "S" + i, EventX + 100 * Math.Sin(a), EventY + 100 * Math.Cos(a)));
                (stations[i].Sign > 0 ? map.posStation : map.negStation).Add("s" + i);
            }
            // The grid is prepared with these two calls, in this order, before ProcessCore reads
            // it; NoKnownStationGivesNull follows the same order.
            grid.initZeroCenter();
            grid.computeDistance();
            return new ProcessCore(grid).ComputeResult(map);
        }

        [Fact]
        public void QuadrantSignsGiveStrikeSlipAlongTheNodalLine()
        {
            // Signs at 75, 165, 255 and 345 alternate every 90 degrees, a quadrant pattern. The
            // positive station at 30.5 and the negative one at 29.5 straddle 30, the direction the
            // test expects.
            var result = Solve((75, 1), (165, -1), (255, 1), (345, -1), (30.5, 1), (29.5, -1));
            Assert.Equal(FocalMechanismType.StrikeSlip, result.FocalType);
            Assert.Equal(30, result.Direction);
        }

        [Fact]
        public void SignsSplitByOneLineGiveDipSlipAlongIt()
        {
            // The positive stations fill 100 to 200 degrees and the negative ones 280 to 20, one
            // per side of a single line. The pair at 61 (+) and 59 (-) places that line at 60.
            var result = Solve((100, 1), (150, 1), (200, 1), (280, -1), (330, -1), (20, -1), (61, 1), (59, -1));
            Assert.Equal(FocalMechanismType.dipslip, result.FocalType);
            Assert.Equal(60, result.Direction);
        }

        [Fact]
        public void AllPositiveIsTensile()
        {
            // No station is negative here, and the expected result is Tensile with Direction 0.
            var result = Solve((10, 1), (130, 1), (250, 1));
            Assert.Equal(FocalMechanismType.Tensile, result.FocalType);
            Assert.Equal(0, result.Direction);
        }

        [Fact]
        public void NoKnownStationGivesNull()
        {
            // The map names a station "XYZ" that the grid does not hold, while the grid holds only
            // "ABC"; the solver is expected to return null.
            var grid = new FmGrid { StationList = new List<FMStation> { new FMStation(0, "ABC", 1, 1) } };
            grid.initZeroCenter();
            grid.computeDistance();
            var map = new FMMap();
            map.posStation.Add("XYZ");
            Assert.Null(new ProcessCore(grid).ComputeResult(map));
        }

        [Fact]
        public void TheMapDrawsEachFaultAlongItsStrikeAndTurnsTheOutlineByDirectionInDegrees()
        {
            // The drawing methods use no view-model state; the constructor needs a WPF dispatcher.
            var vm = (FocalMechanismViewModel)RuntimeHelpers.GetUninitializedObject(typeof(FocalMechanismViewModel));
            // Local helper that draws the fault segment from (x1, y1) to (x2, y2) and returns the
            // resulting annotation.
            LineAnnotation Line(float x1, float y1, float x2, float y2) =>
                vm.CreateStrikeSlipModel(new FractureLine { p1 = new FracturePoint(x1, y1), p2 = new FracturePoint(x2, y2) });

            var northSouth = Line(5, 1, 5, 9);
            // Both ends have X 5, so the segment is expected as a vertical annotation at X 5
            // spanning Y 1 to 9.
            Assert.Equal((LineAnnotationType.Vertical, 5d, 1d, 9d), (northSouth.Type, northSouth.X, northSouth.MinimumY, northSouth.MaximumY));
            var eastWest = Line(1, 5, 9, 5);
            Assert.Equal((0d, 5d), (eastWest.Slope, eastWest.Intercept));
            var westward = Line(9, 1, 1, 9);
            // From (9, 1) to (1, 9) the slope is (9 - 1) / (1 - 9) = -1 and the intercept is 1 -
            // (-1 × 9) = 10. The X range still comes out ordered, 1 to 9.
            Assert.Equal((1d, 9d, -1d, 10d), (westward.MinimumX, westward.MaximumX, westward.Slope, westward.Intercept));

            // Turned 45 degrees clockwise, as PointRotate turns the fault lines: the major axis
            // (50) points south-east, the minor one (30) north-east.
            var outline = vm.AddFocalMechaismModel(new MmEvent { X = 100, Y = 100, Direction = 45 }).Points;
            // c is both the sine and the cosine of 45 degrees, about 0.7071. Point 0 is expected
            // at (135.36, 64.64) and point 50 at (121.21, 121.21).
            double c = Math.Sqrt(0.5);
            Assert.Equal(100 + 50 * c, outline[0].X, 3);
            Assert.Equal(100 - 50 * c, outline[0].Y, 3);
            Assert.Equal(100 + 30 * c, outline[50].X, 3);
            Assert.Equal(100 + 30 * c, outline[50].Y, 3);
        }
    }
}
