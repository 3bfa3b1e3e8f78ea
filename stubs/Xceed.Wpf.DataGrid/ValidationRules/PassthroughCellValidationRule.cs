// Stands in for the Xceed DataGrid for WPF rule that runs a plain WPF ValidationRule on a cell value.
using System.Globalization;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid.ValidationRules
{
    public class PassthroughCellValidationRule : CellValidationRule
    {
        public PassthroughCellValidationRule(ValidationRule validationRule)
        {
            ValidationRule = validationRule;
        }

        public ValidationRule ValidationRule { get; }

        public override ValidationResult Validate(object value, CultureInfo culture) => ValidationRule.Validate(value, culture);
    }
}
