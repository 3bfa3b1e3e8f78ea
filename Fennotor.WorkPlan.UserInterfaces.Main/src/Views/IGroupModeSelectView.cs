/*
 * Dialog for picking a group mode, with a flag for remembering the choice.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
	public interface IGroupModeSelectView : IView
	{
        bool ShowView();
        GroupMode GroupMode { get; set; }
        bool IsRememberChecked { get; set; }
	}
}
