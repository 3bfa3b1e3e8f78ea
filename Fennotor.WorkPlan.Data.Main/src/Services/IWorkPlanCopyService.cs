/*
 * Hands out a copier bound to the work plan with the given id.
 */
using Fennotor.WorkPlan.Data.Main.Interfaces;

namespace Fennotor.WorkPlan.Data.Main.Services
{
    public interface IWorkPlanCopyService
    {
        IWorkPlanCopier GetCopier(int workPlanId);
    }
}
