using System;
using System.Collections.ObjectModel;

namespace Fennotor.WorkPlan.Budget.Models
{
    /// <summary>
    /// An order's budget of one budget type, made from a template; Id 0 is a budget not yet saved.
    /// </summary>
    public class BudgetModel
    {
        public int Id { get; set; }
        public int TemplateId { get; set; }
        public string Description { get; set; }
        public int OrderRef { get; set; }
        public int BudgetType { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public ObservableCollection<BudgetDetailModel> Details { get; set; } = new ObservableCollection<BudgetDetailModel>();
    }
}
