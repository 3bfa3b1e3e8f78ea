using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Fennotor.WorkPlan.Data.Main.Interfaces;

namespace Fennotor.WorkPlan.Data.Main
{
    /// <summary>
    /// Each call reads through a database object of its own, disposed before the rows are
    /// returned.
    /// </summary>
    public class DetailViewRowSource : IDetailViewRowSource
    {
        private readonly IWorkPlanDbSource workPlanDbSource;

        public DetailViewRowSource(IWorkPlanDbSource workPlanDbSource)
        {
            this.workPlanDbSource = workPlanDbSource;
        }

        public IEnumerable<DetailViewRow> GetDetailViewRows(DateTime currentDate, Expression<Func<EFModels.WorkPlan.WorkPlan, bool>> predicate)
        {
            using (var workPlanDb = workPlanDbSource.CreateWorkPlanDb())
            {
                workPlanDb.Open();
                return workPlanDb.FetchDetailTable(currentDate, predicate);
            }
        }
    }
}
