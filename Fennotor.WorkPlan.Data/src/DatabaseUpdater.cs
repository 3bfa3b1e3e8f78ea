/*
 * Applies pending Entity Framework migrations to the database named by a DbConnectionInfo, one
 * migration per step, and raises events so a caller can report progress. Each public call builds a
 * fresh DbMigrator from the migrations Configuration aimed at that connection. Update raises
 * Started, then Progress before each migration, then Completed. If a migration throws, Failed is
 * raised and the exception is rethrown, so Completed does not fire and later migrations stay
 * unapplied.
 */
using System;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Linq;
using Fennotor.WorkPlan.Data.EFModels.Migrations;

namespace Fennotor.WorkPlan.Data
{
    public class DatabaseUpdater : IDatabaseUpdater
    {
        private readonly DbConnectionInfo connectionInfo;

        public event EventHandler Started;

        public event EventHandler Completed;

        public event EventHandler<DatabaseUpdateProgressEventArgs> Progress;

        public event EventHandler<DatabaseUpdateFailedEventArgs> Failed;

        public DatabaseUpdater(DbConnectionInfo connectionInfo)
        {
            this.connectionInfo = connectionInfo;
        }

        /// <summary>
        /// Setting TargetDatabase makes the migrator use the stored connection instead of the one
        /// the configuration would otherwise pick.
        /// </summary>
        private DbMigrator CreateMigrator()
        {
            var configuration = new Configuration
                                {
                                    TargetDatabase = connectionInfo
                                };
            return new DbMigrator(configuration);
        }

        public DatabaseUpdatesPending GetPendingUpdates()
        {
            var pending = CreateMigrator().GetPendingMigrations().ToArray();
            return new DatabaseUpdatesPending { StepsPending = pending };
        }

        public void Update()
        {
            var migrator = CreateMigrator();
            // The pending list is read once, before any step. With none pending, Started and
            // Completed still fire with no Progress in between. Example: with A and B pending,
            // Progress reports 1/2 for A, then 2/2 for B.
            var pending = migrator.GetPendingMigrations().ToArray();

            if (Started != null)
            {
                Started(this, EventArgs.Empty);
            }

            var total = pending.Length;
            for (var i = 0; i < total; i++)
            {
                var migration = pending[i];
                if (Progress != null)
                {
                    Progress(this, new DatabaseUpdateProgressEventArgs { CurrentStep = i + 1, TotalSteps = total, Description = migration });
                }

                try
                {
                    migrator.Update(migration);
                }
                catch (Exception ex)
                {
                    if (Failed != null)
                    {
                        Failed(this, new DatabaseUpdateFailedEventArgs { Exception = ex, ErrorMessage = "Error applying migration: " + migration });
                    }

                    // Migrations applied in earlier steps stay applied.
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
