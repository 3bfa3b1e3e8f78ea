using Fennotor.WorkPlan.Data.NameSources;
using Fennotor.WorkPlan.Injection;
using System;
using System.Linq;
using System.Reflection;

namespace Fennotor.WorkPlan.Data
{
    public static class ServiceRegistrator
    {
        private static readonly Assembly ThisAssembly;

        static ServiceRegistrator()
        {
            // Assigned before the Register methods run, since each of them reads it.
            ThisAssembly = Assembly.GetExecutingAssembly();
            RegisterNameSources();
            RegisterFactories();
            RegisterServices();
        }

        /// <summary>
        /// Empty on purpose: the first call triggers the static constructor, which does all the
        /// registration, and later calls do nothing more.
        /// </summary>
        public static void Initialize()
        {
            // just for registring all services as this has not been called due to typeloading
        }

        private static void RegisterNameSources()
        {
            // Single throws if two eligible classes implement the same interface. Interfaces with
            // no eligible class are dropped first by the Any filter, which is how
            // DimensionNameSource, marked NoAutoRegistration, stays out.
            var nameSourceRegs =
                ThisAssembly
                    .GetExportedTypes()
                    .Where(type => type.IsInterface)
                    .Where(type => typeof(INameSource).IsAssignableFrom(type) && type != typeof(INameSource)) // Only interfaces derived from INameSource, but not INameSource itself
                    .Select(iface => new
                    {
                        iface,
                        implementations = ThisAssembly
                                              .GetExportedTypes()
                                              .Where(c => c.IsClass && !c.IsAbstract)
                                              .Where(c => iface.IsAssignableFrom(c))
                                              .Where(c => !c.GetCustomAttributes(typeof(NoAutoRegistrationAttribute), false).Any())
                    })
                    .Where(c => c.implementations.Any())
                    .Select(c => new ServiceRegistrationInfo(c.iface, c.implementations.Single(), ServiceRegistrationLifetime.Singleton));

            foreach (var reg in nameSourceRegs)
            {
                ServiceImplementations.Register(reg);
            }
        }

        private static void RegisterFactories()
        {
            ServiceImplementations.Register(new ServiceRegistrationInfo(typeof(IDimensionNameSourceFactory), typeof(DimensionNameSourceFactory), ServiceRegistrationLifetime.Singleton));
        }

        private static void RegisterServices()
        {
            // GetInterface matches by name, so RecordLockService, for example, is registered under
            // IRecordLockService. A Service class that lacks such an interface is skipped.
            var serviceRegs = ThisAssembly
                                  .GetExportedTypes()
                                  .Where(type => type.IsClass && !type.IsAbstract)
                                  .Where(type => type.Name.EndsWith("Service"))
                                  .Select(type => new
                                  {
                                      type,
                                      iface = type.GetInterface("I" + type.Name)
                                  })
                                  .Where(c => c.iface != null)
                                  .Select(c => new ServiceRegistrationInfo(c.iface, c.type, ServiceRegistrationLifetime.Singleton));

            foreach (var reg in serviceRegs)
            {
                ServiceImplementations.Register(reg);
            }
        }
    }
}
