/*
 * Order check that fails unless ORDRE has a row with this Ordrenr whose ms_avsluttet is null or 0.
 * A missing order therefore also fails here, with the closed-order message.
 */
using Fennotor.WorkPlan.Common.Extensions;
using System.Windows.Controls;

using Fennotor.Connections.Extensions;

namespace Fennotor.WorkPlan.Validation.ValidationRules.Order
{
    public class OrderNotClosedValidationRule : OrderValidationRule
    {
        private IConnectionFactory connectionFactory;

        public OrderNotClosedValidationRule(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public override ValidationResult DoValidateOrder(int orderRef)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // A null scalar means no open row matched; ms_avsluttet set to 1 gives null and
                // "Ordren er avsluttet."
                if (connection.ExecuteScalar("SELECT 1 WHERE EXISTS(SELECT * FROM c..ORDRE WHERE Ordrenr = @0 AND ISNULL(ms_avsluttet,0) = 0);", orderRef) == null)
                {
                    return new ValidationResult(false, "Ordren er avsluttet.");
                }
                else
                {
                    return ValidationResult.ValidResult;
                }
            }
        }
    }
}
