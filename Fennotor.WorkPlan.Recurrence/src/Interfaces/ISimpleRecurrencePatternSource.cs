/*
 * Implemented by types that can supply a SimpleRecurrencePattern.
 */
namespace Fennotor.WorkPlan.Recurrence.Interfaces
{
    public interface ISimpleRecurrencePatternSource
    {
        SimpleRecurrencePattern GetSimpleRecurrencePattern();
    }
}
