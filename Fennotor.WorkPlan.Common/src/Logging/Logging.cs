using System;
using Serilog;

namespace Fennotor.WorkPlan.Logging.Logging
{
    /// <summary>
    /// Messages are Serilog message templates, e.g. "Loaded {Name}".
    /// </summary>
    public interface ILog
    {
        void Debug(string message);
        void DebugFormat(string message, params object[] args);
        void Info(string message);
        void InfoFormat(string message, params object[] args);
        void Error(string message);
        void ErrorException(string message, Exception exception, params object[] args);
    }

    /// <summary>
    /// Hands each entry to Serilog's Log.Logger as it is when the entry is written, so loggers
    /// made before logging is set up write once it is.
    /// </summary>
    public static class LogProvider
    {
        public static ILog For<T>()
        {
            return new SerilogLog(typeof(T));
        }

        private class SerilogLog : ILog
        {
            private readonly Type type;

            public SerilogLog(Type type)
            {
                this.type = type;
            }

            private ILogger Logger { get { return Log.Logger.ForContext(type); } }

            public void Debug(string message) { Logger.Debug(message); }
            public void DebugFormat(string message, params object[] args) { Logger.Debug(message, args); }
            public void Info(string message) { Logger.Information(message); }
            public void InfoFormat(string message, params object[] args) { Logger.Information(message, args); }
            public void Error(string message) { Logger.Error(message); }
            public void ErrorException(string message, Exception exception, params object[] args) { Logger.Error(exception, message, args); }
        }
    }
}
