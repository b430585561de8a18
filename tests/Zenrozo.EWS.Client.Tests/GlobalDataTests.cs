/*
 * Checks two GlobalData helpers: GetDominFreq, which reads an event's JSON file from the
 * configured mseed folder, and PlanesAddEvent, which hands events to alarm planes. JsonPath
 * derives the folder and file name from the event time, and Phases writes a body with the chosen
 * semi-periods, so the test controls exactly what GetDominFreq reads.
 */
using System.IO;
using System.Linq;
using Xunit;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.Models;

namespace Zenrozo.EWS.Client.Tests
{
    public class GlobalDataTests
    {
        private static string JsonPath(string eventTime)
        {
            // "2022-01-01 00:00:01" gives the day "20220101".
            string day = eventTime.Substring(0, 4) + eventTime.Substring(5, 2) + eventTime.Substring(8, 2);
            string dir = GlobalConfig.ProjectConfig.MseedFilePath + "\\" + day + "\\";
            Directory.CreateDirectory(dir);
            // Substring(10, 3) keeps the space together with the hour, so the file is "HA.20220101
            // 000001.01.SHZ.json", the same shape SearchMsEventBLLTests expects.
            return dir + "HA." + day + eventTime.Substring(10, 3) + eventTime.Substring(14, 2) + eventTime.Substring(17, 2) + ".01.SHZ.json";
        }

        private static string Phases(params double[] periods) =>
            "[{\"phases\":[" + string.Join(",", periods.Select(p => "{\"id\":\"HA.AAA\",\"fmd_semi_period\":" + p + ",\"pad\":\"..................\"}")) + "]}]";

        [Fact]
        public void TheDominantFrequencyIsTheTrimmedMeanOfTheSemiPeriods()
        {
            File.WriteAllText(JsonPath("2022-01-01 00:00:01"), Phases(0.01, 0.02, 0.03, 0.05));
            File.WriteAllText(JsonPath("2022-01-01 00:00:02"), Phases(0.01, 0.02, 0.03));

            // Four semi-periods are expected to give 25. Three give 0, and so does the time at
            // 00:00:03, for which no file is written.
            Assert.Equal(25, GlobalData.GetDominFreq("2022-01-01 00:00:01"));
            Assert.Equal(0, GlobalData.GetDominFreq("2022-01-01 00:00:02"));
            Assert.Equal(0, GlobalData.GetDominFreq("2022-01-01 00:00:03"));
        }

        [Fact]
        public void APlaneGathersANearEventAndNotAFarOne()
        {
            GridItemEventResult At(double x, double y, double z) => new GridItemEventResult { X = x, Y = y, Z = z };
            var plane = new Plane
            {
                Pos1 = GlobalConfig.AbsoluteCoord2RelativeCoord(At(0, 0, -100)),
                Pos2 = GlobalConfig.AbsoluteCoord2RelativeCoord(At(1000, 0, -100)),
                Pos3 = GlobalConfig.AbsoluteCoord2RelativeCoord(At(0, 1000, -100)),
            };
            // Called once all three points are set and before any event is added.
            plane.SetMNPPara();
            // Replacing the global list makes this plane the only one that receives events.
            GlobalData.AlarmPlanList = new() { plane };
            // The plane lies flat at Z -100, so this event is 30 m from it and the far one at -300
            // is 200 m away; only the near one is expected to be gathered.
            var near = At(500, 500, -130);
            var far = At(500, 500, -300);

            GlobalData.PlanesAddEvent(near);
            GlobalData.PlanesAddEvent(far);

            Assert.Same(near, Assert.Single(plane.InRangeEventList));
        }
    }
}
