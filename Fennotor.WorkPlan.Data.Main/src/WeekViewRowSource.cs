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
    public class WeekViewRowSource : IWeekViewRowSource
    {
        private readonly IWorkPlanDbSource workPlanDbSource;

        public WeekViewRowSource(IWorkPlanDbSource workPlanDbSource)
        {
            this.workPlanDbSource = workPlanDbSource;
        }

        public IEnumerable<WeekViewRow> GetWeekViewRows(DateTime currentDate, Expression<Func<EFModels.WorkPlan.WorkPlan, bool>> predicate)
        {
            using (var workPlanDb = workPlanDbSource.CreateWorkPlanDb())
            {
                workPlanDb.Open();
                return workPlanDb.FetchWeekTable(currentDate, predicate);
            }
        }
    }
}
