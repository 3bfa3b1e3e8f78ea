/*
 * Runs the client's startup sequence before the WPF application loop starts. A short-lived
 * bootstrapper checks for pending database updates, lets administrators apply them and stops
 * everyone else, checks that the work plan is enabled, and settles the group mode from the stored
 * default or by asking the user. It then shows the splash screen and is disposed. Database
 * housekeeping starts on a background worker with its own bootstrapper, and the App runs with a
 * root view manager that creates a bootstrapper for each window. Any early return from Launch ends
 * startup without running the application.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Fennotor.Common.Utils.ObjectExtensions;
using Fennotor.WorkPlan.Bootstrapper;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Data.Main.Exceptions;
using Fennotor.WorkPlan.Logging.Logging;
using Fennotor.WorkPlan.Main.CoreServices;
using Fennotor.WorkPlan.Startup;
using Fennotor.WorkPlan.UI.Views;
using Fennotor.WorkPlan.UserInterfaces.Main.Views;
using IDatabaseUpdater = Fennotor.WorkPlan.Data.IDatabaseUpdater;

namespace Fennotor.WorkPlan.Main
{
    /// <summary>
    /// Launch starter applikasjonen. 
    /// </summary>
    public class Launcher
    {
        private static readonly ILog Logger = LogProvider.For<Launcher>();
        private readonly WorkPlanStartupInfo startupInfo;
        readonly BackgroundWorker StartupChecks = new BackgroundWorker();

        public bool ShowSplash
        { get; set; }

        public IErrorLogger ErrorLogger
        { get; set; }

        public IUserActionLogger UserActionLogger
        { get; set; }

        public Launcher(WorkPlanStartupInfo startupInfo)
        {
            this.startupInfo = startupInfo;
            this.ShowSplash = true;

            this.StartupChecks.DoWork += StartupChecks_DoWork;
            // Errors from the housekeeping worker are only logged; they do not stop the
            // application.
            this.StartupChecks.RunWorkerCompleted += (s, e) => { if (e.Error != null) Logger.ErrorException("Startup housekeeping failed.", e.Error); };
            this.StartupChecks.WorkerSupportsCancellation = true;
        }
        

        public void Launch()
        {
            var groupMode = startupInfo.GroupMode;

            // The RootViewManager constructor calls this factory once right away, and calls it
            // again for every window; each call gives a bootstrapper that shares the launcher's
            // loggers.
            var rootManager = new RootViewManager(() =>
                    {
                        return new Bootstrapper(startupInfo) { ErrorLogger = this.ErrorLogger, UserActionLogger = this.UserActionLogger };
                    });

            

            // This bootstrapper serves only the startup checks and dialogs, and it is disposed
            // before the application runs.
            using (var bootstrapper = new Bootstrapper(startupInfo))
            {
                bootstrapper.GroupMode = groupMode;
                bootstrapper.ErrorLogger = this.ErrorLogger;
                bootstrapper.UserActionLogger = this.UserActionLogger;

                var stringProvider = bootstrapper.Get<IStringProvider>();
                var access = bootstrapper.Get<IUniAccessInfo>();
                // Databaseupdater inneholder logikk for sjekk av eksisterende database og database updates.
                var updater = bootstrapper.Get<IFactory<IDatabaseUpdater>>().Create();
                // Pending update steps block startup. Administrators are shown the update view,
                // while other users get an error and startup ends.
                if (updater.GetPendingUpdates().StepsPending.Any())
                {
                    if (access.IsAdmin)
                    {
                        MessageBox.Show(stringProvider.Get("workplan.startup.messages.database_outdated_admin"),
                                        stringProvider.Get("workplan.startup.messages.captions.database_outdated"),
                                        MessageBoxButton.OK, MessageBoxImage.Information);
                        bootstrapper.Get<IDatabaseUpdateView>().ShowView();
                    }
                    else
                    {
                        MessageBox.Show(stringProvider.Get("workplan.startup.messages.database_outdated_restricted"),
                                        stringProvider.Get("workplan.startup.messages.captions.database_outdated"),
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // This is checked again after the update view closes; if any step is still
                    // pending, startup ends.
                    if (updater.GetPendingUpdates().StepsPending.Any())
                    {
                        MessageBox.Show(stringProvider.Get("workplan.startup.messages.database_not_updated"),
                                        stringProvider.Get("workplan.startup.messages.captions.database_outdated"),
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                //
                // Start mainform
                // 
                var settings = bootstrapper.Get<ISettingsRepository>();
                var gsettings = bootstrapper.Get<IGSettingsRepository>();
                // With no group mode from the startup info, the client must be enabled, and a mode
                // is taken from the stored default or chosen by the user.
                if (groupMode == GroupMode.None)
                {
                    if (!settings.GetBool("workplan.enabled"))
                    {
                        MessageBox.Show("Timeplanlegging er ikke aktivert på denne klienten.", "Umulig",
                                        MessageBoxButton.OK, MessageBoxImage.Error); // NO TRANSLATION NEEDED
                        try
                        {
                            // The startup registry subkey is removed before the exception is
                            // thrown. An ArgumentException, which the registry API raises when the
                            // key does not exist, is ignored.
                            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\Fennotor AS\\WorkPlanV2\\Startup");
                        }
                        catch (ArgumentException)
                        {
                        }
                        throw new WorkPlanNotEnabledException();
                    }
                    // The stored default is the enum's integer value as a string. When nothing is
                    // stored, the default string is GroupMode.None's value, which leads into the
                    // selection loop below.
                    groupMode =
                        (GroupMode)
                        gsettings.GetDefault("TimWorkPlanMain", "DefaultGroupMode",
                                             "" + (int)GroupMode.None).To<int>();
                    // This repeats until a mode other than None is chosen. A form that returns
                    // false, an exception from the form, or Cancel on the reminder each end
                    // startup.
                    while (groupMode == GroupMode.None)
                    {
                        var groupmodeForm = bootstrapper.Get<IGroupModeSelectView>();
                        try
                        {
                            if (!groupmodeForm.ShowView())
                                return;
                        }
                        catch 
                        {
                            return;
                        }

                        groupMode = groupmodeForm.GroupMode;
                        if (groupMode == GroupMode.None)
                        {
                            if (MessageBox.Show("Velg en visning og prøv igjen.", "Ingen visning valgt",
                                                MessageBoxButton.OKCancel, MessageBoxImage.Information) !=
                                MessageBoxResult.Cancel)
                                continue;
                            return;
                        }

                        // Only a concrete mode reaches this point, so None is never saved as the
                        // default here.
                        if (groupmodeForm.IsRememberChecked)
                            gsettings.Set("TimWorkPlanMain", "DefaultGroupMode", "" + (int)groupMode);
                    }
                }

                // Setting ShowSplash to false before calling Launch skips the splash screen.
                if (this.ShowSplash)
                {
                    var splashScreen = bootstrapper.Get<ISplashView>();
                    splashScreen.ShowSplash();
                }
            }

            // Housekeeping starts only after every startup check has passed, and it runs at the
            // same time as the application.
            StartupChecks.RunWorkerAsync();

            // groupMode now holds the resolved mode, which App.OnStartup passes to the first
            // work-plan window; Run blocks until the application shuts down.
            var app = new App(rootManager) { GroupMode = groupMode };
            app.InitializeComponent();
            app.Run();
        }

        /// <summary>
        /// Uses a separate Bootstrapper because it runs on a worker thread. Any exception it throws
        /// goes into the RunWorkerCompleted result, which logs it.
        /// </summary>
        void StartupChecks_DoWork(object sender, DoWorkEventArgs e)
        {
            using (var bootstrapper = new Bootstrapper(startupInfo))
            {
                bootstrapper.ErrorLogger = this.ErrorLogger;
                bootstrapper.UserActionLogger = this.UserActionLogger;
                var workPlanDB = bootstrapper.Get<Data.Main.WorkPlanDB>();
                // The database is opened before the absence cleanup and reference updates use it;
                // the work-assignment startup procedures run last.
                workPlanDB.Open();

                workPlanDB.CleanupAbsenceRows();
                workPlanDB.UpdateReferences();
                bootstrapper.Get<WorkAssignment.WorklistStartupProcedures>().RunStartupProcedures();
            }
        }
    }
}
