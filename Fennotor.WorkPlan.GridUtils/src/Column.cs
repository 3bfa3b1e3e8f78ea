using System.Windows;
using Xceed.Wpf.DataGrid;

namespace Fennotor.WorkPlan.GridUtils
{
    /// <summary>
    /// Static helper class containing attached properties for operating on
    /// instances of the Xceed.Wpf.DataGrid.Column class.
    /// </summary>
    public static class Column
    {
        /// <summary>
        /// The Template attached property.
        /// </summary>
        public static readonly DependencyProperty TemplateProperty =
            DependencyProperty.RegisterAttached("Template", typeof(string), typeof(Column),
                                                new FrameworkPropertyMetadata(null, OnTemplateChanged));

        /// <summary>
        /// Reads the shared template name for a column; null when none has been set.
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
        /// Copies every setting of the named shared template onto the column, replacing values set
        /// before.
        /// </summary>
        private static void OnTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as ColumnBase;
            if (target == null) return;

            // Look up to see if we've registered this template name for a shared template
            var ct = SharedColumnTemplates.GetColumnTemplate(GetTemplate(d));

            // Unknown or cleared names give a null template here, which is ignored.
            if (ct == null) return;
            ct.Apply(target);
        }
    }
}
