/*
 * Holds one process-wide resolver behind a static property and forwards instance requests to it.
 * Setting the property replaces the resolver and then notifies subscribers.
 */
using System;

namespace Fennotor.WorkPlan.Injection
{
    /// <summary>
    /// Helper class for injecting values in WPF.
    /// </summary>
    public static class Injection
    {
        private static IInstanceResolver instanceResolver;

        // Static methods
        public static IInstanceResolver InstanceResolver
        {
            get { return instanceResolver; }
            set
            {
                instanceResolver = value;
                // Checking first avoids invoking a null delegate when nobody has subscribed.
                if (InstanceResolverChanged != null)
                {
                    // Sender is null because the raising class is static.
                    InstanceResolverChanged(null, EventArgs.Empty);
                }
            }
        }
        public static event EventHandler InstanceResolverChanged;
        public static object GetInstance(Type type)
        {
            // Throws NullReferenceException if no resolver was assigned.
            return instanceResolver.GetInstance(type);
        }
    }
}
