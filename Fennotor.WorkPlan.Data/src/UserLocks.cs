/*
 * Works out once, at construction, which Employee and Dim2 values the current user is restricted
 * to. Admins, and users without a positive EmployeeRef, get neither, so both stay 0. Otherwise,
 * Employee is set when the user is employee-locked, and Dim2 is read from the user's tl_Employee
 * row when the lock-to-department setting is on.
 */
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.Data
{
    public class UserLocks : IUserLocks
    {
        private IConnectionFactory connectionFactory;
        private IUniLoginInfo uniLoginInfo;
        private IUniAccessInfo uniAccessInfo;

        public int Employee { get; private set; }
        public int Dim2 { get; private set; }

        public UserLocks(IConnectionFactory connectionFactory, IUniLoginInfo uniLoginInfo, IUniAccessInfo uniAccessInfo, ISettingsRepository settings)
        {
            this.connectionFactory = connectionFactory;
            this.uniLoginInfo = uniLoginInfo;
            this.uniAccessInfo = uniAccessInfo;

            if (!this.uniAccessInfo.IsAdmin)
            {
                var userEmployeeRef = uniAccessInfo.EmployeeRef;
                if (userEmployeeRef > 0)
                {
                    if (uniAccessInfo.IsEmployeeLocked)
                    {
                        Employee = userEmployeeRef;
                    }

                    if (settings.GetBool("workplan.lock_employee_to_department"))
                    {
                        // A null query result becomes 0 through the ?? operator, the same value as
                        // no restriction.
                        Dim2 = (int?)connectionFactory.ExecuteScalar("SELECT Dim2 FROM tl_Employee WHERE EmployeeNumber = @0;", userEmployeeRef) ?? 0;
                    }
                }
            }
        }
    }
}
