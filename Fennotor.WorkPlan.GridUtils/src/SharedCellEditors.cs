/*
 * Reads the CellEditors.xaml resource dictionary of this assembly on the first lookup and serves
 * its cell editors by short name. The cached map is built once and nothing shown resets it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using Xceed.Wpf.DataGrid;

namespace Fennotor.WorkPlan.GridUtils
{
    public static class SharedCellEditors
    {
        /// <summary>
        /// The short name is the \w run just before the suffix, so the key "DateCellEditor" gives
        /// "Date"; keys without the suffix are skipped.
        /// </summary>
        private static readonly Regex GetCellEditorNameRegex = new Regex(@"(\w+)CellEditor$");

        private static readonly string AssemblyName = Assembly.GetExecutingAssembly().GetName().Name;
        private static Dictionary<string, CellEditor> cellEditors;

        private static Dictionary<string, CellEditor> CellEditors
        {
            get
            {
                if (cellEditors == null)
                    Initialize();

                return cellEditors;
            }
        }

        private static ResourceDictionary LoadResourceDictionary(string name)
        {
            // Builds a relative pack URI of the form "AssemblyName;component/CellEditors.xaml".
            return Application.LoadComponent(new Uri(AssemblyName + ";component/" + name + ".xaml", UriKind.Relative)) as ResourceDictionary;
        }

        private static void Initialize()
        {
            cellEditors = new Dictionary<string, CellEditor>();
            var rd = LoadResourceDictionary("CellEditors");

            foreach (string key in rd.Keys)
            {
                Match m = GetCellEditorNameRegex.Match(key);
                if (m.Success)
                {
                    string name = m.Groups[1].Value;
                    // A matching key whose value isn't a CellEditor is stored as null, and
                    // GetCellEditor then returns null for it.
                    var val = rd[key] as CellEditor;
                    // Add throws if two keys reduce to the same short name, such as
                    // "a.DateCellEditor" and "b.DateCellEditor", both giving "Date".
                    cellEditors.Add(name, val);
                }
            }
        }

        /// <summary>
        /// Gets an instance of cell editor defined in the resource directory
        /// </summary>
        /// <param name="cellEditorName">Name of the cell editor.</param>
        /// <returns>Instance of the named cell editor, or null if the name isn't found.</returns>
        public static CellEditor GetCellEditor(string cellEditorName)
        {
            // Reading CellEditors here builds the map on the first call; a null name makes
            // ContainsKey throw.
            if (!CellEditors.ContainsKey(cellEditorName)) return null;

            return CellEditors[cellEditorName];
        }
    }
}
