using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Zenrozo.EWS.Client.Common
{
    /// <summary>A queued piece of work: an unstarted task, then a callback with the event time.</summary>
    public class TaskData
    {
        public string EventTimeStr { get; set; }
        public Task Tasks { get; set; }
        public Action<string> CallBack { get; set; }
    }

    /// <summary>Runs the queued tasks one after another off the UI thread; each callback runs after its task, even a failed one, and a failed callback stops none that follow.</summary>
    public class TaskQueue
    {
        public static TaskQueue Instance { get; } = new TaskQueue();

        private readonly BlockingCollection<TaskData> _queue = new BlockingCollection<TaskData>();

        private TaskQueue()
        {
            Task.Factory.StartNew(Run, TaskCreationOptions.LongRunning);
        }

        public void AddTaskAndRuning(TaskData data) => _queue.Add(data);

        private void Run()
        {
            foreach (var data in _queue.GetConsumingEnumerable())
            {
                try
                {
                    data.Tasks.RunSynchronously();
                }
                catch (Exception)
                {
                    // A failed task still gets its callback.
                }
                try
                {
                    data.CallBack?.Invoke(data.EventTimeStr);
                }
                catch (Exception)
                {
                    // A failed callback does not stop the later tasks.
                }
            }
        }
    }
}
