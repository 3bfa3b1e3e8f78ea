/*
 * Holds the group mode, fixed at construction, and the active selection, which starts as group 0
 * on today's date. SetSelection stores a frozen snapshot of the new values. It first gives
 * SelectionChanging handlers a chance to cancel, then raises SelectionChanged with the old and new
 * selections.
 */
using System;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Selection
{
    public class Selection : ISelection
    {
        public GroupMode GroupMode { get; private set; }
        public ISelectionParameters ActiveSelection { get; private set; }
        public event EventHandler<SelectionChangingEventArgs> SelectionChanging;
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public Selection(GroupMode groupMode)
        {
            GroupMode = groupMode;
            ActiveSelection = new SelectionParameters
            {
                GroupRef = 0,
                Date = DateTime.Today
            };
        }

        private void OnSelectionChanged(ISelectionParameters oldSelection, ISelectionParameters newSelection)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, new SelectionChangedEventArgs(oldSelection, newSelection));
        }

        public void SetSelection(ISelectionParameters newSelection)
        {
            // The copy is taken first, so the handlers and the stored state see the same values
            // even if the caller later edits its own object.
            FrozenSelectionParameters frozenSelection = new FrozenSelectionParameters(newSelection);

            if (SelectionChanging != null)
            {
                var eventArgs = new SelectionChangingEventArgs(ActiveSelection, frozenSelection);
                SelectionChanging(this, eventArgs);
                // A cancel leaves ActiveSelection unchanged and raises no SelectionChanged; with
                // no Changing handlers attached, the change always goes ahead.
                if (eventArgs.Cancel)
                    return;
            }

            var oldSelection = ActiveSelection;
            ActiveSelection = frozenSelection;
            OnSelectionChanged(oldSelection, ActiveSelection);
        }
    }
}
