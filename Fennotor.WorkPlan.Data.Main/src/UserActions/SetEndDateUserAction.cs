/*
 * Audit entry for changing a work plan's end date; it keeps the old and new dates, which
 * Description formats as the current culture's default DateTime text.
 */
using System;

namespace Fennotor.WorkPlan.Data.Main.UserActions
{
    public class SetEndDateUserAction : IUserAction
    {
        private int workPlanRef;
        private DateTime previousEndDate;
        private DateTime newEndDate;

        public SetEndDateUserAction(int workPlanRef, DateTime previousEndDate, DateTime newEndDate)
        {
            this.workPlanRef = workPlanRef;
            this.previousEndDate = previousEndDate;
            this.newEndDate = newEndDate;
        }

        public string Description => $"Endret sluttdato på arbeidsplan med ID {workPlanRef} fra {previousEndDate} til {newEndDate}.";
    }
}
