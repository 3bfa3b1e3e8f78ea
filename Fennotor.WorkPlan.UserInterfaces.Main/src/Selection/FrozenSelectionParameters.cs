/*
 * Takes a snapshot of GroupRef and Date from another selection into read-only properties, so later
 * changes to the source leave this copy unchanged.
 */
using System;
using System.Xml.Serialization;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Selection
{
    public class FrozenSelectionParameters : ISelectionParameters
    {
        public int GroupRef { get; private set; }
        public DateTime Date { get; private set; }

        public FrozenSelectionParameters(ISelectionParameters selectionParameters)
        {
            GroupRef = selectionParameters.GroupRef;
            Date = selectionParameters.Date;
        }
    }
}
