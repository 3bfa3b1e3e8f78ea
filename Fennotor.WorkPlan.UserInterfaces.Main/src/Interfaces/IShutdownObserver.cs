/*
 * Pairs a shutdown method with an event signalling that shutdown is under way.
 */
using System;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Interfaces
{
    public interface IShutdownObserver
    {
        event EventHandler ShuttingDown;
        void Shutdown();
    }
}
