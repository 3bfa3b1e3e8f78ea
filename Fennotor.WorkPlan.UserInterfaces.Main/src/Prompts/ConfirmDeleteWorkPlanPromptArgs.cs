/*
 * Passes the week-view row being deleted to a prompt, which writes back whether the deletion is
 * confirmed.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Prompts
{
	using Data.Main;

	public class ConfirmDeleteWorkPlanPromptArgs
	{
		public WeekViewRow WeekViewRow { get; private set; }
		public bool ConfirmDeletion { get; set; }

		public ConfirmDeleteWorkPlanPromptArgs(WeekViewRow weekViewRow)
		{
			WeekViewRow = weekViewRow;
		}
	}
}
