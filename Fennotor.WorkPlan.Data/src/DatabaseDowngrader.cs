using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Linq;
using Fennotor.WorkPlan.Data.EFModels.Migrations;

namespace Fennotor.WorkPlan.Data
{
    /// <summary>
    /// Rolls back applied schema migrations step by step, raising progress events so a UI can
    /// follow along.
    /// </summary>
    public class DatabaseDowngrader : IDatabaseDowngrader
    {
        private readonly DbConnectionInfo connectionInfo;

        public event EventHandler Started;

        public event EventHandler Completed;

        public event EventHandler<DatabaseUpdateProgressEventArgs> Progress;

        public event EventHandler<DatabaseUpdateFailedEventArgs> Failed;

        public DatabaseDowngrader(DbConnectionInfo connectionInfo)
        {
            this.connectionInfo = connectionInfo;
        }

        /// <summary>
        /// A new migrator is built for each call, so nothing is cached between calls.
        /// </summary>
        private DbMigrator CreateMigrator()
        {
            var configuration = new Configuration
                                {
                                    TargetDatabase = connectionInfo
                                };
            return new DbMigrator(configuration);
        }

        public IEnumerable<string> GetAppliedUpdates()
        {
            return CreateMigrator().GetDatabaseMigrations().ToArray();
        }

        public void DowngradeTo(string targetMigration)
        {
            var migrator = CreateMigrator();
            // GetDatabaseMigrations lists applied migrations newest first, so the list runs from
            // the current state back toward the target.
            var downgradeTo = migrator.GetDatabaseMigrations().Skip(1).ToArray(); // First one is the newest, the current state; updating to it changes nothing
            var actualDowngradeTo = new List<string>();
            // Collects every migration down to and including the target. If the target is not
            // found (it is the newest, or not applied), nothing is taken.
            foreach (var migration in downgradeTo)
            {
                actualDowngradeTo.Add(migration);
                if (migration == targetMigration)
                {
                    break;
                }
            }
            if (!actualDowngradeTo.Contains(targetMigration))
                actualDowngradeTo.Clear();

            if (Started != null)
            {
                Started(this, EventArgs.Empty);
            }

            var total = actualDowngradeTo.Count;
            for (var i = 0; i < total; i++)
            {
                var migration = actualDowngradeTo[i];
                if (Progress != null)
                {
                    Progress(this, new DatabaseUpdateProgressEventArgs { CurrentStep = i + 1, TotalSteps = total, Description = migration });
                }

                try
                {
                    // Updating to a migration rolls back everything newer than it, so each step
                    // undoes one migration. Example: with C, B, A, Base applied and target A, the
                    // steps are B, A, ending with C and B undone.
                    migrator.Update(migration);
                }
                catch (Exception ex)
                {
                    if (Failed != null)
                    {
                        Failed(this, new DatabaseUpdateFailedEventArgs { Exception = ex, ErrorMessage = "Error downgrading to migration: " + migration });
                    }

                    // Completed is not raised after a failure, and the exception still reaches the
                    // caller.
                    throw;
                }
            }

            if (Completed != null)
            {
                Completed(this, EventArgs.Empty);
            }
        }
    }
}
