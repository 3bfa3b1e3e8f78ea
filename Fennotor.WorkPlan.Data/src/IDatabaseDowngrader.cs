/*
 * Contract for listing applied migrations and rolling the database back to an earlier one, with
 * the same progress events as the updater.
 */
using System;
using System.Collections.Generic;

namespace Fennotor.WorkPlan.Data
{
    public interface IDatabaseDowngrader
    {
        event EventHandler Started;

        event EventHandler Completed;

        event EventHandler<DatabaseUpdateProgressEventArgs> Progress;

        event EventHandler<DatabaseUpdateFailedEventArgs> Failed;

        IEnumerable<string> GetAppliedUpdates();

        void DowngradeTo(string targetMigration);
    }
}
