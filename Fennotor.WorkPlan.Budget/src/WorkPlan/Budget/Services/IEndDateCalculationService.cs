/*
 * Computes an end date from a given start date.
 */
using System;

namespace Fennotor.WorkPlan.Budget.Services
{
    public interface IEndDateCalculationService
    {
        DateTime CalculateEndDate(DateTime startDate);
    }
}
