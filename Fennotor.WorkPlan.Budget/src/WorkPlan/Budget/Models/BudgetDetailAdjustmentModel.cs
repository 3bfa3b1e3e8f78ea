using System;

namespace Fennotor.WorkPlan.Budget.Models
{
    /// <summary>
    /// A manual change of a period's amount; Signature and Created are set when it is first saved.
    /// </summary>
    public class BudgetDetailAdjustmentModel : ChangeTrackingModel
    {
        private int id;
        private string comment;
        private decimal amountChange;
        private string signature;
        private DateTime created;

        public int Id { get => id; set => Set(ref id, value); }
        public string Comment { get => comment; set => Set(ref comment, value); }
        public decimal AmountChange { get => amountChange; set => Set(ref amountChange, value); }
        public string Signature { get => signature; set => Set(ref signature, value); }
        public DateTime Created { get => created; set => Set(ref created, value); }
    }
}
