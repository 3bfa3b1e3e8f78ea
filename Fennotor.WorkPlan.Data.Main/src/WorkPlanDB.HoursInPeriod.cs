using System;
using System.Linq;
using System.Linq.Expressions;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;

namespace Fennotor.WorkPlan.Data.Main
{
    public partial class WorkPlanDB
    {
        /// <summary>
        /// The hours of the order's plan rows dated in the period whose hour activity has the
        /// budget type, limited by whereExpression.
        /// </summary>
        public decimal GetSumHoursInPeriod(int orderRef, int budgetType, DateTime startDate, DateTime endDate, Expression<Func<WorkPlanRow, bool>> whereExpression)
        {
            var hourActivityRefs = UniT.HourActivity.Where(ha => ha.BudgetType == budgetType).Select(ha => ha.ActivityID);

            return UniT.WorkPlanRows
                       .Where(wpr => wpr.WorkPlan.OrderRef == orderRef && wpr.Date >= startDate && wpr.Date <= endDate)
                       .Where(wpr => hourActivityRefs.Contains(wpr.WorkPlan.HourActivityRef))
                       .Where(whereExpression)
                       .Sum(wpr => (decimal?)wpr.Amount) ?? 0;
        }
    }
}
