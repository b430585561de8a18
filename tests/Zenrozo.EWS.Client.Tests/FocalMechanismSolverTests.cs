using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zenrozo.EWS.Client.FocalMechanism.Core;
using Zenrozo.EWS.Client.FocalMechanism.Model;
using Zenrozo.Microseismic.BaseLib.Models;

namespace Zenrozo.EWS.Client.Tests
{
    public class FocalMechanismSolverTests
    {
        private const double EventX = 1000, EventY = 1000;

        /// <summary>Builds the solver as the program does, with one station per (azimuth, sign) 100 m from the event.</summary>
        private static ComputationResult Solve(params (double Azimuth, int Sign)[] stations)
        {
            var grid = new FmGrid { xmin = 0, xmax = 2000, ymin = 0, ymax = 2000, StationCount = stations.Length, StationList = new List<FMStation>() };
            var map = new FMMap { X = EventX, Y = EventY };
            for (int i = 0; i < stations.Length; i++)
            {
                double a = stations[i].Azimuth * Math.PI / 180;
                grid.StationList.Add(new FMStation(i, "S" + i, EventX + 100 * Math.Sin(a), EventY + 100 * Math.Cos(a)));
                (stations[i].Sign > 0 ? map.posStation : map.negStation).Add("s" + i);
            }
            grid.initZeroCenter();
            grid.computeDistance();
            return new ProcessCore(grid).ComputeResult(map);
        }

        [Fact]
        public void QuadrantSignsGiveStrikeSlipAlongTheNodalLine()
        {
            var result = Solve((75, 1), (165, -1), (255, 1), (345, -1), (30.5, 1), (29.5, -1));
            Assert.Equal(FocalMechanismType.StrikeSlip, result.FocalType);
            Assert.Equal(30, result.Direction);
        }

        [Fact]
        public void SignsSplitByOneLineGiveDipSlipAlongIt()
        {
            var result = Solve((100, 1), (150, 1), (200, 1), (280, -1), (330, -1), (20, -1), (61, 1), (59, -1));
            Assert.Equal(FocalMechanismType.dipslip, result.FocalType);
            Assert.Equal(60, result.Direction);
        }

        [Fact]
        public void AllPositiveIsTensile()
        {
            var result = Solve((10, 1), (130, 1), (250, 1));
            Assert.Equal(FocalMechanismType.Tensile, result.FocalType);
            Assert.Equal(0, result.Direction);
        }

        [Fact]
        public void NoKnownStationGivesNull()
        {
            var grid = new FmGrid { StationList = new List<FMStation> { new FMStation(0, "ABC", 1, 1) } };
            grid.initZeroCenter();
            grid.computeDistance();
            var map = new FMMap();
            map.posStation.Add("XYZ");
            Assert.Null(new ProcessCore(grid).ComputeResult(map));
        }
    }
}
