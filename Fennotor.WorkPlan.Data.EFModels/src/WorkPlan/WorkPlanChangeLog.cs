using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan
{
    /// <summary>
    /// One changed column of a plan's record, written by UniTDbContext.SaveChanges with the user
    /// of the context.
    /// </summary>
    [Table("ChangeLog", Schema = "WorkPlan")]
    public class WorkPlanChangeLog
    {
        public virtual int Id { get; set; }
        public virtual DateTime Date { get; set; }
        public virtual int WorkPlanRef { get; set; }
        public virtual int UserId { get; set; }
        public virtual string TableName { get; set; }
        public virtual string ColumnName { get; set; }
        public virtual int RowId { get; set; }
        public virtual string OldValue { get; set; }
        public virtual string NewValue { get; set; }
    }
}
