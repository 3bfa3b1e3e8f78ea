/*
 * Builds and hands out one shared instance per validation rule, keyed by name. The static
 * constructor scans this assembly for concrete ValidationRule types in sub-namespaces of
 * ValidationRules and names each one "Collection/TypeName". The first lookup creates an instance
 * of each through Injection, adds ten dimension rules and caches the result of every spec it
 * resolves. A change of the injection resolver clears both caches, so the next lookup rebuilds
 * them.
 */
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.Validation.ValidationRules;
using Fennotor.WorkPlan.Validation.ValidationRules.Employee;
using Fennotor.WorkPlan.Validation.ValidationRules.HourActivity;
using Fennotor.WorkPlan.Validation.ValidationRules.Order;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Fennotor.WorkPlan.Validation
{
    public static class SharedValidationRules
    {
        class ValidationRuleTypeInfo
        {
            public string Name { get; private set; }
            public Type Type { get; private set; }

            public ValidationRuleTypeInfo(string name, Type type)
            {
                Name = name;
                Type = type;
            }
        }

        /// <summary>
        /// Group 1 takes the word right after "ValidationRules", e.g. "Order" from
        /// "Fennotor.WorkPlan.Validation.ValidationRules.Order".
        /// </summary>
        private static readonly Regex GetCollectionNameRegex = new Regex(@"[\w\.]*.ValidationRules.(\w+)");

        /// <summary>
        /// Name and type pairs from the scan, fixed once the static constructor has run.
        /// </summary>
        private static readonly ValidationRuleTypeInfo[] ValidationRuleTypeInfos;

        /// <summary>
        /// Maps each rule name to its instance; null means not yet built, or cleared by a resolver
        /// change.
        /// </summary>
        private static Dictionary<string, ValidationRule> validationRules;
        /// <summary>
        /// Maps each spec string to the rules it matched. It is only meaningful together with
        /// validationRules, so the two are created and cleared together.
        /// </summary>
        private static Dictionary<string, ValidationRule[]> specMatchCache;

        static SharedValidationRules()
        {
            // The trailing dot in ".ValidationRules." leaves out the ValidationRules namespace
            // itself, so DimensionValidationRule is not scanned and is added by hand in
            // InitializeValidationRules.
            var byNamespace =
            from type in Assembly.GetExecutingAssembly().GetExportedTypes()
            where type.IsClass && !type.IsAbstract
            where typeof(ValidationRule).IsAssignableFrom(type)
            where type.Namespace.Contains(".ValidationRules.")
            group type by type.Namespace into nsGroup
            select nsGroup;

            var valRuleTypeInfos = new List<ValidationRuleTypeInfo>();
            foreach (var grp in byNamespace)
            {
                var ns = grp.Key;
                var mt = GetCollectionNameRegex.Match(ns);
                if (mt.Success)
                {
                    var collectionName = mt.Groups[1].Value;
                    foreach (var type in grp)
                    {
                        // For example, OrderExistsValidationRule in the namespace ending
                        // ValidationRules.Order gets the key "Order/OrderExistsValidationRule".
                        valRuleTypeInfos.Add(new ValidationRuleTypeInfo(string.Format("{0}/{1}", collectionName, type.Name), type));
                    }
                }
            }
            ValidationRuleTypeInfos = valRuleTypeInfos.ToArray();

            // Once subscribed, every resolver change drops the built instances, so no rule keeps
            // dependencies from an old resolver.
            Injection.Injection.InstanceResolverChanged += Injection_InstanceResolverChanged;
        }

        /// <summary>
        /// Has no body; calling it makes the runtime run the static constructor, which does the
        /// assembly scan and the event subscription at a point the caller chooses.
        /// </summary>
        public static void InitializeStatic() { }

        /// <summary>
        /// Only resets the caches; instances are rebuilt lazily on the next GetMatchingRules call,
        /// using the new resolver.
        /// </summary>
        private static void Injection_InstanceResolverChanged(object sender, EventArgs e)
        {
            //Invalidate cached validation rules
            validationRules = null;
            specMatchCache = null;
        }

        private static void InitializeValidationRules()
        {
            validationRules = new Dictionary<string, ValidationRule>();
            specMatchCache = new Dictionary<string, ValidationRule[]>();

            foreach (var valRuleTypeInfo in ValidationRuleTypeInfos)
            {
                var valRule = Injection.Injection.GetInstance(valRuleTypeInfo.Type) as ValidationRule;
                validationRules.Add(valRuleTypeInfo.Name, valRule);
            }

            var connectionFactory = Injection.Injection.GetInstance(typeof(IConnectionFactory)) as IConnectionFactory;

            // Adds one DimensionValidationRule for each dimension type from 1 to 10, all sharing
            // the factory resolved above; i = 3 gives the key "Dim3/Dim3ValidationRule".
            for (int i = 1; i <= 10; i++)
            {
                var valRuleName = string.Format("Dim{0}/Dim{0}ValidationRule", i);
                var valRule = new DimensionValidationRule(connectionFactory, i);
                validationRules.Add(valRuleName, valRule);
            }
        }

        /// <summary>
        /// Tests only validationRules for null, which is enough because both caches are set and
        /// cleared together.
        /// </summary>
        private static IEnumerable<ValidationRule> GetMatchingRules(string spec)
        {
            if (validationRules == null)
            {
                InitializeValidationRules();
            }

            //If we have the method result, just return it
            if (specMatchCache.ContainsKey(spec))
            {
                return specMatchCache[spec];
            }

            // Each spec is a regular expression tested unanchored against every key, so "Order/"
            // selects both order rules, and "Dim1" matches the Dim1 and Dim10 keys.
            var result = validationRules
                .Where(kvp => Regex.Match(kvp.Key, spec).Success)
                .Select(kvp => kvp.Value)
                .ToArray();

            //Cache method result for spec
            specMatchCache[spec] = result;

            return result;
        }

        /// <summary>
        /// Splits on ';', resolves each spec and merges the matches in order, skipping any instance
        /// already added; "Order/;Order/OrderExists" yields two rules, not three. The instances are
        /// shared by every caller, and so are their result caches.
        /// </summary>
        public static IEnumerable<ValidationRule> GetRules(string rules)
        {
            var specs = rules.Split(';');

            List<ValidationRule> validationRules = new List<ValidationRule>();
            foreach (var spec in specs)
            {
                var matchingRules = GetMatchingRules(spec);
                foreach (var rule in matchingRules)
                {
                    if (!validationRules.Contains(rule))
                        validationRules.Add(rule);
                }
            }

            return validationRules;
        }
    }
}
