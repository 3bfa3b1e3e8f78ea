using System;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main
{
    /// <summary>
    /// Passes requests on at once; the main window debounces them.
    /// </summary>
    public class RefreshRequester : IRefreshRequester
    {
        public event EventHandler RefreshRequested;

        public void RequestRefresh() => RefreshRequested?.Invoke(this, EventArgs.Empty);
    }
}
