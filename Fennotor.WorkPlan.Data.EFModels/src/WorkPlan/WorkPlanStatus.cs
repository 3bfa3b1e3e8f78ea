namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan
{
    /// <summary>
    /// The Status of a <see cref="WorkPlanRow"/>.
    /// </summary>
    public enum WorkPlanStatus
    {
        Normal = 0,
        Deviation = 1,
        Transactioned = 2
    }
}
