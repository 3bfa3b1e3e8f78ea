/*
 * Shows the given message and caption in a Yes/No question box and returns true only when Yes is
 * chosen.
 */
using System.Windows;

namespace Fennotor.WorkPlan.UI.Services
{
	public class ConfirmDeleteService : IConfirmDeleteService
	{
		public bool ConfirmDeleteItem(string itemType, int itemId, string message, string caption)
		{
			var result = MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
			return result == MessageBoxResult.Yes;
		}
	}
}
