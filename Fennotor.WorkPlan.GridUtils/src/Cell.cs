using System.Windows;
using Xceed.Wpf.DataGrid;

namespace Fennotor.WorkPlan.GridUtils
{
    /// <summary>
    /// Static helper class containing attached properties for operating on
    /// instances of the Xceed.Wpf.DataGrid.Cell class.
    /// </summary>
    public static class Cell
    {
        /// <summary>
        /// The Template attached property.
        /// </summary>
        public static readonly DependencyProperty TemplateProperty =
            DependencyProperty.RegisterAttached("Template", typeof(string), typeof(Cell),
                                                new FrameworkPropertyMetadata(null, OnTemplateChanged));

        /// <summary>
        /// Reads the shared template name for a cell; null when none has been set.
        /// </summary>
        public static string GetTemplate(DependencyObject d)
        {
            return d.GetValue(TemplateProperty) as string;
        }

        public static void SetTemplate(DependencyObject d, string value)
        {
            d.SetValue(TemplateProperty, value);
        }

        /// <summary>
        /// Works only on Xceed cells; on any other element the name is stored but nothing is
        /// applied.
        /// </summary>
        private static void OnTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as Xceed.Wpf.DataGrid.Cell;
            if(target == null) return;

            // Look up to see if we've registered this template name for a shared template
            var ct = SharedColumnTemplates.GetColumnTemplate(GetTemplate(d));
            // An unknown or cleared template name gives no template, and the cell is left as it is.
            if (ct == null) return;

            // Need to apply the cell content template here.
            target.ContentTemplate = ct.CellContentTemplate;
        }
    }
}
