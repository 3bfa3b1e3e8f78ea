using System.Linq;
using System.Reflection;
using Fennotor.WorkPlan.Injection;

namespace Fennotor.WorkPlan.Data.Main
{
    public static class ServiceRegistrator
    {
        private static bool initialized;

        /// <summary>
        /// Registers, once, each class of this assembly whose name ends in "Service" for the
        /// interface named "I" plus its name, e.g. WorkPlanCopyService as IWorkPlanCopyService.
        /// </summary>
        public static void Initialize()
        {
            if (initialized)
                return;

            initialized = true;
            var serviceRegs = Assembly.GetExecutingAssembly()
                                      .GetExportedTypes()
                                      .Where(type => type.IsClass && !type.IsAbstract)
                                      .Where(type => type.Name.EndsWith("Service"))
                                      .Select(type => new { type, iface = type.GetInterface("I" + type.Name) })
                                      .Where(c => c.iface != null)
                                      .Select(c => new ServiceRegistrationInfo(c.iface, c.type, ServiceRegistrationLifetime.Singleton));

            foreach (var reg in serviceRegs)
                ServiceImplementations.Register(reg);
        }
    }
}
