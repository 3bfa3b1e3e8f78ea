/*
 * Registers this assembly's public types with ServiceImplementations when the type is first used.
 * Concrete classes whose names end in "Service" are paired with an interface named "I" plus the
 * class name, and concrete IView classes are paired with their single interface that derives from
 * IView. Both scans run once, from the static constructor.
 */
using System.Linq;
using System.Reflection;
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.UI;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.Budget
{
    public static class ServiceRegistrator
    {
        private static readonly Assembly ThisAssembly;

        static ServiceRegistrator()
        {
            ThisAssembly = Assembly.GetExecutingAssembly();

            RegisterServices();
            RegisterViews();
        }

        /// <summary>
        /// The body is empty because calling it forces the static constructor to run, so
        /// registration happens once, before this call returns.
        /// </summary>
        public static void Initialize()
        {
        }

        private static void RegisterServices()
        {
            // Example: a public class BudgetService that implements IBudgetService is registered
            // under that interface, while a Service class with no interface of matching name is
            // skipped.
            var serviceRegistrations =
                ThisAssembly.GetExportedTypes()
                    .Where(type => type.IsClass && !type.IsAbstract)
                    .Where(
                        type =>
                            type.Name.EndsWith("Service"))
                    .Select(type => new {type, iface = type.GetInterface("I" + type.Name)})
                    .Where(a => a.iface != null).Select(a => new ServiceRegistrationInfo(a.iface, a.type));

            foreach (var registration in serviceRegistrations)
            {
                ServiceImplementations.Register(registration);
            }
        }

        private static void RegisterViews()
        {
            // Single throws if a view class implements no IView-derived interface other than
            // IView, or more than one, and a throw in the static constructor surfaces as a
            // TypeInitializationException.
            var viewRegistrations = ThisAssembly.GetExportedTypes()
                .Select(type => new
                {
                    type,
                    viewInterfaces =
                        type.GetInterfaces()
                            .Where(iface => iface != typeof (IView))
                            .Where(iface => typeof (IView).IsAssignableFrom(iface))
                })
                .Where(a => a.type.IsClass && !a.type.IsAbstract)
                .Where(a => typeof (IView).IsAssignableFrom(a.type))
                .Select(a => new ServiceRegistrationInfo(a.viewInterfaces.Single(), a.type));

            foreach (var registration in viewRegistrations)
            {
                ServiceImplementations.Register(registration);
            }
        }
    }
}
