/*
 * Contract for listing and applying pending migrations, with events for start, each step, failure
 * and completion.
 */
using System;

namespace Fennotor.WorkPlan.Data
{
    public interface IDatabaseUpdater
    {
        event EventHandler Started;

        event EventHandler Completed;

        event EventHandler<DatabaseUpdateProgressEventArgs> Progress;

        event EventHandler<DatabaseUpdateFailedEventArgs> Failed;

        void Update();

        DatabaseUpdatesPending GetPendingUpdates();
    }
}
