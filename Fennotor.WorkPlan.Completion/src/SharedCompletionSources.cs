/*
 * Builds a name-keyed registry of completion sources: public source classes in this assembly are
 * found by reflection once, instantiated through the injection resolver on first lookup, and
 * joined by ten dimension sources. The registry is dropped whenever the resolver changes, so the
 * next Get rebuilds it with the new resolver.
 */
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Completion.IntelliCompleteSources;
using Fennotor.WorkPlan.Controls;
using Fennotor.WorkPlan.Injection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Fennotor.WorkPlan.Completion
{
    public static class SharedCompletionSources
    {
        /// <summary>
        /// Captures the prefix before the suffix, so OrderIntelliCompleteSource registers as
        /// "Order".
        /// </summary>
        private static readonly Regex GetIntelliCompleteSourceNameRegex = new Regex(@"(\w+)IntelliCompleteSource$");
        private static readonly Type[] IntelliCompleteSourceTypes;
        private static Dictionary<string, IIntelliCompleteSource> completionSources;

        private static Dictionary<string, IIntelliCompleteSource> CompletionSources
        {
            get
            {
                // Built lazily on first access, and again after a resolver change clears it.
                if (completionSources == null)
                    InitializeCompletionSources();

                return completionSources;
            }
        }

        static SharedCompletionSources()
        {
            IntelliCompleteSourceTypes = Assembly.GetExecutingAssembly().GetExportedTypes()
                .Where(type => type.IsClass && !type.IsAbstract)
                .Where(type => !type.GetCustomAttributes(typeof(NoAutoRegistrationAttribute), false).Any())
                .Where(type => typeof(IIntelliCompleteSource).IsAssignableFrom(type))
                .Where(type => type.Namespace.EndsWith(@".IntelliCompleteSources"))
                .Where(type => type.Name.EndsWith(@"IntelliCompleteSource"))
                .ToArray();

            // Resolver changes discard the built sources, since they were created by the previous
            // resolver.
            Injection.Injection.InstanceResolverChanged += Injection_InstanceResolverChanged;
        }

        /// <summary>
        /// Calling it forces the static constructor to run, performing the type scan and the event
        /// subscription early.
        /// </summary>
        public static void InitializeStatic()
        {
        }

        private static void Injection_InstanceResolverChanged(object sender, EventArgs e)
        {
            completionSources = null;
        }

        private static void InitializeCompletionSources()
        {
            completionSources = new Dictionary<string, IIntelliCompleteSource>();

            foreach (var type in IntelliCompleteSourceTypes)
            {
                var match = GetIntelliCompleteSourceNameRegex.Match(type.Name);
                if (match.Success)
                {
                    var name = match.Groups[1].Value;
                    // Dictionary.Add throws if two scanned types yield the same name.
                    completionSources.Add(name, Injection.Injection.GetInstance(type) as IIntelliCompleteSource);
                }
            }

            var connectionFactory = Injection.Injection.GetInstance(typeof(IConnectionFactory)) as IConnectionFactory;
            // Registers Dim1 through Dim10, each querying the dimension type equal to its number.
            for (int i = 1; i <= 10; i++)
            {
                var name = string.Format(@"Dim{0}", i);
                var source = new DimensionIntelliCompleteSource(connectionFactory, i);
                completionSources.Add(name, source);
            }
        }

        public static IIntelliCompleteSource Get(string name)
        {
            // Unknown names return null instead of throwing; keys are matched case-sensitively.
            if (!CompletionSources.ContainsKey(name))
                return null;

            return CompletionSources[name];
        }
    }
}
