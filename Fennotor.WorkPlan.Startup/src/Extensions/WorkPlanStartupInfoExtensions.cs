/*
 * Relaunches this program's own executable as a new process, with the startup info encoded as its
 * only command-line argument.
 */
using System.Diagnostics;
using System.Linq;

namespace Fennotor.WorkPlan.Startup.Extensions
{
    public static class WorkPlanStartupInfoExtensions
    {
        private static readonly string ExecutablePath = System.Environment.GetCommandLineArgs().First();

        public static void LaunchWith(this WorkPlanStartupInfo startupInfo)
        {
            Process.Start(ExecutablePath, startupInfo.ToArg());
        }
    }
}
