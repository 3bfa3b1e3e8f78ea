/*
 * Optional order, employee and hour-activity references; any non-null context bypasses
 * CachingIntelliCompleteSource's cache.
 */
namespace Fennotor.WorkPlan.Controls
{
    public class IntelliCompleteContext
    {
        public int? OrderRef { get; set; }
        public int? EmployeeRef { get; set; }
        public int? HourActivityRef { get; set; }
    }
}
