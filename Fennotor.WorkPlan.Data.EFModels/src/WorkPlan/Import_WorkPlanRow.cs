/*
 * Maps WorkPlan.Import_WorkPlanRows: one staged row of a plan waiting for import, with its date,
 * times, amount and description.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan
{
    [Table("Import_WorkPlanRows", Schema = "WorkPlan")]
    public class Import_WorkPlanRow
    {
        public virtual int Id { get; set; }
        /// <summary>
        /// This is a plain key column with no navigation property, so EF never loads the parent
        /// staged plan from here.
        /// </summary>
        public virtual int Import_WorkPlan_Ref { get; set; }
        public virtual DateTime LastEdit { get; set; }
        public virtual DateTime Date { get; set; }
        public virtual DateTime FromTime { get; set; }
        public virtual DateTime ToTime { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual string Description { get; set; }
    }
}
