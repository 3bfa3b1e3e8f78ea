using System.Collections.ObjectModel;

namespace Fennotor.WorkPlan.Budget.Models
{
    /// <summary>
    /// How an order's budget of one type is made: the periods (DistributionKey) and the amount
    /// lines whose sum gives each period's amount.
    /// </summary>
    public class BudgetTemplateModel
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public int OrderRef { get; set; }
        public BudgetTypeModel BudgetType { get; set; }
        public DistributionKey DistributionKey { get; set; } = DistributionKey.Month;
        public ObservableCollection<BudgetTemplateDetailModel> Details { get; set; } = new ObservableCollection<BudgetTemplateDetailModel>();
    }
}
