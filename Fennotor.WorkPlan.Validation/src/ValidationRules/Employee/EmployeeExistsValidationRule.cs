/*
 * Employee check that passes when tl_Employee has a row whose EmployeeNumber equals the parsed
 * number. The base class handles parsing and lets zero through. Status is not looked at here;
 * EmployeeNotEndedValidationRule checks it separately.
 */
using Fennotor.WorkPlan.Common.Extensions;
using System.Windows.Controls;

using Fennotor.Connections.Extensions;

namespace Fennotor.WorkPlan.Validation.ValidationRules.Employee
{
    public class EmployeeExistsValidationRule : EmployeeValidationRule
    {
        private IConnectionFactory connectionFactory;

        public EmployeeExistsValidationRule(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public override ValidationResult DoValidateEmployee(int employeeRef)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // A null from the EXISTS query is read as no such employee.
                if (connection.ExecuteScalar("SELECT 1 WHERE EXISTS(SELECT * FROM c..tl_Employee WHERE EmployeeNumber = @0);", employeeRef) == null)
                {
                    return new ValidationResult(false, "Ansatt eksisterer ikke.");
                }
                else
                {
                    return ValidationResult.ValidResult;
                }
            }
        }
    }
}
