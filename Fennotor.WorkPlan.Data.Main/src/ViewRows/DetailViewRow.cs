using System;
using System.Collections.ObjectModel;

namespace Fennotor.WorkPlan.Data.Main
{
    /// <summary>
    /// One plan row of the week in the detail grid. RuleAmount and ToEmployees are filled for
    /// deviation rows of rule plans.
    /// </summary>
    public class DetailViewRow
    {
        public int RowId { get; set; }
        public int WorkPlanType { get; set; }
        public int Status { get; set; }
        public string WorkPlanDescription { get; set; }
        public bool IsLocked { get; set; }
        public int EmployeeRef { get; set; }
        public int OrderRef { get; set; }
        public DateTime Date { get; set; }
        public string RowDescription { get; set; }
        public DateTime FromTime { get; set; }
        public DateTime ToTime { get; set; }
        public decimal Amount { get; set; }
        public string Reference { get; set; }
        public decimal RuleAmount { get; set; }
        public ObservableCollection<ToEmployeeViewRow> ToEmployees { get; set; }

        /// <summary>
        /// The first addition's employee.
        /// </summary>
        public int ToEmployeeRef { get; set; }
    }
}
