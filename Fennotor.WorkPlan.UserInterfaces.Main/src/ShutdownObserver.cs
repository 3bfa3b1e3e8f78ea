/*
 * Lets a caller announce shutdown by raising ShuttingDown to every subscribed handler; with no
 * subscribers, Shutdown does nothing.
 */
using System;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main
{
    public class ShutdownObserver : IShutdownObserver
    {
        #region [=== EVENTS===]
        public event EventHandler ShuttingDown;
        #endregion [==========]

        #region [=== METHODS===]
        public void Shutdown() => ShuttingDown?.Invoke(this, new EventArgs());
        #endregion [===========]
    }
}
