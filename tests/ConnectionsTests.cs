/*
 * Tests how UniAccessInfo derives rights from FakeDb answers chosen by SQL text, with the user and
 * client taken from FakeLogin.
 */
using System.Linq;
using Fennotor.WorkPlan.Connections;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class ConnectionsTests
    {
        [Fact]
        public void AccessInfo_AdminHasBudgetAccessWithoutTheTaskLookup()
        {
            // Only the statement containing GroupID = 1 gets a 1; every other query gets null.
            var db = new FakeDb { Answer = (sql, args) => sql.Contains("GroupID = 1") ? (object)1 : null };

            var access = new UniAccessInfo(db, new FakeLogin());

            Assert.True(access.IsAdmin);
            Assert.True(access.HasBudgetAccess);
            Assert.Equal((0, false), (access.EmployeeRef, access.IsEmployeeLocked));
            // An admin is granted budget access without the budget query ever running.
            Assert.DoesNotContain(db.Statements, s => s.Sql.Contains("MW_WORKPLAN_BUDGET"));
        }

        [Fact]
        public void AccessInfo_UserRightsComeFromTheirEmployeeAndTheClientsTasks()
        {
            var db = new FakeDb
            {
                Answer = (sql, args) => sql.Contains("EmployeeNumber") ? 42 : sql.Contains("LockEmployeeToUser") ? true : sql.Contains("MW_WORKPLAN_BUDGET") ? (object)1 : null
            };

            var access = new UniAccessInfo(db, new FakeLogin());

            Assert.False(access.IsAdmin);
            Assert.False(access.HasTimeregAllMenusAccess);
            Assert.True(access.HasBudgetAccess);
            Assert.Equal((42, true), (access.EmployeeRef, access.IsEmployeeLocked));
            // The budget lookup receives FakeLogin's client number, client year and user id, in
            // that order.
            Assert.Equal(new object[] { 12, 2024, 5 }, db.Statements.Single(s => s.Sql.Contains("MW_WORKPLAN_BUDGET")).Args);
        }
    }
}
