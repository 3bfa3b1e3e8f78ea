/*
 * Customer check that passes when any DEBITOR row has this Kontonr, whatever its active flag.
 * Paired with the active rule, it lets a missing customer and an inactive one get different
 * messages.
 */
using Fennotor.WorkPlan.Common.Extensions;
using System.Windows.Controls;

using Fennotor.Connections.Extensions;

namespace Fennotor.WorkPlan.Validation.ValidationRules.Customer
{
    public class CustomerExistsValidationRule : CustomerValidationRule
    {
        private IConnectionFactory connectionFactory;

        public CustomerExistsValidationRule(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public override ValidationResult DoValidateCustomer(int customerRef)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // SELECT 1 WHERE EXISTS yields one row or none; the code takes null to mean no
                // matching customer.
                if (connection.ExecuteScalar("SELECT 1 WHERE EXISTS(SELECT * FROM c..DEBITOR WHERE Kontonr = @0);", customerRef) == null)
                {
                    return new ValidationResult(false, "Kunde eksisterer ikke.");
                }
                else
                {
                    return ValidationResult.ValidResult;
                }
            }
        }
    }
}
