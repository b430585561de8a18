using System;
using System.Collections.Generic;
using System.Linq;
using Zenrozo.EWS.Client.FocalMechanism.Model;
using Zenrozo.Microseismic.BaseLib.Models;

namespace Zenrozo.EWS.Client.FocalMechanism.Core
{
    /// <summary>The focal-mechanism solver over one grid's stations.</summary>
    public class ProcessCore
    {
        private readonly List<FMStation> _stations;

        public ProcessCore(FmGrid grid)
        {
            _stations = new List<FMStation>(grid.StationList);
        }

        /// <summary>
        /// Matches the names in posStation (+1) and negStation (-1) to the grid's stations,
        /// ignoring case and skipping unknown names; none matched gives null. All of one sign is
        /// tensile, Direction 0. Otherwise, for each whole-degree azimuth φ in [0, 180) (clockwise
        /// from north), counts the stations whose sign disagrees with one line through the event on
        /// φ (opposite sides, opposite signs, either way round: the dip-slip misfit) and with the
        /// lines on φ and φ+90 (opposite quadrants, same sign: the strike-slip misfit); a station
        /// on a line is a misfit. The smaller best misfit wins, dip-slip on a tie, and Direction
        /// is its smallest φ. No state changes, so one solver serves concurrent calls.
        /// </summary>
        public ComputationResult ComputeResult(FMMap map)
        {
            var signs = new List<(double Azimuth, int Sign)>();
            void Match(IEnumerable<string> names, int sign)
            {
                foreach (string name in names)
                {
                    var s = _stations.FirstOrDefault(st => string.Equals(st.Name, name, StringComparison.OrdinalIgnoreCase));
                    if (s != null)
                        signs.Add((Math.Atan2(s.X - map.X, s.Y - map.Y) * 180 / Math.PI, sign));
                }
            }
            Match(map.posStation, 1);
            Match(map.negStation, -1);
            if (signs.Count == 0)
                return null;
            if (signs.All(s => s.Sign == signs[0].Sign))
                return new ComputationResult { FocalType = FocalMechanismType.Tensile, Direction = 0 };

            int Misfit(int phi, int lines)
            {
                int same = 0, opposite = 0;
                foreach (var (azimuth, sign) in signs)
                {
                    double side = Math.Round(Math.Sin(lines * (azimuth - phi) * Math.PI / 180), 12);
                    if (side == 0) { same++; opposite++; continue; }
                    if (Math.Sign(side) != sign) same++;
                    if (-Math.Sign(side) != sign) opposite++;
                }
                return Math.Min(same, opposite);
            }

            (int Misfit, int Phi) dip = (int.MaxValue, 0), strike = (int.MaxValue, 0);
            for (int phi = 0; phi < 180; phi++)
            {
                int d = Misfit(phi, 1), s = Misfit(phi, 2);
                if (d < dip.Misfit) dip = (d, phi);
                if (s < strike.Misfit) strike = (s, phi);
            }
            return dip.Misfit <= strike.Misfit
                ? new ComputationResult { FocalType = FocalMechanismType.DipSlip, Direction = dip.Phi }
                : new ComputationResult { FocalType = FocalMechanismType.StrikeSlip, Direction = strike.Phi };
        }
    }

    /// <summary>The computation and output factory over a grid.</summary>
    public class Factory
    {
        public Factory(FmGrid grid) { Grid = grid; }
        public FmGrid Grid { get; }
    }
}
