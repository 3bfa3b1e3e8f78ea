/*
 * Declares permission lookups for employees and orders and the accessible user IDs.
 */
using System.Collections.Generic;

namespace Fennotor.WorkPlan.Security
{
    public interface IAccessProvider
    {
        AccessInfo GetEmployeeAccess(int employeeNo);
        AccessInfo GetOrderAccess(int orderNo);
        IEnumerable<int> GetAccessibleUserIds();
    }
}
