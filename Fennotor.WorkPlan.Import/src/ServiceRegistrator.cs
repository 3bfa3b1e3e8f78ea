using System;
using System.Linq;
using System.Reflection;

using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.Import.Services;

namespace Fennotor.WorkPlan.Import
{
    /// <summary>
    /// Registers every exported interface in a namespace ending in ".Services" with its one
    /// exported implementing class as a singleton. Registration runs once, from the static
    /// constructor.
    /// </summary>
    public static class ServiceRegistrator
    {
        private static readonly Assembly ThisAssembly;

        /// <summary>
        /// The static constructor runs at most once per app domain, so calling Initialize
        /// repeatedly never registers services twice.
        /// </summary>
        static ServiceRegistrator()
        {
            ThisAssembly = Assembly.GetExecutingAssembly();
            RegisterServices();
        }

        /// <summary>
        /// Called by Inject when initializing the plugin.
        /// Use this method to trigger static constructor that will register all services.
        /// </summary>
        public static void Initialize()
        {
        }

        private static void RegisterServices()
        {
            // Interfaces with no implementing class are skipped, but two or more implementations
            // make Single throw, which fails the static constructor and leaves the type unusable.
            foreach (var service in ThisAssembly.GetExportedTypes()     // Enumerate all exported types
                .Where(type => type.IsInterface)                        // Select interfaces
                .Where(type => type.Namespace.EndsWith(".Services"))    // Select interface that is in the .Services namespace of aggregated namespace..
                .Select(iface => new
                {                                                       // Obtain implementation classes
                    iface = iface, implementations = ThisAssembly.GetExportedTypes()
                    .Where(c => c.IsClass)
                    .Where(c => iface.IsAssignableFrom(c))
                })
                .Where(c => c.implementations.Any())                    // Select those with at least one implementation.
                .Select(c => new ServiceRegistrationInfo(c.iface, c.implementations.Single(), ServiceRegistrationLifetime.Singleton)))    // Create ServiceRegistrationInfo with the single implementation, lifetime = singleton
            {
                ServiceImplementations.Register(service);               // Register service implementations
            }
        }
    }
}
