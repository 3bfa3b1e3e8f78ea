using System.Linq;
using Fennotor.WorkPlan.WorkAssignment;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class WorkAssignmentTests
    {
        [Fact]
        public void StartupProcedures_GiveEveryRowWithoutOneAnApprovalRecord()
        {
            var db = new FakeDb();

            new WorklistStartupProcedures(db).RunStartupProcedures();

            var sql = db.Statements.Single().Sql;
            Assert.Contains("INSERT INTO t.[WorkPlan].[Approval]", sql);
            Assert.Contains("WHERE NOT EXISTS(SELECT * FROM t.[WorkPlan].[Approval] WHERE RowId = wpr.Id)", sql);
        }
    }
}
