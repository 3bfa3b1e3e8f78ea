/*
 * Read-only views of a login (user id, client number and year, name) and of its admin and access
 * flags, employee reference and lock state.
 */
namespace Fennotor.WorkPlan
{
    public interface IUniLoginInfo
    {
        int UserId { get; }
        int ClientNo { get; }
        int ClientYear { get; }
        string UserName { get; }
    }

    public interface IUniAccessInfo
    {
        bool IsAdmin { get; }
        bool HasTimeregAllMenusAccess { get; }
        bool HasBudgetAccess { get; }
        int EmployeeRef { get; }
        bool IsEmployeeLocked { get; }
    }
}
