/*
 * Order check that passes when ORDRE has a row whose Ordrenr equals the parsed number, closed or
 * not. Closing is tested separately by OrderNotClosedValidationRule, so the two can give different
 * messages.
 */
using Fennotor.WorkPlan.Common.Extensions;
using System.Windows.Controls;

using Fennotor.Connections.Extensions;

namespace Fennotor.WorkPlan.Validation.ValidationRules.Order
{
    public class OrderExistsValidationRule : OrderValidationRule
    {
        private IConnectionFactory connectionFactory;

        public OrderExistsValidationRule(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public override ValidationResult DoValidateOrder(int orderRef)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // The EXISTS query yields 1 or no row; the code reads null as a missing order.
                if (connection.ExecuteScalar("SELECT 1 WHERE EXISTS(SELECT * FROM c..ORDRE WHERE Ordrenr = @0);", orderRef) == null)
                {
                    return new ValidationResult(false, "Ordren eksisterer ikke.");
                }
                else
                {
                    return ValidationResult.ValidResult;
                }
            }
        }
    }
}
