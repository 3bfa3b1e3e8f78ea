/*
 * A detail tab's model: its sort position, header text, and change tracking with refresh and save.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Interfaces
{
	public interface IDetailTabViewModel
	{
		int OrderPriority { get; }
		string HeaderText { get; }
		bool HasChanges();
		void Refresh();
		void Save();
	}
}
