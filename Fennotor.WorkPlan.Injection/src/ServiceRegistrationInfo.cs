/*
 * Describes one registration: requested type, concrete type and lifetime, all fixed at
 * construction.
 */
using System;

namespace Fennotor.WorkPlan.Injection
{
    public enum ServiceRegistrationLifetime
    {
        Transient = 0,
        Singleton = 1,
    }

    public class ServiceRegistrationInfo
    {
        /// <summary>
        /// Private setters make each property read-only after construction.
        /// </summary>
        public Type Interface { get; private set; }
        public Type Implementation { get; private set; }
        public ServiceRegistrationLifetime Lifetime { get; private set; }

        /// <summary>
        /// The lifetime defaults to Transient when omitted; neither type argument is checked for
        /// null.
        /// </summary>
        public ServiceRegistrationInfo(Type iface, Type implementation, ServiceRegistrationLifetime lifetime = ServiceRegistrationLifetime.Transient)
        {
            this.Interface = iface;
            this.Implementation = implementation;
            this.Lifetime = lifetime;
        }
    }
}
