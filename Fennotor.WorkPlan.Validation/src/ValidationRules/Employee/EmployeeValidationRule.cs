/*
 * Turns the bound value into an employee number before the concrete check. An int is used as is
 * and anything else is parsed from ToString, so "207" becomes 207 while "x1" fails. Zero counts as
 * valid with no database query.
 */
using System.Windows.Controls;

namespace Fennotor.WorkPlan.Validation.ValidationRules.Employee
{
    public abstract class EmployeeValidationRule : CachingValidationRule
    {
        public abstract ValidationResult DoValidateEmployee(int employeeRef);

        protected sealed override ValidationResult DoValidate(object value)
        {
            int employeeRef;
            if(value is int)
            {
                employeeRef = (int)value;
            }
            else
            {
                if(!int.TryParse(value.ToString(), out employeeRef))
                {
                    return new ValidationResult(false, "Verdien er ikke et gyldig ansattnr.");
                }
            }

            if(employeeRef == 0)
            {
                return ValidationResult.ValidResult;
            }

            return DoValidateEmployee(employeeRef);
        }
    }
}
