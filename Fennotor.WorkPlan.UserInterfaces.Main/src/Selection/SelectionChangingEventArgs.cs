using System.ComponentModel;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Selection
{
    /// <summary>
    /// Carries the active and the proposed selection to SelectionChanging handlers; setting Cancel
    /// keeps the active one.
    /// </summary>
    public class SelectionChangingEventArgs : CancelEventArgs
    {
        public ISelectionParameters OldSelection { get; private set; }
        public ISelectionParameters NewSelection { get; private set; }

        public SelectionChangingEventArgs(ISelectionParameters oldSelection, ISelectionParameters newSelection)
        {
            OldSelection = oldSelection;
            NewSelection = newSelection;
        }
    }
}
