/*
 * Mutable selection values, either set by hand or copied from another selection. Selection starts
 * out with one holding group zero and today's date.
 */
using System;
using System.Xml.Serialization;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Selection
{
    public class SelectionParameters : ISelectionParameters
    {
        public int GroupRef { get; set; }
        public DateTime Date { get; set; }

        public SelectionParameters()
        {
        }

        public SelectionParameters(ISelectionParameters baseSelection)
        {
            GroupRef = baseSelection.GroupRef;
            Date = baseSelection.Date;
        }
    }
}
