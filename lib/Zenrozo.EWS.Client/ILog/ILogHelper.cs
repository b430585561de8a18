using log4net;

namespace Zenrozo.EWS.Client.ILog
{
    public interface ILogHelper
    {
        void Debug(object source, string message);
        void Error(object source, string message);
    }

    /// <summary>Logs through log4net, under the name of the source's type (or the source string).</summary>
    public class LogHelper : ILogHelper
    {
        private static log4net.ILog Logger(object source) =>
            LogManager.GetLogger(typeof(LogHelper).Assembly, source as string ?? source?.GetType().FullName ?? "Zenrozo");

        public void Debug(object source, string message) => Logger(source).Debug(message);
        public void Error(object source, string message) => Logger(source).Error(message);
    }
}
