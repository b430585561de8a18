/*
 * Runs SearchMsEventBLL's queries and its JSON download against rows written directly into the
 * database. The first test clears the result table and adds three rows with known times and
 * magnitudes. The second stores one wave row and checks that the file exists when the callback
 * runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using Zenrozo.EWS.Client.BLL;
using Zenrozo.EWS.Client.Models;

namespace Zenrozo.EWS.Client.Tests
{
    /// <summary>The live poll's queries against rows written into the result table (X north, Y east).</summary>
    public class SearchMsEventBLLTests
    {
        private readonly SearchMsEventBLL _bll = new SearchMsEventBLL();

        private static void AddResult(string time, double ml) =>
            Db.Exec("insert into realtime_result (EventTime, X, Y, Z, ML, RMS, LocSta) values (@t, 4300100, 39000200, -500, @ml, 0.1, 9)", ("@t", time), ("@ml", ml));

        [Fact]
        public async Task TheQueriesFindTheRowsByIdTimeAndMagnitude()
        {
            // Deletes every result row, so the three rows added below are the only ones the
            // queries can find.
            Db.Exec("delete from realtime_result");
            AddResult("2030-01-01 10:00:00.000", -2.5);
            AddResult("2030-01-01 10:30:00.000", -1.0);
            AddResult("2030-01-01 11:10:00.000", 0.5);

            // Expected newest first: the 11:10 row, then the 10:30 row.
            var top = _bll.GetLastTopEvents(2);
            Assert.Equal(new[] { "2030-01-01 11:10:00.000", "2030-01-01 10:30:00.000" }, top.Select(e => e.EventTime));
            // The coordinates are swapped on read: the stored Y comes back as X and the stored X
            // as Y.
            Assert.Equal(39000200, top[0].X);
            Assert.Equal(4300100, top[0].Y);

            // Only the 11:10 row follows the 10:30 row by ID.
            var later = _bll.GetLastEvents(top[1].EventID);
            Assert.Equal(top[0].EventID, Assert.Single(later).EventID);

            // Of the rows within 10:00 to 11:00, only the one at ML -2.5 lies between -3 and -1.5;
            // the -1.0 row is in the hour but outside that range.
            var hour = _bll.GetGridEvents(new DateTime(2030, 1, 1, 10, 0, 0), new DateTime(2030, 1, 1, 11, 0, 0), -3, -1.5);
            Assert.Equal(-2.5f, Assert.Single(hour).ML);
            Assert.Equal(new DateTime(2030, 1, 1, 10, 0, 0), hour[0].OTime);

            // The same hour holds two rows, at 10:00 and 10:30, while 11:10 lies outside it.
            Assert.Equal(2, await _bll.StatEventCountAsync(new DateTime(2030, 1, 1, 10, 0, 0), new DateTime(2030, 1, 1, 11, 0, 0)));
        }

        [Fact]
        public async Task TheJsonIsWrittenToTheDayFolderBeforeTheCallback()
        {
            string t = "2030-02-03 04:05:06.000";
            Db.Exec("delete from wave_data where EventTime=@t", ("@t", t));
            Db.AddWave(t, Encoding.UTF8.GetBytes("[{}]"), new byte[0]);
            string root = Db.TempDir();
            // The day folder is the date's digits under root, and the file name keeps a space
            // between the date and the time.
            string file = Path.Combine(root + "20300203", "HA.20300203 040506.01.SHZ.json");
            string seen = null;

            // The callback reads the file itself, so it sees "[{}]" only if the file is fully
            // written before the callback runs.
            await _bll.DownloadJsonDataAsync(new GridItemEventResult { EventTime = t }, root, e => seen = File.ReadAllText(file));

            Assert.Equal("[{}]", seen);
        }
    }
}
