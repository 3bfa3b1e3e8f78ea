using System.Data.Entity.Migrations;

namespace Fennotor.WorkPlan.Data.EFModels.Migrations
{
    /// <summary>
    /// The hand-written migrations of the [WorkPlan] schema in this namespace; automatic migrations
    /// stay off, so the host's tables are never touched. Set TargetDatabase to the time database.
    /// </summary>
    public sealed class Configuration : DbMigrationsConfiguration<WorkPlanContext>
    {
    }
}
