/*
 * Turns the bound value into a customer number before the concrete check. An int is used as is and
 * anything else is parsed from ToString, so "1042" becomes 1042 while "abc" fails. Zero counts as
 * valid with no database query.
 */
using System.Windows.Controls;

namespace Fennotor.WorkPlan.Validation.ValidationRules.Customer
{
    public abstract class CustomerValidationRule : CachingValidationRule
    {
        public abstract ValidationResult DoValidateCustomer(int customerRef);

        protected sealed override ValidationResult DoValidate(object value)
        {
            int customerRef;
            if(value is int)
            {
                customerRef = (int)value;
            }
            else
            {
                if(!int.TryParse(value.ToString(), out customerRef))
                {
                    return new ValidationResult(false, "Verdien er ikke et gyldig kundenr.");
                }
            }

            if(customerRef == 0)
            {
                return ValidationResult.ValidResult;
            }

            return DoValidateCustomer(customerRef);
        }
    }
}
