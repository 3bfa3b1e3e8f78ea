/*
 * Pairs a method for requesting a refresh with an event for those who handle refreshes.
 */
using System;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Interfaces
{
    public interface IRefreshRequester
    {
        event EventHandler RefreshRequested;
        void RequestRefresh();
    }
}
