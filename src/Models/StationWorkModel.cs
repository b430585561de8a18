/*
 * Builds one station per input file and fills each station's sample queues from that file's text
 * lines. InitWork must run first, once files is set: it creates Stations and sets StationCnt and
 * TaskCnt, which StartWriter depends on. StartWriter runs WriteChannelZ for each station on the
 * thread pool and appends that station's 30000 values to its cz queue. Writer instead fills cz, ce
 * and cn directly from one file, and Reader drains cz. The static _lock is held around every bulk
 * enqueue and bulk dequeue, so a Reader call never takes values from the middle of a batch that is
 * being queued.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Zenrozo.Microseismic.BaseLib.Models;

namespace Zenrozo.EWS.Client.PageModule.Models
{
    public class StationWorkModel
    {
        #region  公告属性
        public int Sampling { get; set; } //采样频率

        public int StationCnt { get; set; }  //台站个数(一个台站三个通道)

        public int TaskCnt { get; set; } //任务个数

        public int SingleFileLength = 30000; //单个文件的长度

        public string[] files { get; set; } //文件列表

        public List<StationModel> Stations { get; set; } //台站列表
        #endregion


        public void InitWork()
        {
            Stations = new List<StationModel>();
            // Each file is one station, so the station count and the task count both equal
            // files.Length. A null files throws here.
            TaskCnt = StationCnt = files.Length;//获取台站个数
            for (var i = 0; i < StationCnt; i++)
            {
                // The station name is the three characters that start at index 3 of the file name,
                // so "ABC123x.txt" gives "123". A name shorter than six characters throws
                // ArgumentOutOfRangeException.
                string stationName = Path.GetFileNameWithoutExtension(files[i]).Substring(3, 3);
                var sm = new StationModel();
                sm.Name = stationName;
                sm.FilePath = files[i];
                Stations.Add(sm);
            }

        }

        /// <summary>
        /// The lock is static, so it serialises queue access across every StationWorkModel
        /// instance, not only this one.
        /// </summary>
        public static object _lock = new object();
        public void StartWriter()
        {
            var tasks = new Task[TaskCnt]; //初始化

            for (int i = 0; i < TaskCnt; i++)
            {
                // Each callback needs its own copy of the index; without it, every callback would
                // capture the shared loop variable and see its final value.
                int ii = i;
                Func<StationModel, ChannelModel> writer = WriteChannelZ; //写入函数
                Action<Task<ChannelModel>> callback = (ar) =>
                {
                    // A station whose file fails to load is left with an empty queue; the failure
                    // stays in its task instead of ending the process.
                    if (ar.IsFaulted) return;
                    ChannelModel cm = ar.Result;
                    lock (_lock)
                    {
                        for (int j = 0; j < SingleFileLength; j++)
                        {
                            Stations[ii].cz.Enqueue(cm.datas[j]);
                        }
                    }
                }
                ;
                // The continuation is neither awaited nor stored. StartWriter returns before any
                // station is filled, and the stations can finish in any order.
                Task.Run(() => writer(Stations[ii])).ContinueWith(callback);
            }
        }

        public void StartReader()
        {

        }



        public ChannelModel WriteChannelZ(StationModel sm)
        {
            ChannelModel cm = new ChannelModel();
            cm.Name = sm.Name;
            cm.datas = new double[SingleFileLength];
            var context = File.ReadAllText(sm.FilePath);
            string[] words = context.Split('\n');
            for (int i = 0; i < SingleFileLength; i++)
            {
                double valueZ = (double.TryParse(words[i + 1], out double value) ? value : 0);
                // Any value below 30000, including the 0 from a failed parse, is stored as 32400.
                // For example, 29999 becomes 32400, while 30000 is kept as it is.
                if (valueZ < 30000)
                {
                    cm.datas[i] = 32400;
                }
                else
                {
                    cm.datas[i] = valueZ;
                }
            }
            return cm;
        }



        /// <summary>
        /// 写入
        /// </summary>
        /// <param name="sm"></param>
        public void Writer(StationModel sm)
        {
            // The load runs only when cz is empty, so a station that still has queued data is not
            // reloaded. The Sleep below runs in both cases.
            if (sm.cz.IsEmpty)
            {
                var context = File.ReadAllText(sm.FilePath);
                string[] words = context.Split('\n');
                lock (_lock)
                {
                    for (int i = 0; i < SingleFileLength; i++)
                    {
                        // When parsing fails, the Average of the queue so far is used, or 0 while
                        // the queue is still empty.
                        int valueZ = (int)(int.TryParse(words[i + 1], out int value) ? value : sm.cz.DefaultIfEmpty().Average());
                        // Only values below 30000 go into cz, so cz can end up with fewer than
                        // SingleFileLength items. The ce and cn queues always receive exactly
                        // SingleFileLength each.
                        if (valueZ < 30000)
                            sm.cz.Enqueue(valueZ);
                    }

                    for (int i = 0; i < SingleFileLength; i++)
                    {
                        // The ce queue reads words[30003..60002] and the cn queue reads
                        // words[60004..90003], so words[30001], words[30002] and words[60003] are
                        // never read.
                        int valueC = (int)(int.TryParse(words[i + 30_003], out int value) ? value : sm.ce.DefaultIfEmpty().Average());
                        sm.ce.Enqueue(valueC);
                    }

                    for (int i = 0; i < SingleFileLength; i++)
                    {
                        int valueN = (int)(int.TryParse(words[i + 60_004], out int value) ? value : sm.cn.DefaultIfEmpty().Average());
                        sm.cn.Enqueue(valueN);
                    }
                }
            }

            System.Threading.Thread.Sleep(1);
        }


        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="sm"></param>
        /// <param name="cnt">点数</param>
        /// <returns></returns>
        public double[] Reader(StationModel sm, int cnt)
        {
            var datas = new double[cnt];
            lock (_lock)
            {
                for (int i = 0; i < datas.Length; i++)
                {
                    // The returned array always has cnt entries, even when cz holds fewer items
                    // than that.
                    sm.cz.TryDequeue(out datas[i]);
                }
            }
            return datas;
        }


    }
}
