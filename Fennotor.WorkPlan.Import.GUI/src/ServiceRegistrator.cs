using System.Linq;
using System.Reflection;
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.Import.GUI
{
    public static class ServiceRegistrator
    {
        private static readonly Assembly ThisAssembly;

        /// <summary>
        /// Registration runs once, the first time this class is touched.
        /// </summary>
        static ServiceRegistrator()
        {
            ThisAssembly = Assembly.GetExecutingAssembly();
            RegisterViews();
        }

        /// <summary>
        /// Empty on purpose: calling it only forces the static constructor to run.
        /// </summary>
        public static void Initialize()
        {
        }

        /// <summary>
        /// Each public concrete IView class is registered under its one interface derived from
        /// IView.
        /// </summary>
        private static void RegisterViews()
        {
            var viewRegistrations = ThisAssembly.GetExportedTypes()
                .Select(type => new
                {
                    type,
                    viewInterfaces = type.GetInterfaces()
                        .Where(iface => iface != typeof(IView))
                        .Where(iface => typeof(IView).IsAssignableFrom(iface))
                })
                .Where(a => a.type.IsClass && !a.type.IsAbstract)
                .Where(a => typeof(IView).IsAssignableFrom(a.type))
                .Select(a => new ServiceRegistrationInfo(a.viewInterfaces.Single(), a.type));

            foreach (var registration in viewRegistrations)
                ServiceImplementations.Register(registration);
        }
    }
}
