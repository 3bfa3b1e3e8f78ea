using System.Data.Entity;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan.Budget;

namespace Fennotor.WorkPlan.Data.EFModels
{
    /// <summary>
    /// The product's own tables, schema [WorkPlan] of the client's time database; the migrations
    /// create these. UniTDbContext adds the host's tables and the user.
    /// </summary>
    public class WorkPlanContext : DbContext
    {
        static WorkPlanContext()
        {
            // The schema is kept by the migrations that DatabaseUpdater applies.
            Database.SetInitializer<WorkPlanContext>(null);
        }

        /// <summary>
        /// For DbMigrator, which connects to its configuration's TargetDatabase instead.
        /// </summary>
        public WorkPlanContext()
            : base("WorkPlan")
        {
        }

        public WorkPlanContext(string connectionString)
            : base(connectionString)
        {
        }

        public DbSet<WorkPlan.WorkPlan> WorkPlans { get; set; }
        public DbSet<WorkPlanRow> WorkPlanRows { get; set; }
        public DbSet<WorkPlanRule> WorkPlanRules { get; set; }
        public DbSet<WorkPlanRuleLink> WorkPlanRuleLinks { get; set; }
        public DbSet<WorkPlanAdditionLink> WorkPlanAdditionLinks { get; set; }
        public DbSet<WorkPlanAbsenceLink> WorkPlanAbsenceLinks { get; set; }
        public DbSet<WorkPlanSubstituteCandidateLink> WorkPlanSubstituteCandidateLinks { get; set; }
        public DbSet<WorkPlanInvoiceRow> WorkPlanInvoiceRows { get; set; }
        public DbSet<WorkPlanPayrollRow> WorkPlanPayrollRows { get; set; }
        public DbSet<WorkPlanEmployeeColor> WorkPlanEmployeeColors { get; set; }
        public DbSet<WorkPlanChangeLog> WorkPlanChangeLogs { get; set; }
        public DbSet<OrderBudget> OrderBudgets { get; set; }
        public DbSet<OrderBudgetDetail> OrderBudgetDetails { get; set; }
        public DbSet<OrderBudgetDetailAdjustment> OrderBudgetDetailAdjustments { get; set; }
        public DbSet<OrderBudgetTemplate> OrderBudgetTemplates { get; set; }
        public DbSet<OrderBudgetTemplateDetail> OrderBudgetTemplateDetails { get; set; }
        public DbSet<Import_WorkPlan> Import_WorkPlans { get; set; }
        public DbSet<Import_WorkPlanRow> Import_WorkPlanRows { get; set; }
    }
}
