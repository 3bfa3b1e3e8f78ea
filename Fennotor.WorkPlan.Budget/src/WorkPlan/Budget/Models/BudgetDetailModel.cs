/*
 * Holds one budget period's dates and amounts, each raising a change notification through Set when
 * it changes, together with the period's list of adjustments.
 */
using System;
using System.Collections.ObjectModel;

namespace Fennotor.WorkPlan.Budget.Models
{
    /// <summary>
    /// One period of a budget; Amount is OriginalAmount plus the adjustments' changes.
    /// </summary>
    public class BudgetDetailModel : ChangeTrackingModel
    {
        private int id;
        private DateTime startDate;
        private DateTime endDate;
        private decimal amount;
        private decimal originalAmount;

        public int Id { get => id; set => Set(ref id, value); }
        public DateTime StartDate { get => startDate; set => Set(ref startDate, value); }
        public DateTime EndDate { get => endDate; set => Set(ref endDate, value); }
        public decimal Amount { get => amount; set => Set(ref amount, value); }
        /// <summary>
        /// Generation sets Amount and OriginalAmount to the same value, so a freshly made period
        /// starts with no adjustment.
        /// </summary>
        public decimal OriginalAmount { get => originalAmount; set => Set(ref originalAmount, value); }
        /// <summary>
        /// This is a plain auto property, so replacing the collection raises no PropertyChanged.
        /// Only adding or removing items notifies, through the collection's own events.
        /// </summary>
        public ObservableCollection<BudgetDetailAdjustmentModel> Adjustments { get; set; } = new ObservableCollection<BudgetDetailAdjustmentModel>();
    }
}
