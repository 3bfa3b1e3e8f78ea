/*
 * Shows one page of a step-by-step dialog at a time by collapsing every other WizzardPage item.
 * The four routed commands are bound once for the class. Their can-execute checks read the current
 * page's CanBack and CanNext and use FindPage to look for the nearest available page, so
 * unavailable pages are skipped and Finish is only enabled when no available page follows.
 * Navigation raises a cancellable BeforePageChanged, shows the page, raises PageChanged and makes
 * WPF re-query the commands. Changing the items keeps the current page while it is still present
 * and otherwise shows the first available one.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fennotor.WorkPlan.Controls.Commands;

namespace Fennotor.WorkPlan.Controls
{
    /// <summary>
    /// Shows one WizzardPage at a time. Back and Next move to the previous or next available page;
    /// Finish is offered on the last page and, unless cancelled, is followed by Close.
    /// </summary>
    public class Wizzard : ItemsControl
    {
        public enum NavigateDirection
        {
            Next,
            Back
        }

        /// <summary>
        /// Setting Cancel in a Finish handler keeps the wizard open, because OnFinish then skips
        /// Close.
        /// </summary>
        public class FinishEventArgs : CancelEventArgs
        {
        }

        /// <summary>
        /// A handler that sets Cancel stops the move before ShowPage, so the current page and the
        /// visibility of all pages stay as they were and PageChanged is not raised.
        /// </summary>
        public class BeforePageChangedEventArgs : CancelEventArgs
        {
            public WizzardPage OldPage { get; private set; }
            public NavigateDirection Direction { get; private set; }

            public BeforePageChangedEventArgs(WizzardPage oldPage, NavigateDirection direction)
            {
                OldPage = oldPage;
                Direction = direction;
            }
        }

        public class PageChangedEventArgs : EventArgs
        {
            public WizzardPage NewPage { get; private set; }
            public NavigateDirection Direction { get; private set; }

            public PageChangedEventArgs(WizzardPage newPage, NavigateDirection direction)
            {
                NewPage = newPage;
                Direction = direction;
            }
        }

        public event EventHandler<BeforePageChangedEventArgs> BeforePageChanged;
        public event EventHandler<PageChangedEventArgs> PageChanged;
        public event EventHandler<FinishEventArgs> Finish;
        public event EventHandler Close;

        /// <summary>
        /// Null while no page is available to show; the Back and Next checks then fail.
        /// </summary>
        private WizzardPage currentPage;

        static Wizzard()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Wizzard), new FrameworkPropertyMetadata(typeof(Wizzard)));
            Register(WizzardCommands.Back, w => w.Navigate(w.FindPage(-1), NavigateDirection.Back),
                w => w.currentPage != null && w.currentPage.CanBack && w.FindPage(-1) != null);
            Register(WizzardCommands.Next, w => w.Navigate(w.FindPage(1), NavigateDirection.Next),
                w => w.currentPage != null && w.currentPage.CanNext && w.FindPage(1) != null);
            // With pages A then B, B unavailable and A current and allowing next, FindPage(1) is
            // null, so Finish is enabled and Next is not.
            Register(WizzardCommands.Finish, w => w.OnFinish(),
                w => (w.currentPage == null || w.currentPage.CanNext) && w.FindPage(1) == null);
            Register(WizzardCommands.Close, w => w.OnClose(), w => true);
        }

        private static void Register(RoutedCommand command, Action<Wizzard> execute, Func<Wizzard, bool> canExecute)
        {
            CommandManager.RegisterClassCommandBinding(typeof(Wizzard), new CommandBinding(command,
                (s, e) => execute((Wizzard)s),
                (s, e) => e.CanExecute = canExecute((Wizzard)s)));
        }

        /// <summary>
        /// The nearest available page before (step -1) or after (step 1) the current one.
        /// </summary>
        private WizzardPage FindPage(int step)
        {
            // IndexOf gives -1 for a null or removed current page. Step 1 then starts at index 0
            // and finds the first available page, while step -1 starts at -2 and returns null.
            // With pages [A, B unavailable, C] and A current, step 1 skips B and returns C.
            var pages = Items.OfType<WizzardPage>().ToList();
            for (int i = pages.IndexOf(currentPage) + step; i >= 0 && i < pages.Count; i += step)
            {
                if (pages[i].IsAvailable)
                    return pages[i];
            }
            return null;
        }

        private void Navigate(WizzardPage page, NavigateDirection direction)
        {
            var before = new BeforePageChangedEventArgs(currentPage, direction);
            BeforePageChanged?.Invoke(this, before);
            if (before.Cancel)
                return;

            ShowPage(page);
            PageChanged?.Invoke(this, new PageChangedEventArgs(page, direction));
            CommandManager.InvalidateRequerySuggested();
        }

        private void OnFinish()
        {
            var args = new FinishEventArgs();
            Finish?.Invoke(this, args);
            if (!args.Cancel)
                OnClose();
        }

        private void OnClose()
        {
            Close?.Invoke(this, EventArgs.Empty);
        }

        private void ShowPage(WizzardPage page)
        {
            currentPage = page;
            foreach (var p in Items.OfType<WizzardPage>())
                p.Visibility = p == currentPage ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Until the user navigates, the first available page is shown.
            ShowPage(currentPage != null && Items.Contains(currentPage) ? currentPage : FindPage(1));
        }
    }
}
