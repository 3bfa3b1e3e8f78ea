using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Settings;

namespace Fennotor.WorkPlan.UI.Extensions
{
	public static class DataGridControlExtensions
	{
		/// <summary>
		/// Flag mask handed to SaveUserSettings and LoadUserSettings to select which grid settings are kept.
		/// </summary>
		private const UserSettings SettingsToSave = (UserSettings)0b111111;

		public static SettingsRepository GetUserSettings(this DataGridControl dataGridControl)
		{
			// A new repository on every call, holding a snapshot of the current settings.
			var settings = new SettingsRepository();
			dataGridControl.SaveUserSettings(settings, SettingsToSave);
			return settings;
		}

		public static void LoadUserSettings(this DataGridControl dataGridControl, SettingsRepository settings)
		{
			dataGridControl.LoadUserSettings(settings, SettingsToSave);
		}
	}
}
