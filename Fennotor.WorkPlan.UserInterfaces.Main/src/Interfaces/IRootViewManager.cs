/*
 * Opens top-level work plan or work assignment views, and signals when the last root view unloads.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Interfaces
{
	using System;

	public interface IRootViewManager
	{
		void OpenWorkPlan(GroupMode groupMode, int groupRef);
		void OpenWorkAssignment();
		event EventHandler LastRootViewUnloaded;
	}
}
