/*
 * Static registry of value converters looked up by short keys. The static constructor scans the
 * executing assembly once for converter types. The key-to-instance dictionary is built lazily on
 * the first lookup, with instances from Injection, plus ten dimension-name entries. When
 * Injection's instance resolver changes, the dictionary is dropped, and the next lookup rebuilds
 * it from the new resolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Data;

using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.Data.NameSources;
using System.ComponentModel;
using System.Windows;
using Fennotor.WorkPlan;
using Fennotor.WorkPlan.Converters.ValueConverters;
using System.Text.RegularExpressions;

namespace Fennotor.WorkPlan.Converters
{
    public static class SharedConverters
    {
        /// <summary>
        /// Captured once; it decides whether an unknown key returns null (designer) or throws.
        /// </summary>
        private static readonly bool InDesignMode;
        private static readonly Regex GetConverterNameRegex;
        private static readonly Type[] ConverterTypes;

        static SharedConverters()
        {
            InDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
            // Greedy \w+ backtracks to leave "Converter" at the end, so "AmountFormatConverter"
            // yields the key "AmountFormat".
            GetConverterNameRegex = new Regex(@"(\w+)Converter$");
            // Kept are public, concrete IValueConverter classes in a namespace ending
            // ".ValueConverters", named "...Converter", without NoAutoRegistration; only types are
            // collected here, no instances.
            ConverterTypes = Assembly.GetExecutingAssembly().GetExportedTypes().Where(type =>
                                              type.IsClass && !type.IsAbstract
                                           ).Where(type =>
                                              typeof(IValueConverter).IsAssignableFrom(type)
                                           ).Where(type =>
                                              !type.GetCustomAttributes(typeof(NoAutoRegistrationAttribute), false).Any()
                                           ).Where(type =>
                                              type.Namespace.EndsWith(".ValueConverters")
                                           ).Where(type =>
                                              type.Name.EndsWith("Converter")
                                           ).ToArray();

            Injection.Injection.InstanceResolverChanged += Injection_InstanceResolverChanged;
        }

        static void Injection_InstanceResolverChanged(object sender, EventArgs e)
        {
            // Forces the next lookup to rebuild with the new resolver; converters already handed
            // out stay with their callers.
            converters = null;
        }

        /// <summary>
        /// Calling this empty method forces the static constructor to run, so the type scan and
        /// event subscription happen at a chosen moment.
        /// </summary>
        public static void InitializeStatic() { }

        #region [ Service property ]

        private static Dictionary<string, IValueConverter> converters;

        private static Dictionary<string, IValueConverter> Converters
        {
            get
            {
                if (converters == null)
                    InitializeConverters();
                return converters;
            }
        }

        private static void InitializeConverters()
        {
            // Filled in a local and published only when complete, so a failed build is retried
            // on the next lookup.
            var result = new Dictionary<string, IValueConverter>();

            foreach (var converterType in ConverterTypes)
            {
                var match = GetConverterNameRegex.Match(converterType.Name);
                if (match.Success)
                {
                    string name = match.Groups[1].Value;
                    // Dictionary.Add throws on a repeated key, e.g. two same-named converter
                    // classes in different .ValueConverters namespaces; the exception leaves
                    // converters null so the next lookup retries.
                    result.Add(name, Injection.Injection.GetInstance(converterType) as IValueConverter);
                }
            }

            var dimensionNameSourceFactory = Injection.Injection.GetInstance(typeof(IDimensionNameSourceFactory)) as IDimensionNameSourceFactory;
            // Keys Dim1Name through Dim10Name, each converter bound to its own dimension number
            // and sharing one factory.
            for (int i = 1; i <= 10; ++i)
            {
                string name = string.Format("Dim{0}Name", i);
                var converter = new DimensionNameConverter(dimensionNameSourceFactory, i);
                result.Add(name, converter);
            }
            converters = result;
        }

        /// <summary>
        /// An unknown key such as "Foo" throws at runtime but returns null in the designer;
        /// "Dim3Name" returns the converter for dimension 3.
        /// </summary>
        public static IValueConverter GetConverter(string name)
        {
            if (!Converters.ContainsKey(name))
            {
                if (InDesignMode)
                    return null;
                throw new Exception(string.Format("Shared converter '{0}' not found!", name));
            }
            return Converters[name];
        }

        #endregion
    }
}
