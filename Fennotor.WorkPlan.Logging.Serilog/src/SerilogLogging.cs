/*
 * Sets up the process-wide Serilog logger from the work plan configuration, which is read once
 * when the class is first used. Initialize builds a unique log path, maps the configured verbosity
 * to a Serilog level, attaches a text file sink and, if enabled, a JSON file sink.
 */
using System;
using System.Diagnostics;
using System.IO;
using Serilog;
using Serilog.Events;
using Serilog.Formatting.Json;
using Fennotor.WorkPlan.Configuration;

namespace Fennotor.WorkPlan.Logging.Serilog
{
	public static class SerilogLogging
	{
		static readonly IWorkPlanConfigProvider WorkPlanConfigProvider = new JsonWorkPlanConfigProvider();
		/// <summary>
		/// Static initializers run in textual order, so the provider field must stay above this
		/// line.
		/// </summary>
		static readonly WorkPlanConfig Config = WorkPlanConfigProvider.GetWorkPlanConfig();

		/// <summary>
		/// Any level outside the five mapped values throws.
		/// </summary>
		static LogEventLevel LogLevelToSerilogLevel(LogLevel logLevel)
		{
			switch (logLevel)
			{
				case LogLevel.Debug:
					return LogEventLevel.Debug;
				case LogLevel.Info:
					return LogEventLevel.Information;
				case LogLevel.Warning:
					return LogEventLevel.Warning;
				case LogLevel.Error:
					return LogEventLevel.Error;
				case LogLevel.Fatal:
					return LogEventLevel.Fatal;
				default:
					throw new Exception($"Unsupported log level: {logLevel}");
			}
		}

		public static void Initialize(string appName)
		{
			// A per-second timestamp plus the process id keeps simultaneous runs from sharing a
			// file.
			var fileNameBase = $"{appName}_{DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss")}_{Process.GetCurrentProcess().Id}.log";
			var logDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Fennotor AS\WorkPlanV2\Logs");
			var logPath = Path.Combine(logDir, fileNameBase);

			Directory.CreateDirectory(logDir);

			var logLevel = LogLevelToSerilogLevel(Config.Verbosity);
			var logger = new LoggerConfiguration();
			logger.MinimumLevel.Is(logLevel);
			logger.Enrich.WithThreadId();
			// The size cap is 1024³ bytes, or 1 GiB.
			logger.WriteTo.File(logPath, logLevel, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss} [{Level:u3}] [{ThreadId}] {Message:lj}{NewLine}{Exception}", fileSizeLimitBytes: 1024 * 1024 * 1024);

			if (Config.EnableJsonLog)
				logger.WriteTo.File(new JsonFormatter(), logPath + ".json", logLevel, fileSizeLimitBytes: 1024 * 1024 * 1024);

			// The logger has to be assigned here before the next log call, or that message goes to
			// the previous logger.
			Log.Logger = logger.CreateLogger();

			Log.Information("Logging initialized.");
		}
	}
}
