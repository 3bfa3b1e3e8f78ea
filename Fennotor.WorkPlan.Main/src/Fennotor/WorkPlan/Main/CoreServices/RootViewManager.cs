/*
 * Opens top-level windows, each with a freshly created bootstrapper, and remembers which
 * bootstrapper belongs to which window. When a window unloads, its bootstrapper is disposed and
 * dropped from the map. When none remain, LastRootViewUnloaded fires, and App uses that event to
 * shut down.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Fennotor.WorkPlan.UI.Views;
using Fennotor.WorkPlan.UserInterfaces.Main;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.Views;
using Fennotor.WorkPlan.WorkAssignment.UI.Views;

namespace Fennotor.WorkPlan.Main.CoreServices
{
    public class RootViewManager : IRootViewManager
    {
        public event EventHandler LastRootViewUnloaded;

        private Func<Bootstrapper> bootstrapperFactory;

        /// <summary>
        /// Created once at construction only to run static injection before any window opens.
        /// </summary>
        private Bootstrapper staticBootstrapper;

        private readonly Dictionary<Window, Bootstrapper> rootViews = new Dictionary<Window, Bootstrapper>();

        public RootViewManager(Func<Bootstrapper> bootstrapperFactory)
        {
            this.bootstrapperFactory = bootstrapperFactory;

            this.staticBootstrapper = this.bootstrapperFactory.Invoke();
            this.staticBootstrapper.InjectStatic();
        }

        /// <summary>
        /// The configure action runs before the window is resolved, so settings such as GroupMode
        /// and the initial selection are in place before the container builds the window and its
        /// dependencies.
        /// </summary>
        private void CreateRootView<T>(Action<Bootstrapper> configureAction)
            where T : Window
        {
            var bootstrapper = this.bootstrapperFactory.Invoke();
            bootstrapper.RootManager = this;

            configureAction(bootstrapper);

            var view = bootstrapper.Get<T>();
            this.rootViews[view] = bootstrapper;

            view.Unloaded += this.window_Unloaded;
            view.Show();
        }

        /// <summary>
        /// The sender must be a window opened by CreateRootView; for any other window the
        /// dictionary lookup throws KeyNotFoundException.
        /// </summary>
        void window_Unloaded(object sender, RoutedEventArgs e)
        {
            var view = sender as Window;
            var bootstrapper = this.rootViews[view];

            this.rootViews.Remove(view);
            bootstrapper.Dispose();

            // The event fires only when the map becomes empty. For example, with two windows open
            // it fires when the second of them unloads.
            if (this.rootViews.Count == 0 && this.LastRootViewUnloaded != null)
                this.LastRootViewUnloaded(this, EventArgs.Empty);
        }

        public void OpenWorkPlan(GroupMode groupMode, int groupRef)
        {
            this.CreateRootView<MainView>(bs =>
            {
                bs.GroupMode = groupMode;

                bs.Get<ISelection>().SetSelection(new SelectionParameters
                                                  {
                                                      GroupRef = groupRef,
                                                      Date = DateTime.Today
                                                  });
            });
        }

        public void OpenWorkAssignment()
        {
            this.CreateRootView<WorkAssignmentMainView>(bs => { });
        }
    }
}
