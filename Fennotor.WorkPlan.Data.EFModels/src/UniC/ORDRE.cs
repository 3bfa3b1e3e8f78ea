/*
 * Maps the dbo.ORDRE table for Entity Framework: an order number as key, an optional customer
 * number and ten optional dimension values.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.UniC
{
    [Table("ORDRE", Schema = "dbo")]
    public class ORDRE
    {
        /// <summary>
        /// With DatabaseGeneratedOption.None, EF sends Ordrenr on insert exactly as given, so a new
        /// order needs its number set first.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual int Ordrenr { get; set; }
        public virtual int? Kundenr { get; set; }
        public virtual int? dim1 { get; set; }
        public virtual int? dim2 { get; set; }
        public virtual int? dim3 { get; set; }
        public virtual int? dim4 { get; set; }
        public virtual int? dim5 { get; set; }
        public virtual int? dim6 { get; set; }
        public virtual int? dim7 { get; set; }
        public virtual int? dim8 { get; set; }
        public virtual int? dim9 { get; set; }
        public virtual int? dim10 { get; set; }
    }
}
