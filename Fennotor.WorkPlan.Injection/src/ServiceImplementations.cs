/*
 * Keeps two static, process-wide lists of registration entries, one for single services and one
 * for collections. Register and RegisterCollection append in call order, and the getters hand out
 * array snapshots. Entries are never removed or deduplicated, so registering the same pair twice
 * keeps both.
 */
using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Injection
{
    public static class ServiceImplementations
    {
        private static List<ServiceRegistrationInfo> serviceRegistrations = new List<ServiceRegistrationInfo>();
        private static List<ServiceRegistrationInfo> collectionRegistrations = new List<ServiceRegistrationInfo>();
        public static ServiceRegistrationInfo[] GetRegistrations()
        {
            // ToArray copies the list, so editing the result leaves the registry unchanged, and
            // later registrations don't appear in an earlier snapshot.
            return serviceRegistrations.ToArray();
        }

        public static ServiceRegistrationInfo[] GetCollectionRegistrations()
        {
            return collectionRegistrations.ToArray();
        }

        public static void Register(ServiceRegistrationInfo registrationInfo)
        {
            serviceRegistrations.Add(registrationInfo);
        }

        /// <summary>
        /// Stores the entry apart from those of Register: all entries for one interface are
        /// resolved together as a collection.
        /// </summary>
        public static void RegisterCollection(ServiceRegistrationInfo registrationInfo)
        {
            collectionRegistrations.Add(registrationInfo);
        }
    }
}
