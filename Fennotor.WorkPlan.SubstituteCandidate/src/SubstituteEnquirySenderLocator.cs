/*
 * Finds sender factories by reflection over this assembly and resolves each through the
 * SimpleInjector container, so callers get one factory per available export format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SimpleInjector;

namespace Fennotor.WorkPlan.SubstituteCandidate
{
    public class SubstituteEnquirySenderLocator
    {
        private static readonly Assembly ThisAssembly = Assembly.GetExecutingAssembly();

        /// <summary>
        /// Computed once for the type: only exported, concrete classes that implement the factory
        /// interface and whose names end with "SubstituteEnquirySenderFactory" are included.
        /// </summary>
        private static readonly Type[] SubstituteEnquirySenderFactoryTypes =
            ThisAssembly.GetExportedTypes()
                .Where(type => type.IsClass && !type.IsAbstract)
                .Where(type => typeof(ISubstituteEnquirySenderFactory).IsAssignableFrom(type))
                .Where(type => type.Name.EndsWith("SubstituteEnquirySenderFactory"))
                .ToArray();

        private readonly Container container;

        public SubstituteEnquirySenderLocator(Container container)
        {
            this.container = container;
        }

        public ISubstituteEnquirySenderFactory[] GetSubstituteEnquirySenders()
        {
            var result = new List<ISubstituteEnquirySenderFactory>();

            foreach (var type in SubstituteEnquirySenderFactoryTypes)
            {
                // The container builds each factory, for example giving the CSV factory its
                // container; the cast succeeds because the types were filtered to implement the
                // interface.
                var instance = this.container.GetInstance(type) as ISubstituteEnquirySenderFactory;
                result.Add(instance);
            }

            return result.ToArray();
        }
    }
}
