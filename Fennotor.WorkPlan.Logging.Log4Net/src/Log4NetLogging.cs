using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Filter;
using log4net.Layout;
using Fennotor.WorkPlan.Configuration;

namespace Fennotor.WorkPlan.Logging.Log4Net
{
    /// <summary>
    ///     Handles initialization of the logging system.
    /// </summary>
    public static class Log4NetLogging
    {
        static readonly IWorkPlanConfigProvider WorkPlanConfigProvider = new JsonWorkPlanConfigProvider();
        /// <summary>
        /// Settings are read once, when the class is first used, so later changes to the config
        /// file do not affect later calls to Initialize.
        /// </summary>
        static readonly WorkPlanConfig Config = WorkPlanConfigProvider.GetWorkPlanConfig();

        /// <summary>
        ///     Maps a log level to the corresponding log4net level
        /// </summary>
        private static Level LogLevelToLog4NetLevel(LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.Fatal:
                    return Level.Fatal;
                case LogLevel.Error:
                    return Level.Error;
                case LogLevel.Warning:
                    return Level.Warn;
                case LogLevel.Info:
                    return Level.Info;
                case LogLevel.Debug:
                    return Level.Debug;
                default:
                    // An unmapped verbosity throws here, which stops Initialize before the file
                    // appender is registered.
                    throw new Exception($"Unsupported log level: {logLevel}");
            }
        }

        /// <summary>
        ///     Initializes logging
        ///     Can be invoked multiple times to enhance logging
        /// </summary>
        /// <param name="appName">Name of the running application</param>
        public static void Initialize(string appName)
        {
            // The timestamp to the second plus the process id gives each run its own file, e.g.
            // "App_2020-01-31_14-05-09_4312.log", so two instances started in the same second do
            // not share a file.
            string logFileName = string.Format("{0}_{1}_{2}.log", appName, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"),
                Process.GetCurrentProcess().Id);
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                @"Fennotor AS\WorkPlanV2\Logs");
            // The log folder must exist before the file appender opens its file; this call does
            // nothing if the folder is already there.
            Directory.CreateDirectory(dir);

            // If the debugger is attached, we add the log output to the standard Debug ouput, once
            if (Debugger.IsAttached && !LogManager.GetRepository().GetAppenders().OfType<DebugAppender>().Any())
            {
                var debugAppender = new DebugAppender();
                debugAppender.Layout = new PatternLayout("[%thread] %level - %message%newline%exception");
                debugAppender.ActivateOptions();
                BasicConfigurator.Configure(debugAppender);
            }

            // If the WorkPlan config file is defining log settings, we add log output
            if (Config.EnableLog)
            {
                var fileAppender = new FileAppender
                {
                    AppendToFile = true,
                    Encoding = Encoding.UTF8,
                    File = Path.Combine(dir, logFileName)
                };
                fileAppender.Layout = new PatternLayout("%date [%thread] %level %logger - %message%newline%exception");
                // The filter only admits events at or above the configured verbosity, so a Warn
                // setting drops Info and Debug from the file while the debug window still gets
                // everything.
                fileAppender.AddFilter(new LevelRangeFilter
                {
                    LevelMax = Level.Off,
                    LevelMin = LogLevelToLog4NetLevel(Config.Verbosity)
                });
                fileAppender.ActivateOptions();
                // Each Configure call adds another appender to the root logger, so calling
                // Initialize again writes every event to an extra file.
                BasicConfigurator.Configure(fileAppender);
            }

            // Log our attempt to initialize the logging
            ILog log = LogManager.GetLogger(typeof(Log4NetLogging));
            log.Info("Logger initialized.");
        }

    }
}
