/*
 * Gives data code access to the work-plan database through the container. The connection factory
 * is resolved once, at construction, and reused for every new connection, while settings
 * repositories and WorkPlanDB instances are resolved from the container on each call.
 */
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using SimpleInjector;
using System.Data.Common;

namespace Fennotor.WorkPlan.Main.CoreServices
{
    class WorkPlanDbSource : IWorkPlanDbSource
    {
        private Container container;
        private IConnectionFactory connectionFactory;

        public WorkPlanDbSource(Container container)
        {
            this.container = container;
            // Resolving here means the connection factory must already be registered when this
            // object is first created.
            this.connectionFactory = this.container.GetInstance<IConnectionFactory>();
        }

        public ISettingsRepository GetSettings()
        {
            return this.container.GetInstance<ISettingsRepository>();
        }

        public DbConnection CreateConnection()
        {
            return this.connectionFactory.CreateConnection();
        }

        public WorkPlanDB CreateWorkPlanDb()
        {
            return this.container.GetInstance<WorkPlanDB>();
        }
    }
}
