/*
 * Runs the worklist startup procedures against FakeDb and checks that exactly one statement was
 * issued, an insert into the Approval table.
 */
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

            Assert.Contains("INSERT INTO t.[WorkPlan].[Approval]", db.Statements.Single().Sql);
        }
    }
}
