/*
 * Shows an OK-only message box whose icon is chosen from the PopupMessageType.
 */
using System.Windows;

namespace Fennotor.WorkPlan.UI.Services
{
	public class PopupMessageService : IPopupMessageService
	{
		private MessageBoxImage GetImageFromType(PopupMessageType type)
		{
			switch (type)
			{
				case PopupMessageType.Info:
					return MessageBoxImage.Information;
				case PopupMessageType.Warning:
					return MessageBoxImage.Warning;
				case PopupMessageType.Error:
					return MessageBoxImage.Error;
				case PopupMessageType.Stop:
					// Stop and Error share one MessageBoxImage value, so both show the same icon.
					return MessageBoxImage.Stop;
				default:
					// Any value outside the four members, such as a cast integer, throws instead
					// of showing a box.
					throw new System.Exception(string.Format("Unhandled PopupMessageType: {0}", type));
			}
		}
		public void PopupMessage(string message, string caption, PopupMessageType type)
		{
			MessageBox.Show(message, caption, MessageBoxButton.OK, GetImageFromType(type));
		}
	}
}
