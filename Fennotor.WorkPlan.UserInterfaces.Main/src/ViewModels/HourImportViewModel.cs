/*
 * Shows the finalized hours that are still waiting in the import table. Refresh reads them into
 * FinalizeRow objects so they can be listed with the same fields as in finalizing.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.UserInterfaces.Main.Services;
using static Fennotor.WorkPlan.UserInterfaces.Main.ViewModels.FinalizeViewModel;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// The finalized hours that wait for the ERP's hour import.
    /// </summary>
    public class HourImportViewModel : ViewModelBase
    {
        private readonly IConnectionFactory connectionFactory;
        private IList<FinalizeRow> rows = new List<FinalizeRow>();

        public HourImportViewModel(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public IList<FinalizeRow> Rows
        {
            get { return rows; }
            private set { Set(ref rows, value); }
        }

        public void Refresh()
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // Only rows of this finalizer's import agent with no TransmainRef yet are read.
                // ExternalRef is shown as RowId, and IsFinalized is always true.
                Rows = connection.Query<FinalizeRow>(@"SELECT ExternalRef AS RowId, [Date], EmployeeRef, OrderRef, ActivitiesRef AS HourActivityRef, Amount, FromTime, ToTime, Description, CAST(1 AS BIT) AS IsFinalized
FROM t..Import_TransMain WHERE ImportAgentRef = @ImportAgentRef AND TransmainRef IS NULL ORDER BY [Date], EmployeeRef;",
                    new { TimeregWorkPlanRowFinalizer.ImportAgentRef }).ToList();
            }
        }
    }
}
