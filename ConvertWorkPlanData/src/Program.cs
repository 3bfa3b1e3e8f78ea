/*
 * Converts stored work-plan data for one client by regenerating the rule rows of every rule-type
 * work plan. The user logs in and picks a client, then two queries look up the lowest
 * administrator user id and the client's latest year. Those values go into the startup info that
 * builds the bootstrapper, whose WorkPlanDB generates and saves each plan in turn while progress
 * and timings are printed.
 */
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Data.EFModels;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Main;
using Fennotor.WorkPlan.Startup;
using Fennotor.Connections.Extensions;
using Fennotor.Connections.Uni.Extensions;
using Fennotor.Login.UniV3;
using Fennotor.WorkPlan.Logging.Serilog;
using System;
using System.Diagnostics;
using System.Linq;

namespace ConvertWorkPlanData
{
    class Program
    {
        /// <summary>
        /// The static constructor runs before Main, so logging is set up before login.
        /// </summary>
        static Program()
        {
            SerilogLogging.Initialize("ConvertWorkPlanData");
        }

        [STAThread]
        static void Main(string[] args)
        {
            var connectionInfo = FennotorUniLogin.Login();

            var appModule = 0;
            connectionInfo = FennotorUniLogin.SelectClient(connectionInfo, "WorkPlanV2", appModule);

            Console.WriteLine($"SQL Server: {connectionInfo.DataSource}");
            Console.WriteLine($"Client: {connectionInfo.ClientNo}");

            int uniUserId;
            short year;
            using (var connection = connectionInfo.OpenConnection())
            {
                // With no user in the Administrators group, MIN returns NULL and this unboxing
                // cast throws, so at least one administrator must exist.
                uniUserId = (int)connection.ExecuteScalar(@"SELECT MIN(u.ID)
FROM uniadmin..adm_User AS u
INNER JOIN uniadmin..adm_UGlink AS ugl ON ugl.UserID = u.ID
INNER JOIN uniadmin..adm_Group AS g ON g.ID = ugl.GroupID
WHERE g.Name = 'Administrators';");

                // Unboxing to short only works if the Year column comes back as smallint.
                year = (short)connection.ExecuteScalar(@"SELECT MAX(Year)
FROM uniadmin..adm_Client
WHERE Number = @0;", connectionInfo.ClientNo);
            }

            // Connection = { ... } fills in the existing Connection object's properties rather
            // than assigning a new object.
            var startupInfo = new WorkPlanStartupInfo
            {
                Connection =
                {
                    DataSource = connectionInfo.DataSource,
                    UserId = connectionInfo.UserId,
                    Password = connectionInfo.Password,
                    ClientNo = connectionInfo.ClientNo,
                    ClientYear = year,
                    UniUserId = uniUserId,
                    ModuleId = connectionInfo.ModuleId
                },
                GroupMode = Fennotor.WorkPlan.GroupMode.User
            };

            using (var mainBootstrapper = new Bootstrapper(startupInfo))
            {

                var workPlanDB = mainBootstrapper.Get<WorkPlanDB>();
                workPlanDB.Open();

                // Running ToList first fixes the id set and gives the total used in the progress
                // line.
                var workPlanIds = workPlanDB.UniT.WorkPlans.Where(wp => wp.Type == (int)WorkPlanRegType.Rule).Select(wp => wp.Id).ToList();

                var stopWatch = Stopwatch.StartNew();
                var count = 0;
                var total = workPlanIds.Count;
                foreach (var id in workPlanIds)
                {
                    count++;
                    Console.Write($"Generating WorkPlan {id} ({count} of {total}) ... ");

                    workPlanDB.Open();

                    var detailStopwatch = Stopwatch.StartNew();
                    workPlanDB.GenerateRuleRows(id);
                    // Saving after each plan means that if a later plan throws, the plans before
                    // it are already stored.
                    workPlanDB.Save();
                    detailStopwatch.Stop();

                    Console.WriteLine($"Done ({detailStopwatch.Elapsed})");
                }
                stopWatch.Stop();

                Console.WriteLine($"Conversion finished in {stopWatch.Elapsed}");
            }
        }
    }
}
