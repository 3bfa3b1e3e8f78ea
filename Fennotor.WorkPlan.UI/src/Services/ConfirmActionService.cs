/*
 * Asks a Yes/No question with the given message and caption; the result is true only when the user
 * answers Yes.
 */
using System.Windows;

namespace Fennotor.WorkPlan.UI.Services
{
	public class ConfirmActionService : IConfirmActionService
	{
		public bool ConfirmAction(string action, string message, string caption)
		{
			var result = MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
			return result == MessageBoxResult.Yes;
		}
	}
}
