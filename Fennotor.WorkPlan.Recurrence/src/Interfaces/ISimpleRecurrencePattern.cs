/*
 * A cloneable simplified pattern that can be expanded into a full RecurrencePattern.
 */
using System;

namespace Fennotor.WorkPlan.Recurrence.Interfaces
{
    public interface ISimpleRecurrencePattern : ICloneable
    {
        RecurrencePattern GetRecurrencePattern();
    }
}
