/*
 * Scans the executing assembly's public types in the static constructor and registers each
 * concrete class implementing IView against its more specific view interface. Callers invoke
 * Initialize only to force that constructor to run, so the registration happens at most once per
 * application domain.
 */
using System;
using System.Linq;
using System.Reflection;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.Injection;


namespace Fennotor.WorkPlan.UserInterfaces.Main
{
    public static class ServiceRegistrator
    {
        #region [====== FIELDS ======]

        private static readonly Assembly ThisAssembly;

        #endregion [======================]


        #region [====== CONSTRUCTORS ======]

        static ServiceRegistrator()
        {
            ThisAssembly = Assembly.GetExecutingAssembly();
            RegisterViews();
        }

        #endregion [===========================]


        #region [====== METHODS ======]

        /// <summary>
        /// The body is empty because touching any static member runs the static constructor first,
        /// so this call triggers registration.
        /// </summary>
        public static void Initialize() { /*Calls the Static Constructor of Registration Class*/ }

        private static void RegisterViews()
        {
            var interfaceImplementations = ThisAssembly.GetExportedTypes()
                .Select(type => new
                {
                    type,
                    viewInterfaces = type.GetInterfaces()
                                            .Where(iface => iface != typeof(IView))
                                            .Where(iface => typeof(IView).IsAssignableFrom(iface))
                });
            // Single throws if a view class implements no interface derived from IView, or more
            // than one, so each view needs exactly one such interface besides IView itself.
            foreach (var registration in interfaceImplementations.Where(c => c.type.IsClass && !c.type.IsAbstract)
                                                                .Where(c => typeof(IView).IsAssignableFrom(c.type))
                                                                .Select(c => new ServiceRegistrationInfo(c.viewInterfaces.Single(), c.type)))
            {
                //Registration Info contains InterfaceType-ImplType-ImplLifetimeScope
                ServiceImplementations.Register(registration);
            }
        }

        #endregion [==========================]
    }
}
