namespace Fennotor.WorkPlan.Budget.Models
{
    /// <summary>
    /// One amount line of a template: Fixed gives Amount per whole period, Weekdays gives Amount
    /// per chosen weekday in the period, in odd or even week numbers only when so set. Every
    /// property has a public setter, as CloneInjection requires.
    /// </summary>
    public class BudgetTemplateDetailModel
    {
        public int Id { get; set; }
        public DistributionMode DistributionMode { get; set; } = DistributionMode.Fixed;
        public decimal Amount { get; set; }
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }
        public bool Sunday { get; set; }
        public WeekdaysIntervalMode WeekdaysIntervalMode { get; set; }
    }
}
