/*
 * Read-only pair of a group reference and a date that identifies a selection.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Selection
{
    using System;

    public interface ISelectionParameters
    {
        int GroupRef { get; }
        DateTime Date { get; }
    }
}
