using System;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.Budget.Services
{
    /// <summary>
    /// Follows the settings that give new rules their end date: the year end
    /// workplan.rule.default_length_years after the start year, or (method 1) the Sunday of that
    /// year end's week.
    /// </summary>
    public class EndDateCalculationService : IEndDateCalculationService
    {
        private readonly ISettingsRepository settings;

        public EndDateCalculationService(ISettingsRepository settings)
        {
            this.settings = settings;
        }

        public DateTime CalculateEndDate(DateTime startDate)
        {
            var yearEnd = new DateTime(startDate.Year + settings.GetInt("workplan.rule.default_length_years"), 12, 31);
            return settings.GetInt("workplan.rule.default_enddate_calculation_method") == 1
                ? yearEnd.DateByDayOfWeek(DayOfWeek.Sunday).Date
                : yearEnd;
        }
    }
}
