/*
 * Customer check that fails unless DEBITOR has a row with this Kontonr whose Ikke_Aktiv is null or
 * 0, so a missing customer fails here too. It reaches the database only for nonzero numbers the
 * base class has already parsed.
 */
using Fennotor.WorkPlan.Common.Extensions;
using System.Windows.Controls;

using Fennotor.Connections.Extensions;

namespace Fennotor.WorkPlan.Validation.ValidationRules.Customer
{
    public class CustomerActiveValidationRule : CustomerValidationRule
    {
        private IConnectionFactory connectionFactory;

        public CustomerActiveValidationRule(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public override ValidationResult DoValidateCustomer(int customerRef)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // The query returns either 1 or no row; the code reads a null scalar as no
                // matching active customer.
                if (connection.ExecuteScalar("SELECT 1 WHERE EXISTS(SELECT * FROM c..DEBITOR WHERE Kontonr = @0 AND ISNULL(Ikke_Aktiv,0) = 0);", customerRef) == null)
                {
                    return new ValidationResult(false, "Kunde er ikke aktiv.");
                }
                else
                {
                    return ValidationResult.ValidResult;
                }
            }
        }
    }
}
