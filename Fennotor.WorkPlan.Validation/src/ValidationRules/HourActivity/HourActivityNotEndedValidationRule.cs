/*
 * Hour activity check that fails unless Activities has a row with this ActivityID whose NotActive
 * is null or 0. A missing activity therefore fails here too, with the "er avsluttet" message
 * rather than the missing-activity one.
 */
using Fennotor.WorkPlan.Common.Extensions;
using System.Windows.Controls;

using Fennotor.Connections.Extensions;

namespace Fennotor.WorkPlan.Validation.ValidationRules.HourActivity
{
    public class HourActivityNotEndedValidationRule : HourActivityValidationRule
    {
        private IConnectionFactory connectionFactory;

        public HourActivityNotEndedValidationRule(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public override ValidationResult DoValidateHourActivity(int hourActivityRef)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // A null scalar means no row met both conditions; NotActive set to 1 gives null
                // and the message.
                if (connection.ExecuteScalar("SELECT 1 WHERE EXISTS(SELECT * FROM t..Activities WHERE ActivityID = @0 AND ISNULL(NotActive,0) = 0);", hourActivityRef) == null)
                {
                    return new ValidationResult(false, "Timeart er avsluttet.");
                }
                else
                {
                    return ValidationResult.ValidResult;
                }
            }
        }
    }
}
