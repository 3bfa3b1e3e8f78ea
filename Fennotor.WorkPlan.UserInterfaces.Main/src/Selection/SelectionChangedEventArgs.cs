/*
 * Carries the selection before and after a change. Selection passes the snapshot it has just
 * stored as the new value and the previously active selection as the old.
 */
using System;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Selection
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public ISelectionParameters OldSelection { get; private set; }
        public ISelectionParameters NewSelection { get; private set; }

        public SelectionChangedEventArgs(ISelectionParameters oldSelection, ISelectionParameters newSelection)
        {
            OldSelection = oldSelection;
            NewSelection = newSelection;
        }
    }
}
