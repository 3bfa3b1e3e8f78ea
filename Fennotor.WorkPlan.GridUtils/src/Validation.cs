/*
 * Attached Rules property that, set on a column, wraps each given ValidationRule in a
 * PassthroughCellValidationRule and adds it to the column's CellValidationRules.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.ValidationRules;

namespace Fennotor.WorkPlan.GridUtils
{
    public static class Validation
    {
        public static readonly DependencyProperty RulesProperty =
            DependencyProperty.RegisterAttached("Rules", typeof(IEnumerable<ValidationRule>), typeof(Validation),
                                                new FrameworkPropertyMetadata(null, OnRulesChanged));




        public static IEnumerable<ValidationRule> GetRules(DependencyObject d)
        {
            return (IEnumerable<ValidationRule>)d.GetValue(RulesProperty);
        }

        public static void SetRules(DependencyObject d, IEnumerable<ValidationRule> value)
        {
            d.SetValue(RulesProperty, value);
        }

        private static void OnRulesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as ColumnBase;
            // Targets that aren't columns are ignored.
            if (target == null) return;

            // Nothing is removed, so setting the property again appends the new rules after those
            // added earlier.
            foreach (ValidationRule vr in (e.NewValue as IEnumerable<ValidationRule>))
                target.CellValidationRules.Add(new PassthroughCellValidationRule(vr));
        }
    }
}
