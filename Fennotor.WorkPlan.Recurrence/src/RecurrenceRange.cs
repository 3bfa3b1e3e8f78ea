using System;

namespace Fennotor.WorkPlan.Recurrence
{
    public enum RecurrenceRange
    {
        /// <summary>
        /// With None, CalculateEndDate returns DateTime.MaxValue.
        /// </summary>
        None,
        /// <summary>
        /// Range is limited to an occurrence limit
        /// </summary>
        OccurrenceLimit,
        /// <summary>
        /// Range is limited to a certain date 
        /// </summary>
        Date
    }
}
