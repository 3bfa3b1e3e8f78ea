/*
 * Holds the database connection details and group mode that a work-plan process starts with. It
 * converts them either to plain JSON or to the encrypted argument form used when relaunching.
 */
using Fennotor.WorkPlan.Startup.Utils;
using Newtonsoft.Json;

namespace Fennotor.WorkPlan.Startup
{
    public class WorkPlanStartupInfo
    {
        public class ConnectionInfo
        {
            public string DataSource { get; set; }
            public string UserId { get; set; }
            public string Password { get; set; }

            public int ClientNo { get; set; }
            public int ClientYear { get; set; }
            public int UniUserId { get; set; }
            public int ModuleId { get; set; }
        }

        /// <summary>
        /// Initialised so that a new instance has a non-null Connection ready to fill in.
        /// </summary>
        public ConnectionInfo Connection { get; set; } = new ConnectionInfo();

        public GroupMode GroupMode { get; set; }


        /// <summary>
        /// Uses Json.NET's default settings, unlike FromArg, which goes through ArgumentUtils with
        /// camel-case names.
        /// </summary>
        public static WorkPlanStartupInfo FromJson(string json)
        {
            return JsonConvert.DeserializeObject<WorkPlanStartupInfo>(json);
        }

        public static WorkPlanStartupInfo FromArg(string arg)
        {
            return ArgumentUtils.FromArgs<WorkPlanStartupInfo>(arg);
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public string ToArg()
        {
            return ArgumentUtils.ToArgs(this);
        }
    }
}
