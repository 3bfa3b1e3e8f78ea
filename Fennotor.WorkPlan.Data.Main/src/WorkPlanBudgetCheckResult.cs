namespace Fennotor.WorkPlan.Data.Main
{
    /// <summary>
    /// The outcome of a budget check; Description says why it failed and is empty when it passed.
    /// </summary>
    public class WorkPlanBudgetCheckResult
    {
        public WorkPlanBudgetCheckResult(bool isValid, string description)
        {
            IsValid = isValid;
            Description = description;
        }

        public bool IsValid { get; private set; }
        public string Description { get; private set; }
    }
}
