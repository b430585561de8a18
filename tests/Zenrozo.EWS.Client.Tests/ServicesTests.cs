/*
 * Tests the services that rebuild files from wave_data rows and the readers that parse waveform
 * text. The download tests store blob pieces, call the sync and async downloaders, and compare the
 * returned byte counts and the files written. The reader tests generate TIMESERIES text with known
 * sample values and check what a channel or station ends up holding.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zenrozo.EWS.Client.PageModule.Models;
using Zenrozo.EWS.Client.PageModule.Services;
using Zenrozo.Microseismic.BaseLib.Models;

namespace Zenrozo.EWS.Client.Tests
{
    public class ServicesTests
    {
        [Fact]
        public async Task DownloadsJoinTheEventsBlobsIntoOneFile()
        {
            string t = "2021-03-05 14:22:09.120";
            Db.Exec("delete from wave_data where EventTime=@t", ("@t", t));
            // Two rows share one event time; their JSON pieces and waveform bytes are expected to
            // be joined in insertion order.
            Db.AddWave(t, Encoding.UTF8.GetBytes("[{\"phases\":"), new byte[] { 1, 2, 3 });
            Db.AddWave(t, Encoding.UTF8.GetBytes("[]}]"), new byte[] { 4 });
            string dir = Db.TempDir();

            // 15 bytes is the 11 bytes of the first JSON piece plus the 4 of the second.
            Assert.Equal(15, new DownloadJsonFile().Download(t, dir, "a.json", "wave_data"));
            Assert.Equal("[{\"phases\":[]}]", File.ReadAllText(dir + "a.json"));

            // The target folder "day" does not exist yet and has no trailing separator; the async
            // download is expected to create it.
            Assert.Equal(15, await DownloadJsonFile.DownloadAsync(t, dir + "day", "b.json", "wave_data"));
            Assert.Equal("[{\"phases\":[]}]", File.ReadAllText(Path.Combine(dir, "day", "b.json")));

            // The waveform pieces total 4 bytes, 3 from the first row and 1 from the second.
            Assert.Equal(4, new DownloadWavedata().Download(t, dir, "a.mseed", "wave_data"));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(dir + "a.mseed"));
        }

        [Fact]
        public void AnEventWithNoRowGivesAnEmptyFile()
        {
            string dir = Db.TempDir();
            // With no matching row, a file is still written, empty, and the method returns 0.
            Assert.Equal(0, new DownloadJsonFile().Download("1999-01-01 00:00:00", dir, "none.json", "wave_data"));
            Assert.Equal(0, new FileInfo(dir + "none.json").Length);
        }

        [Fact]
        public void ReadsOneChannelBlockOfAWaveformText()
        {
            string fn = Db.TempDir() + "w.txt";
            var lines = new StringBuilder();
            // Writes two blocks, each a TIMESERIES header followed by 30000 samples; block 1 holds
            // the values 100000 to 129999.
            for (int ch = 0; ch < 2; ch++)
            {
                lines.Append("TIMESERIES HA_N02_01_SH" + ch + "\n");
                for (int i = 0; i < 30000; i++) lines.Append(ch * 100000 + i).Append('\n');
            }
            File.WriteAllText(fn, lines.ToString());

            var channel = new ChannelModel();
            // Index 1 selects the second block, so none of the first block's values should appear.
            channel.ReadDataFromTxt(fn, 1);
            Assert.Equal(100000, channel.datas[0]);
            Assert.Equal(129999, channel.datas.Last());
        }

        [Fact]
        public void StationsQueueTheirSamplesAndAnUnreadableFileLeavesOnlyItsStationEmpty()
        {
            string dir = Db.TempDir();
            // A blank line follows the header, and the samples then run from 31001 to 121002.
            var lines = new StringBuilder("TIMESERIES HA_NE1_01_SHZ_D\n\n");
            for (int i = 1; i < 90003; i++) lines.Append(31000 + i).Append('\n');
            File.WriteAllText(dir + "HA.NE1.txt", lines.ToString());
            // The second file is never written, so it cannot be read.
            var work = new StationWorkModel { files = new[] { dir + "HA.NE1.txt", dir + "HA.SE1.txt" } };
            work.InitWork();

            work.StartWriter();

            // Waits at most 5 s for the first station to queue 30000 samples.
            Assert.True(SpinWait.SpinUntil(() => work.Stations[0].cz.Count == 30000, 5000));
            // 31001, the file's first sample, is expected second of the two values read.
            Assert.Equal(new double[] { 32400, 31001 }, work.Reader(work.Stations[0], 2));
            // The missing file leaves only its own station empty.
            Assert.Empty(work.Stations[1].cz);

            // A blank first sample takes the average of the still empty queue, 0.
            work.Writer(work.Stations[1] = new StationModel { FilePath = dir + "HA.NE1.txt" });
            Assert.Equal(0, work.Stations[1].cz.First());
        }
    }
}
