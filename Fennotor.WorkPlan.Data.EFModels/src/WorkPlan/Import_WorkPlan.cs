using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan
{
    /// <summary>
    /// A plan read from an import file, waiting for usp_Import_WorkPlan. The table's Import_Status
    /// (0 new, -2 claimed by a batch, 1 imported, -1 may be claimed again) and Import_BatchRef are
    /// kept by SQL only.
    /// </summary>
    [Table("Import_WorkPlans", Schema = "WorkPlan")]
    public class Import_WorkPlan
    {
        public virtual int Id { get; set; }
        public virtual int AdmUserRef { get; set; }
        public virtual int Type { get; set; }
        public virtual string Description { get; set; }
        public virtual string Reference { get; set; }
        public virtual int OrderRef { get; set; }
        public virtual int CustomerRef { get; set; }
        public virtual int HourActivityRef { get; set; }
        public virtual int EmployeeRef { get; set; }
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

        [ForeignKey("Import_WorkPlan_Ref")]
        public virtual ICollection<Import_WorkPlanRow> Import_Rows { get; set; }
    }
}
