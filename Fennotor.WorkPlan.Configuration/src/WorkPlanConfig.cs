/*
 * Holds the logging settings read from configuration; any property missing from the JSON keeps the
 * default shown.
 */
namespace Fennotor.WorkPlan.Configuration
{
    /// <summary>
    /// Numeric values rise from Fatal to Debug.
    /// </summary>
    public enum LogLevel { 
        Fatal = 0,
        Error = 100,
        Warning = 200,
        Info = 300,
        Debug = 999
    }

    public class WorkPlanConfig
    {
        public bool EnableLog { get; set; } = true;
        public LogLevel Verbosity { get; set; } = LogLevel.Info;
        public bool EnableJsonLog { get; set; } = false;

    }
}
