/*
 * WPF application that opens the first work-plan window at startup through the injected root view
 * manager, and shuts itself down once that manager reports that its last root window has unloaded.
 */
using System.Windows;

namespace Fennotor.WorkPlan.Main
{
    using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
    
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private IRootViewManager rootManager;

        /// <summary>
        /// Gets or sets the group mode.
        /// </summary>
        /// <value>The group mode.</value>
        public GroupMode GroupMode { get; set; }

        public App(IRootViewManager rootManager)
        {
            this.rootManager = rootManager;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // GroupMode has to be set before Run, because this is where it is read; the group
            // reference 0 becomes the first window's initial selection.
            this.rootManager.OpenWorkPlan(this.GroupMode, 0);
            this.rootManager.LastRootViewUnloaded += rootManager_LastRootViewUnloaded;
        }

        void rootManager_LastRootViewUnloaded(object sender, System.EventArgs e)
        {
            this.Shutdown();
        }
    }
}
