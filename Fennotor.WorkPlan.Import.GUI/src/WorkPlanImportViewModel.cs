/*
 * Holds the current user's staged plans, read with Dapper, and passes their ids one at a time to a
 * batch started from IWorkPlanImportService. Refresh replaces the whole list and raises
 * PropertyChanged so that bound views redraw. Import walks that list and records in HasImported
 * whether at least one plan went through.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dapper;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using Fennotor.WorkPlan.Import.Services;

namespace Fennotor.WorkPlan.Import.GUI
{
    /// <summary>
    /// The user's staged plans that wait for import, and the batch that turns them into work plans.
    /// </summary>
    public class WorkPlanImportViewModel : INotifyPropertyChanged
    {
        private readonly IConnectionFactory connectionFactory;
        private readonly IUniLoginInfo uniLoginInfo;
        private readonly IWorkPlanImportService workPlanImportService;

        private IList<Import_WorkPlan> workPlans = new List<Import_WorkPlan>();
        public IList<Import_WorkPlan> WorkPlans
        {
            get { return workPlans; }
            private set
            {
                workPlans = value;
                // This is raised only when the list is replaced as a whole; changes inside the
                // list are not announced.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("WorkPlans"));
            }
        }

        /// <summary>
        /// Once true, it is never reset, even when a later import fails.
        /// </summary>
        public bool HasImported { get; private set; }

        public WorkPlanImportViewModel(IConnectionFactory connectionFactory, IUniLoginInfo uniLoginInfo, IWorkPlanImportService workPlanImportService)
        {
            this.connectionFactory = connectionFactory;
            this.uniLoginInfo = uniLoginInfo;
            this.workPlanImportService = workPlanImportService;
        }

        public void Refresh()
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // Lists only plans of the logged-in user whose Import_Status is 0 or -1, in Id
                // order. Dapper maps the columns to Import_WorkPlan by name, and ToList reads
                // every row before the connection closes.
                WorkPlans = connection.Query<Import_WorkPlan>(@"SELECT Id, [Description], Reference, OrderRef, EmployeeRef, CustomerRef, HourActivityRef
FROM t.[WorkPlan].[Import_WorkPlans] WHERE AdmUserRef = @UserId AND Import_Status IN (0,-1) ORDER BY Id;",
                    new { uniLoginInfo.UserId }).ToList();
            }
        }

        /// <summary>
        /// One batch imports every listed plan; a failure stops the rest, and plans imported before
        /// it stay imported.
        /// </summary>
        public void Import()
        {
            // The using block disposes the batch even when an import throws.
            using (var batch = workPlanImportService.StartBatch())
            {
                foreach (var workPlan in WorkPlans)
                {
                    batch.Import(workPlan.Id);
                    // This is set after each import that returns, so a throw on the first plan
                    // leaves it false.
                    HasImported = true;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
