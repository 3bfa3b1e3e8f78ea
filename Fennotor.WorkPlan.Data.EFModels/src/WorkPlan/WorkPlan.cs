/*
 * Maps WorkPlan.WorkPlans: the header of a plan, with its type, owning user, date range, the
 * order, customer, hour activity and employee it concerns, and ten dimension values. The rows,
 * rules, invoice rows and payroll rows that belong to it hang off the plan as collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan
{
    /// <summary>
    /// Every member is virtual so that EF makes change-tracking proxies: a row or rule linked to a
    /// tracked plan is then saved without being added to its set.
    /// </summary>
    [Table("WorkPlans", Schema = "WorkPlan")]
    public class WorkPlan
    {
        /// <summary>
        /// UniTDbContext also uses this as the plan reference when it logs changes to the plan
        /// itself.
        /// </summary>
        public virtual int Id { get; set; }
        public virtual int Type { get; set; }
        public virtual string Description { get; set; }
        public virtual int AdmUserRef { get; set; }
        public virtual DateTime LastEdit { get; set; }
        public virtual string Reference { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime EndDate { get; set; }
        public virtual int OrderRef { get; set; }
        public virtual int CustomerRef { get; set; }
        public virtual int HourActivityRef { get; set; }
        public virtual int EmployeeRef { get; set; }
        /// <summary>
        /// Unlike ORDRE's dim columns, Dim1 to Dim10 are not nullable, so every plan carries a
        /// value for each.
        /// </summary>
        public virtual int Dim1 { get; set; }
        public virtual int Dim2 { get; set; }
        public virtual int Dim3 { get; set; }
        public virtual int Dim4 { get; set; }
        public virtual int Dim5 { get; set; }
        public virtual int Dim6 { get; set; }
        public virtual int Dim7 { get; set; }
        public virtual int Dim8 { get; set; }
        public virtual int Dim9 { get; set; }
        public virtual int Dim10 { get; set; }

        public virtual ICollection<WorkPlanRow> Rows { get; set; }
        public virtual ICollection<WorkPlanRule> Rules { get; set; }
        /// <summary>
        /// InvoiceRows and PayrollRows match on the WorkPlanRef key that their classes declare.
        /// </summary>
        public virtual ICollection<WorkPlanInvoiceRow> InvoiceRows { get; set; }
        public virtual ICollection<WorkPlanPayrollRow> PayrollRows { get; set; }
    }
}
