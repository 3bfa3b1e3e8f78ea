/*
 * Contract for the current group mode and selection, with a cancellable changing event raised
 * before a new selection is stored and a changed event raised after.
 */
using System;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Selection
{
    public interface ISelection
    {
        GroupMode GroupMode { get; }
        ISelectionParameters ActiveSelection { get; }
        event EventHandler<SelectionChangingEventArgs> SelectionChanging;
        event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        void SetSelection(ISelectionParameters newSelection);
    }
}
