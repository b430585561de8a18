using System.IO;
using System.Text;
using Xunit;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.Models;
using Zenrozo.EWS.Client.PageModule.Common;
using Zenrozo.Microseismic.BaseLib.Models;

namespace Zenrozo.EWS.Client.Tests
{
    /// <summary>The focal mechanism of an event, from its JSON in the wave table and the project's stations
    /// (settings/project.json: NE1, SE1, SW1, NW1 around E 1000, N 1000).</summary>
    public class EventFuncTests
    {
        /// <summary>The north stations moved up, the south ones down: split by an east-west line.</summary>
        private static string AddEvent(string eventTime)
        {
            string json = "[{\"phases\":[{\"id\":\"HA.NE1\",\"first_motion_direct\":1},{\"id\":\"HA.NW1\",\"first_motion_direct\":0}," +
                          "{\"id\":\"HA.SE1\",\"first_motion_direct\":-1},{\"id\":\"HA.SW1\",\"first_motion_direct\":-1},{\"id\":\"HA.XX9\"}]}]";
            Db.Exec("delete from wave_data where EventTime=@t", ("@t", eventTime));
            Db.AddWave(eventTime, Encoding.UTF8.GetBytes(json), new byte[0]);
            return json;
        }

        [Fact]
        public void AReceivedEventGetsItsFocalMechanism()
        {
            AddEvent("2021-03-05 14:22:09.000");
            var e = new GridItemEventResult { EventTime = "2021-03-05 14:22:09.000", X = 1000, Y = 1000, ML = -1 };

            EventFunc.ComputeFM(e);

            Assert.Equal(1, e.SourceChara);
            Assert.Equal(46, e.Direction);
            Assert.Equal(2291, e.Energy);
            Assert.Equal(4, e.Phases.Count);
            Assert.True(File.Exists(e.JsonFile));
        }

        [Fact]
        public void AnMmEventGetsItsFocalMechanism()
        {
            AddEvent("2021-03-06 10:00:00.000");
            var e = new MmEvent { EventTimeStr = "2021-03-06 10:00:00.000", X = 1000, Y = 1000, ML = 0 };

            EventFunc.ComputeFM(e);

            Assert.Equal(FocalMechanismType.DipSlip, e.FocalType);
            Assert.Equal(46, e.Direction);
            Assert.Equal(67608, e.Energy);
        }
    }
}
