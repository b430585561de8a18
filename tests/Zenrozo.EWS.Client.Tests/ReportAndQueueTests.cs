/*
 * Covers report export, the report search and the background task queue. The export tests write a
 * PNG chart and an Excel workbook into fresh temp folders, then read the bytes or cells back. The
 * search test writes rows straight into the database before calling SearchEvents. The queue test
 * records the order in which tasks and callbacks run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OxyPlot;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using OxyPlot.Axes;
using Prism.Events;
using Xunit;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.Models;
using Zenrozo.EWS.Client.PageModule.ViewModels;

namespace Zenrozo.EWS.Client.Tests
{
    /// <summary>Runs alone: the export test moves the working folder, the search test writes result rows.</summary>
    [CollectionDefinition("alone", DisableParallelization = true)]
    public class AloneCollection { }

    [Collection("alone")]
    public class ReportAndQueueTests
    {
        [Fact]
        public void TheDailyFrequencyChartExportsAPngOfTheAskedSize()
        {
            // The left-placed category axis carries 24 hour labels, one for each value in every
            // series.
            var chart = new ReportFreqImage { categoryAxes = new CategoryAxis { Position = AxisPosition.Left } };
            for (int h = 0; h < 24; h++) chart.categoryAxes.Labels.Add(h + "h");
            // Adds one series per report event level, each with values that cycle 0, 1, 2 over the
            // hours.
            foreach (var level in GlobalData.ReportEventLevelList)
                chart.AddSeries(level.describe, OxyColor.Parse(level.color), OxyColor.Parse(level.color), OxyColors.White, OxyPlot.Series.LabelPlacement.Middle,
                    Enumerable.Range(0, 24).Select(h => (double)(h % 3)).ToList(), 0);
            // The model is created after every series is added and before the export.
            chart.CreateModeWithValues("频度", OxyColors.White, true);
            string fn = Db.TempDir() + "day.png";

            // The header checks below expect a width of 1485 and a height of 585, so this call
            // takes the height first.
            chart.ExportPng(fn, 585, 1485);

            byte[] png = File.ReadAllBytes(fn);
            // A PNG file starts with the byte 0x89 followed by the letters "PNG".
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
            // Reads a big-endian 32-bit integer. In a PNG the IHDR width sits at byte 16 and the
            // height at byte 20.
            int Big(int at) => (png[at] << 24) | (png[at + 1] << 16) | (png[at + 2] << 8) | png[at + 3];
            Assert.Equal(1485, Big(16));
            Assert.Equal(585, Big(20));
        }

        [Fact]
        public void TheEventListExportFillsTheShippedTemplate()
        {
            // The code reads the template beside the program at this Windows-style path; elsewhere
            // it is one file name.
            string template = AppContext.BaseDirectory + "\\resources\\ReportEventListTemp.xlsx";
            // If nothing exists under that name, the shipped template is copied to it so the
            // export can open it on any platform.
            if (!File.Exists(template))
                File.Copy(Path.Combine(AppContext.BaseDirectory, "resources", "ReportEventListTemp.xlsx"), template);
            var vm = new ReportViewModel(new EventAggregator());
            // Only the first event is selected, and only it carries a direction.
            vm.SelectResult.Add(new GridItemEventResult { EventID = 7, EventTime = "2023-04-01 08:00:01.500", Energy = 500, Direction = 120, IsSelected = true });
            vm.SelectResult.Add(new GridItemEventResult { EventID = 8, EventTime = "2023-04-01 09:00:00.000", Energy = 50 });
            string fn = Db.TempDir() + "list.xlsx";

            // As after the save dialog, the working folder is the one the file went to.
            string cwd = Environment.CurrentDirectory;
            // The finally block puts the old folder back, so a failing export does not leave later
            // tests running in the temp folder.
            Environment.CurrentDirectory = Path.GetDirectoryName(fn);
            try { vm.ExportEventList(fn); }
            finally { Environment.CurrentDirectory = cwd; }

            var book = new XSSFWorkbook(fn);
            ISheet list = book.GetSheet("Sheet1"), stat = book.GetSheet("Sheet2");
            Assert.Equal(2, list.GetRow(1).GetCell(10).NumericCellValue);
            // NPOI indexes rows and cells from zero, so this is the fourth row's second cell,
            // where event 7 is expected.
            Assert.Equal(7, list.GetRow(3).GetCell(1).NumericCellValue);
            Assert.Equal("NW60", list.GetRow(3).GetCell(10).StringCellValue);
            // Only one event row is expected, so the fifth row is never created.
            Assert.Null(list.GetRow(4));
            // The sixth row of the statistics sheet is expected to hold 1, 1, 0, 0 in its second
            // to fifth cells, followed by "50%" in the row below.
            Assert.Equal(new[] { 1d, 1d, 0d, 0d }, Enumerable.Range(1, 4).Select(k => stat.GetRow(5).GetCell(k).NumericCellValue));
            Assert.Equal("50%", stat.GetRow(6).GetCell(1).StringCellValue);
        }

        [Fact]
        public void TheReportSearchAppliesTheEnergyRangeAndKeepsTheComputedFrequency()
        {
            // The day's rows are cleared first, so leftovers from earlier runs cannot change what
            // the search returns.
            Db.Exec("delete from realtime_result where EventTime>='2023-05-01' and EventTime<'2023-05-02'");
            Db.Exec("delete from wave_data where EventTime>='2023-05-01' and EventTime<'2023-05-02'");
            foreach (var (time, ml) in new[] { ("2023-05-01 10:00:00.000", -1.0), ("2023-05-01 11:00:00.000", 0.0) })
                Db.Exec("insert into realtime_result (EventTime, X, Y, Z, ML) values (@t, 1000, 1000, -500, @ml)", ("@t", time), ("@ml", ml));
            // Two semi-periods are too few for a dominant frequency: GetDominFreq gives 0.
            string json = "[{\"phases\":[" + string.Join(",", Enumerable.Repeat("{\"id\":\"HA.AAA\",\"fmd_semi_period\":0.02,\"pad\":\"" + new string('.', 600) + "\"}", 2)) + "]}]";
            // Only the 10:00 event gets a wave row, and its waveform is empty.
            Db.AddWave("2023-05-01 10:00:00.000", System.Text.Encoding.UTF8.GetBytes(json), new byte[0]);
            var vm = new ReportViewModel(new EventAggregator());
            // The energy filter is switched on with Cond1 above Cond2. Of the two events, exactly
            // one is expected to pass, with Energy 2291.
            vm.EnergyFC.IsUse = true;
            vm.EnergyFC.Cond1 = 20000;
            vm.EnergyFC.Cond2 = 1000;

            var events = vm.SearchEvents(new DateTime(2023, 5, 1), new DateTime(2023, 5, 2));

            var e = Assert.Single(events);
            Assert.Equal((2291d, 0), (e.Energy, e.DominantFreq));
        }

        [Fact]
        public void TheTaskQueueRunsTasksInOrderEachThenItsCallbackAndGoesOnAfterAFailure()
        {
            var seen = new List<string>();
            // The count reaches zero once both callbacks have signalled; Wait(5000) then fails the
            // test rather than letting it hang.
            var done = new CountdownEvent(2);
            foreach (string t in new[] { "first", "second" })
            {
                TaskQueue.Instance.AddTaskAndRuning(new TaskData
                {
                    EventTimeStr = t,
                    Tasks = new Task(() => { Thread.Sleep(t == "first" ? 100 : 0); lock (seen) seen.Add("run " + t); if (t == "first") throw new IOException(); }),
                    CallBack = s => { lock (seen) seen.Add("callback " + s); done.Signal(); if (s == "first") throw new IOException(); },
                });
            }

            Assert.True(done.Wait(5000));
            // Runs and callbacks are expected to alternate strictly, in the order the tasks were
            // added.
            Assert.Equal(new[] { "run first", "callback first", "run second", "callback second" }, seen);
        }
    }
}
