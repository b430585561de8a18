using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OxyPlot;
using OxyPlot.Axes;
using Xunit;
using Zenrozo.EWS.Client.Common;

namespace Zenrozo.EWS.Client.Tests
{
    public class ReportAndQueueTests
    {
        [Fact]
        public void TheDailyFrequencyChartExportsAPngOfTheAskedSize()
        {
            var chart = new ReportFreqImage { categoryAxes = new CategoryAxis { Position = AxisPosition.Left } };
            for (int h = 0; h < 24; h++) chart.categoryAxes.Labels.Add(h + "h");
            foreach (var level in GlobalData.ReportEventLevelList)
                chart.AddSeries(level.describe, OxyColor.Parse(level.color), OxyColor.Parse(level.color), OxyColors.White, OxyPlot.Series.LabelPlacement.Middle,
                    Enumerable.Range(0, 24).Select(h => (double)(h % 3)).ToList(), 0);
            chart.CreateModeWithValues("频度", OxyColors.White, true);
            string fn = Db.TempDir() + "day.png";

            chart.ExportPng(fn, 585, 1485);

            byte[] png = File.ReadAllBytes(fn);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
            int Big(int at) => (png[at] << 24) | (png[at + 1] << 16) | (png[at + 2] << 8) | png[at + 3];
            Assert.Equal(1485, Big(16));
            Assert.Equal(585, Big(20));
        }

        [Fact]
        public void TheTaskQueueRunsTasksInOrderEachThenItsCallbackAndGoesOnAfterAFailure()
        {
            var seen = new List<string>();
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
            Assert.Equal(new[] { "run first", "callback first", "run second", "callback second" }, seen);
        }
    }
}
