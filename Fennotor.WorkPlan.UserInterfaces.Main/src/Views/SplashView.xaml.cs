/*
 * A window that runs either as a plain modal dialog (ShowView) or as a self-closing splash
 * (ShowSplash). In splash mode, a two-second DispatcherTimer started on Loaded closes it with
 * DialogResult true. In either mode, any mouse-up, or the Return, Escape or Space key, closes it
 * at once with false.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for SplashView.xaml
    /// </summary>
    public partial class SplashView : Window, ISplashView
    {
        private SplashViewModel viewModel;

        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so the tick handler can set DialogResult and
        /// close the window directly.
        /// </summary>
        private DispatcherTimer closeTimer = new DispatcherTimer();

        bool isSplash = false;

        public SplashView(SplashViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.DataContext = this.viewModel;
            InitializeComponent();
            closeTimer.Tick += this.closeTimer_Tick;
            closeTimer.Interval = System.TimeSpan.FromSeconds(2);
        }

        private void CancelSplash()
        {
            // The timer is stopped first, so a pending tick cannot fire after the user has
            // dismissed the window.
            closeTimer.Stop();
            DialogResult = false;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // In ShowView mode the timer is never started, and the window stays open until user
            // input.
            if (isSplash)
                closeTimer.Start();
        }

        private void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.CancelSplash();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Escape || e.Key == Key.Space)
            {
                this.CancelSplash();
            }
        }

        private void closeTimer_Tick(object sender,System.EventArgs e)
        {
            (sender as DispatcherTimer).Stop();
            DialogResult = true;
            this.Close();
        }

        public bool ShowView()
        {
            return this.ShowDialog() ?? false;
        }

        public bool ShowSplash()
        {
            // This must be set before ShowDialog, because Loaded runs inside ShowDialog and reads
            // it there.
            isSplash = true;
            return this.ShowDialog() ?? false;
        }
    }    
}
