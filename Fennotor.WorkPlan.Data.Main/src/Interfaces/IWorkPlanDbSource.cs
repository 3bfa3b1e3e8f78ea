/*
 * Factory for a settings repository, raw database connections and WorkPlanDB instances.
 */
using System.Data.Common;

namespace Fennotor.WorkPlan.Data.Main.Interfaces
{
    public interface IWorkPlanDbSource
    {
        ISettingsRepository GetSettings();
        DbConnection CreateConnection();
        WorkPlanDB CreateWorkPlanDb();
    }
}
