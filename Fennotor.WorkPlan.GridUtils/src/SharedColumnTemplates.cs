/*
 * Maps short names to ColumnTemplate objects read from this assembly's ColumnTemplates.xaml,
 * building the map on the first lookup. A short name is a resource key with its trailing
 * "ColumnTemplate" removed. When Injection raises InstanceResolverChanged, the map is dropped and
 * the next lookup reloads the dictionary. Column and Cell get their templates through
 * GetColumnTemplate.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;

namespace Fennotor.WorkPlan.GridUtils
{
    internal static class SharedColumnTemplates
    {
        private static readonly Regex GetColumnTemplateNameRegex = new Regex(@"(\w+)ColumnTemplate$");

        private static readonly string AssemblyName = Assembly.GetExecutingAssembly().GetName().Name;
        private static Dictionary<string, ColumnTemplate> columnTemplates;

        /// <summary>
        /// The static constructor runs before any member is used, so the subscription exists before
        /// the first map is built.
        /// </summary>
        static SharedColumnTemplates()
        {
            Injection.Injection.InstanceResolverChanged += Injection_InstanceResolverChanged;
        }

        private static void Injection_InstanceResolverChanged(object sender, EventArgs e)
        {
            // Only clears the map; the reload waits until the next read of ColumnTemplates.
            columnTemplates = null;
        }

        private static Dictionary<string, ColumnTemplate> ColumnTemplates
        {
            get
            {
                if (columnTemplates == null)
                    InitializeColumnTemplates();

                return columnTemplates;
            }
        }

        private static ResourceDictionary LoadResourceDictionary(string name)
        {
            return Application.LoadComponent(new Uri(AssemblyName + ";component/" + name + ".xaml", UriKind.Relative)) as ResourceDictionary;
        }

        private static void InitializeColumnTemplates()
        {
            // The field is set before loading, so if loading or a duplicate name throws, the
            // partly filled map stays and later lookups don't retry.
            columnTemplates = new Dictionary<string, ColumnTemplate>();
            var rd = LoadResourceDictionary("ColumnTemplates");
            
            foreach (string key in rd.Keys)
            {
                Match m = GetColumnTemplateNameRegex.Match(key);
                if (m.Success)
                {
                    // For the key "GridColumnTemplate" this gives "Grid"; a value that isn't a
                    // ColumnTemplate is stored as null.
                    string name = m.Groups[1].Value;
                    var val = rd[key] as ColumnTemplate;
                    columnTemplates.Add(name, val);
                }
            }
        }

        /// <summary>
        /// Gets an instance of column template defined in the resource directory
        /// </summary>
        /// <param name="templateName">Name of the column template.</param>
        /// <returns>Instance of the named column template, or null if the name isn't found.</returns>
        public static ColumnTemplate GetColumnTemplate(string templateName)
        {
            // A null name, as when the template is cleared, finds no template.
            if (templateName == null || !ColumnTemplates.ContainsKey(templateName)) return null;

            return ColumnTemplates[templateName];
        }
    }
}
