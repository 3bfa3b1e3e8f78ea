/*
 * Checks the EF model from two sides without a reachable database. The migrations are scripted to
 * SQL text and searched for the tables, procedures and function the code relies on. A context's
 * SaveChanges is shown to write change-log entries before its save fails. OfflineEF.Use runs once,
 * in the static constructor, before either test builds a migrator or a context.
 */
using System;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using Fennotor.WorkPlan.Data.EFModels.UniT;
using Xunit;
using MigrationsConfiguration = Fennotor.WorkPlan.Data.EFModels.Migrations.Configuration;

namespace Fennotor.WorkPlan.Tests
{
    public class EFModelsTests
    {
        /// <summary>
        /// SaveChanges cannot reach the server named here, and the one-second connect timeout keeps
        /// that failure quick.
        /// </summary>
        private const string ConnectionString = "Data Source=nohost;Initial Catalog=unit_1;Integrated Security=true;Connect Timeout=1";

        static EFModelsTests()
        {
            OfflineEF.Use();
        }

        [Fact]
        public void Migrations_CreateTheObjectsTheCodeCallsAndNoHostTable()
        {
            var configuration = new MigrationsConfiguration { TargetDatabase = new DbConnectionInfo(ConnectionString, "System.Data.SqlClient") };
            // ScriptUpdate from InitialDatabase to a null target renders every migration, from an
            // empty database to the latest, as one SQL script without running it.
            var script = new MigratorScriptingDecorator(new DbMigrator(configuration)).ScriptUpdate(DbMigrator.InitialDatabase, null);

            foreach (var table in new[] { "WorkPlans", "Rows", "Settings", "SupervisorUserLinks", "users", "RecordLocks", "Approval", "OrderBudgetTypes", "OrderBudgetDetails", "Import_WorkPlans" })
            {
                Assert.Contains($"CREATE TABLE [WorkPlan].[{table}]", script);
            }

            foreach (var procedure in new[] { "DeleteWorkPlan", "DeleteAdditionRow", "UpdateRuleRows", "SetRuleStartEndDate", "RecalculateAbsenceRow", "CleanupAbsenceRows", "DeleteDeviationAbsenceLinks", "Import_WorkPlan" })
            {
                Assert.Contains($"CREATE PROCEDURE [WorkPlan].[usp_{procedure}]", script);
            }

            Assert.Contains("CREATE FUNCTION [WorkPlan].[fn_GetSubordinateUserIds]", script);
            // The word must not occur anywhere in the script, not only as a table name.
            Assert.DoesNotContain("Activities", script);
        }

        [Fact]
        public void SaveChanges_LogsEachChangedColumnOfAPlanRecordWithTheUser()
        {
            using (var db = new UniTDbContext(ConnectionString, 7))
            {
                var row = db.WorkPlanRows.Create();
                row.Id = 5;
                row.WorkPlanRef = 3;
                row.Amount = 7.5m;
                // Attaching after Amount is set makes 7.5 the tracked original, so changing it to
                // 4 leaves the row modified with an old and a new value.
                db.WorkPlanRows.Attach(row);
                row.Amount = 4m;
                var budget = db.OrderBudgets.Create();
                // The budget is modified too, yet exactly one entry is expected, so only plan
                // records are logged.
                db.OrderBudgets.Attach(budget);
                budget.Description = "not a plan record";

                // The log is written before the save, which fails here for want of a server.
                Assert.ThrowsAny<Exception>(() => db.SaveChanges());

                // The entry stays in Local because the save never reached the database, and the 7
                // given to the context comes back as its UserId.
                var log = Assert.Single(db.WorkPlanChangeLogs.Local);
                Assert.Equal((3, 7, "Rows", "Amount", 5, "7.5", "4"), (log.WorkPlanRef, log.UserId, log.TableName, log.ColumnName, log.RowId, log.OldValue, log.NewValue));
            }
        }
    }
}
