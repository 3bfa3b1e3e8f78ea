/*
 * Runs a one-shot startup: the user logs in and picks a client, those connection details build a
 * bootstrapper, and only admin users get the database update view before the application shuts
 * down.
 */
using Fennotor.Login.UniV3;
using Fennotor.Login.UniV3.Exceptions;
using Fennotor.WorkPlan;
using Fennotor.WorkPlan.Bootstrapper;
using Fennotor.WorkPlan.Startup;
using Fennotor.WorkPlan.Strings;
using Fennotor.WorkPlan.UI.Views;
using System.Windows;

namespace DatabaseUpdater
{
	public partial class App
	{
		static App()
		{
			SharedStrings.LanguageName = "english";
		}
		protected override void OnStartup(StartupEventArgs e)
		{
			// Keeps the application alive while message boxes and the view open and close; the
			// finally block ends it explicitly.
			ShutdownMode = ShutdownMode.OnExplicitShutdown;
			// Cancelling login or client selection is caught and ignored, so the app simply exits.
			try
			{
				var connectionInfo = FennotorUniLogin.SelectClient(FennotorUniLogin.Login(), "WorkPlanV2", 0);
				var startupInfo = new WorkPlanStartupInfo
				{
					Connection = new WorkPlanStartupInfo.ConnectionInfo
					{
						DataSource = connectionInfo.DataSource,
						UserId = connectionInfo.UserId,
						Password = connectionInfo.Password,
						UniUserId = connectionInfo.UniUserId,
						ClientNo = connectionInfo.ClientNo,
						ClientYear = connectionInfo.ClientYear
					},
					GroupMode = Fennotor.WorkPlan.GroupMode.None
				};
				using (var bootstrapper = new Bootstrapper(startupInfo))
				{
					// Non-admins see a message and return; the finally block still runs, so the
					// application shuts down.
					if (bootstrapper.Get<IUniAccessInfo>().IsAdmin == false)
					{
						MessageBox.Show("Du må være en administrator-bruker for å kjøre databaseoppdatering.");
						return;
					}
					bootstrapper.Get<IDatabaseUpdateView>().ShowView();
				}
			}
			catch (UniLoginCancelledException) { }
			catch (UniClientSelectCancelledException) { }
			finally
			{
				base.OnStartup(e);
				Shutdown();
			}
		}
	}
}
