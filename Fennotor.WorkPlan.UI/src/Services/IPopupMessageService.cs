namespace Fennotor.WorkPlan.UI.Services
{
	public interface IPopupMessageService
	{
		void PopupMessage(string message, string caption, PopupMessageType type);
	}

	/// <summary>
	/// Every member needs a case in PopupMessageService, or showing it throws. Error and Stop show
	/// the same icon there.
	/// </summary>
	public enum PopupMessageType
	{
		/// <summary>
		/// The message box contains symbol consisting of a lowercase letter i in a circle.
		/// </summary>
		Info,
		/// <summary>
		/// The message box contains symbol consisting of an exclamation point in a triangle with a yellow background.
		/// </summary>
		Warning,
		/// <summary>
		/// The message box contains symbol consisting of white X in a circle with a red background.
		/// </summary>
		Error,
		/// <summary>
		/// The message box contains symbol consisting of white X in a circle with a red background.
		/// </summary>
		Stop
	}
}
