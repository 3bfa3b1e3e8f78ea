/*
 * An Entity Framework context tied to one user id. On each save it first writes a
 * WorkPlanChangeLog row for every changed column of each modified record that belongs to a plan,
 * and then saves those rows in the same call as the changes. The static constructor turns off
 * database initialization, so EF neither creates nor checks the schema for this context.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;

namespace Fennotor.WorkPlan.Data.EFModels.UniT
{
    /// <summary>
    /// The client's time database (unit_ClientNo) as one user sees it: saving logs each changed
    /// column of a plan's records with that user.
    /// </summary>
    public class UniTDbContext : WorkPlanContext
    {
        private readonly int userId;

        static UniTDbContext()
        {
            Database.SetInitializer<UniTDbContext>(null);
        }

        public UniTDbContext(string connectionString, int userId)
            : base(connectionString)
        {
            this.userId = userId;
        }

        public DbSet<HourActivity> HourActivity { get; set; }

        public override int SaveChanges()
        {
            // Brings the tracked states and current values up to date before they are compared.
            ChangeTracker.DetectChanges();
            // All log rows of one save share this timestamp.
            var now = DateTime.Now;
            // ToList copies the entries first, because adding log rows puts new entries into the
            // tracker while this loop runs. Only Modified entries are logged; added and deleted
            // records are not.
            foreach (var entry in ChangeTracker.Entries().Where(e => e.State == EntityState.Modified).ToList())
            {
                // A record belongs to a plan when it is the plan or has a WorkPlanRef.
                var names = entry.CurrentValues.PropertyNames;
                // A plan uses its own Id as the plan reference.
                var workPlanColumn = entry.Entity is WorkPlan.WorkPlan ? "Id" : names.Contains("WorkPlanRef") ? "WorkPlanRef" : null;
                if (workPlanColumn == null)
                {
                    continue;
                }

                // The static Equals compares boxed values, so null against null counts as
                // unchanged. Example: a row with WorkPlanRef 7 whose Description goes from A to B
                // gives one log row with WorkPlanRef 7, ColumnName Description, OldValue A and
                // NewValue B.
                foreach (var name in names.Where(n => !Equals(entry.OriginalValues[n], entry.CurrentValues[n])))
                {
                    // A logged entity type needs a TableAttribute and an int Id column, because
                    // the row reads both. The invariant culture makes decimals and dates read the
                    // same for every user.
                    WorkPlanChangeLogs.Add(new WorkPlanChangeLog
                    {
                        Date = now,
                        WorkPlanRef = (int)entry.CurrentValues[workPlanColumn],
                        UserId = userId,
                        TableName = entry.Entity.GetType().GetCustomAttribute<TableAttribute>().Name,
                        ColumnName = name,
                        RowId = (int)entry.CurrentValues["Id"],
                        OldValue = Convert.ToString(entry.OriginalValues[name], CultureInfo.InvariantCulture),
                        NewValue = Convert.ToString(entry.CurrentValues[name], CultureInfo.InvariantCulture)
                    });
                }
            }

            // The log rows added above are written in this same save.
            return base.SaveChanges();
        }
    }
}
