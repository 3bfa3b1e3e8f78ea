/*
 * Turns the bound value into an hour activity number before the concrete check. An int is used as
 * is and anything else is parsed from ToString, so "15" becomes 15 while "" fails. Zero counts as
 * valid without touching the database.
 */
using System.Windows.Controls;

namespace Fennotor.WorkPlan.Validation.ValidationRules.HourActivity
{
    public abstract class HourActivityValidationRule : CachingValidationRule
    {
        public abstract ValidationResult DoValidateHourActivity(int hourActivityRef);

        protected sealed override ValidationResult DoValidate(object value)
        {
            int hourActivityRef;
            if(value is int)
            {
                hourActivityRef = (int)value;
            }
            else
            {
                if(!int.TryParse(value.ToString(), out hourActivityRef))
                {
                    return new ValidationResult(false, "Verdien er ikke et gyldig timeartnr.");
                }
            }

            if(hourActivityRef == 0)
            {
                return ValidationResult.ValidResult;
            }

            return DoValidateHourActivity(hourActivityRef);
        }
    }
}
