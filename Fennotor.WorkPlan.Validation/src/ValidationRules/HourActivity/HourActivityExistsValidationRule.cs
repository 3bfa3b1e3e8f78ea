/*
 * Hour activity check that passes when Activities has a row whose ActivityID equals the parsed
 * number, whether or not it is active. It pairs with the not-ended rule, so a missing activity and
 * an inactive one can get different messages.
 */
using Fennotor.WorkPlan.Common.Extensions;
using System.Windows.Controls;

using Fennotor.Connections.Extensions;

namespace Fennotor.WorkPlan.Validation.ValidationRules.HourActivity
{
    public class HourActivityExistsValidationRule : HourActivityValidationRule
    {
        private IConnectionFactory connectionFactory;

        public HourActivityExistsValidationRule(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public override ValidationResult DoValidateHourActivity(int hourActivityRef)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // SELECT 1 WHERE EXISTS yields one row or none; the code reads a null scalar as no
                // such activity.
                if (connection.ExecuteScalar("SELECT 1 WHERE EXISTS(SELECT * FROM t..Activities WHERE ActivityID = @0);", hourActivityRef) == null)
                {
                    return new ValidationResult(false, "Timeart eksisterer ikke.");
                }
                else
                {
                    return ValidationResult.ValidResult;
                }
            }
        }
    }
}
