/*
 * Turns the bound value into an order number before the concrete check. An int is used as is and
 * anything else is parsed from ToString, so "5001" becomes 5001 while "5.1" fails. Zero counts as
 * valid with no query.
 */
using System.Windows.Controls;

namespace Fennotor.WorkPlan.Validation.ValidationRules.Order
{
    public abstract class OrderValidationRule : CachingValidationRule
    {
        public abstract ValidationResult DoValidateOrder(int orderRef);

        protected sealed override ValidationResult DoValidate(object value)
        {
            int orderRef;
            if(value is int)
            {
                orderRef = (int)value;
            }
            else
            {
                if(!int.TryParse(value.ToString(), out orderRef))
                {
                    return new ValidationResult(false, "Verdien er ikke et gyldig ordrenr.");
                }
            }

            if(orderRef == 0)
            {
                return ValidationResult.ValidResult;
            }

            return DoValidateOrder(orderRef);
        }
    }
}
