using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Injection
{
    public static class ServiceImplementations
    {
        /// <summary>
        /// Entries are kept in insertion order and duplicates are not rejected.
        /// </summary>
        private static List<ServiceRegistrationInfo> serviceRegistrations = new List<ServiceRegistrationInfo>();
        public static ServiceRegistrationInfo[] GetRegistrations()
        {
            // Returns a copy, so callers cannot alter the stored list.
            return serviceRegistrations.ToArray();
        }

        public static void Register(ServiceRegistrationInfo registrationInfo)
        {
            serviceRegistrations.Add(registrationInfo);
        }

        /// <summary>
        /// Stores the entry the same way as Register; nothing marks it as a collection entry.
        /// </summary>
        public static void RegisterCollection(ServiceRegistrationInfo registrationInfo)
        {
            serviceRegistrations.Add(registrationInfo);
        }
    }
}
