/*
 * Employee check that fails only when LN_EmployeeDetails holds a row for this EmpNo whose
 * EmpStatus is not 0. An employee with no details row, or with only status 0 rows, passes.
 */
using Fennotor.WorkPlan.Common.Extensions;
using System.Windows.Controls;

using Fennotor.Connections.Extensions;

namespace Fennotor.WorkPlan.Validation.ValidationRules.Employee
{
    public class EmployeeNotEndedValidationRule : EmployeeValidationRule
    {
        private IConnectionFactory connectionFactory;

        public EmployeeNotEndedValidationRule(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public override ValidationResult DoValidateEmployee(int employeeRef)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // NOT EXISTS inverts the test, so a null scalar is the failing case; one row with
                // EmpStatus 2 gives null and the message. In SQL a row with EmpStatus null does
                // not compare unequal to 0, so it does not cause a failure.
                if (connection.ExecuteScalar("SELECT 1 WHERE NOT EXISTS(SELECT * FROM y..LN_EmployeeDetails WHERE EmpNo = @0 AND EmpStatus <> 0);", employeeRef) == null)
                {
                    return new ValidationResult(false, "Ansatt er ikke aktiv.");
                }
                else
                {
                    return ValidationResult.ValidResult;
                }
            }
        }
    }
}
