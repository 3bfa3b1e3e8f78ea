/*
 * Maps dbo.tl_Employee: an employee number key the database does not generate, plus an optional
 * dim2.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.UniC
{
    [Table("tl_Employee", Schema = "dbo")]
    public class tl_Employee
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual int EmployeeNumber { get; set; }
        public virtual int? dim2 { get; set; }
    }
}
