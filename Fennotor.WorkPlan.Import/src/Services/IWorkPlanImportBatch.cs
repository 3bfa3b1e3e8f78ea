using System;

namespace Fennotor.WorkPlan.Import.Services
{
    /// <summary>
    /// Holds all locks while alive.
    /// </summary>
    public interface IWorkPlanImportBatch : IDisposable
    {
        void Import(int importWorkPlanId);
    }
}
