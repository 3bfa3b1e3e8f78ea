/*
 * Registers each exported concrete class of this assembly that implements IView with
 * ServiceImplementations, keyed by its more specific view interface, as transient. This runs once,
 * from the static constructor, on first use of the class, such as a call to the empty Initialize.
 */
using System.Linq;
using System.Reflection;
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.WorkAssignment.UI
{
    public static class ServiceRegistrator
    {
        private static readonly Assembly ThisAssembly;

        static ServiceRegistrator()
        {
            ThisAssembly = Assembly.GetExecutingAssembly();

            RegisterViews();
        }

        //this method is just here to force loading of the class.
        public static void Initialize()
        {
        }

        /// <summary>
        /// Single below throws when a view class implements no sub-interface of IView, or more than
        /// one, so each view needs exactly one.
        /// </summary>
        private static void RegisterViews()
        {
            //acquiring all types that implement IView
            var registrations = ThisAssembly.GetExportedTypes()
                .Select(type => new { type = type, 
                                        viewInterfaces = type.GetInterfaces().Where(iface => iface != typeof(IView)).Where(iface => typeof(IView).IsAssignableFrom(iface)) })
                .Where(e => e.type.IsClass && !e.type.IsAbstract)
                .Where(e => typeof(IView).IsAssignableFrom(e.type))
                .Select(e => new ServiceRegistrationInfo( e.viewInterfaces.Single(),  e.type,  ServiceRegistrationLifetime.Transient));

            // The query is lazy and is only evaluated here.
            foreach (var registration in registrations)
            {
                ServiceImplementations.Register(registration);
            }
        }
    }
}
