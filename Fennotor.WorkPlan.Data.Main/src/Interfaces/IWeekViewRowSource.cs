/*
 * Contract for building week view rows from a current date and an expression filter over work
 * plans, which an implementation can hand to a query provider.
 */
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Fennotor.WorkPlan.Data.Main.Interfaces
{
    public interface IWeekViewRowSource
    {
        IEnumerable<WeekViewRow> GetWeekViewRows(DateTime currentDate, Expression<Func<EFModels.WorkPlan.WorkPlan, bool>> predicate);
    }
}
