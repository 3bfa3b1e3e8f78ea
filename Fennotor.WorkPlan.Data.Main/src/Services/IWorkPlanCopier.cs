/*
 * Disposable copier for a single work plan; Copy returns the new id, and WorkPlanAction lets the
 * caller adjust the copy.
 */
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using System;

namespace Fennotor.WorkPlan.Data.Main.Services
{
    public interface IWorkPlanCopier : IDisposable
    {
        Action<EFModels.WorkPlan.WorkPlan> WorkPlanAction { get; set; }
        int Copy();
    }
}
