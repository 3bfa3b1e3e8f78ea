/*
 * Shows the order manager as a modal dialog bound to its view model, and keeps the window's
 * preferences between sessions through the settings repository. The preferences are read back and
 * applied when the window loads, then captured and written when it closes, both under the same
 * section and key. The view also raises property-change notifications.
 */
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Xceed.Wpf.DataGrid;
using Fennotor.WorkPlan.Common;
using System.ComponentModel;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using Fennotor.WorkPlan.Security;
using Fennotor.Common.Utils.WPF;
using Fennotor.Common.Utils;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for OrderManagerView.xaml
    /// </summary>
    public partial class OrderManagerView : Window, IOrderManagerView, INotifyPropertyChanged
    {
        private DataGridCollectionViewSource m_collectionViewSource;
        private OrderManagerViewModel m_model;
        private readonly IGSettingsRepository gsettings;

        public OrderManagerView(Fennotor.WorkPlan.UserInterfaces.Main.ViewModels.OrderManagerViewModel viewModel, IGSettingsRepository gsettings)
        {
            m_model = viewModel;
            InitializeComponent();
            DataContext = m_model;
            this.gsettings = gsettings;
        }

        public bool ShowView()
        {
            // ShowDialog blocks until the window closes; a null result is reported as false.
            return ShowDialog() ?? false;
        }

        private void BtnExit_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OrderManagerView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The null-conditional call leaves the window as the XAML defines it when
            // deserialization yields null.
            SerializeUtils.FromXmlString<WindowPreferences>(gsettings.Get("WorkPlan_OrderManagerView", "WindowPreferences"))?.Apply(this);
        }

        private void OrderManagerView_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WindowPreferences windowPreferences = new WindowPreferences(this);
            // Runs on every close, so the next load restores the latest state.
            gsettings.Set("WorkPlan_OrderManagerView", "WindowPreferences", SerializeUtils.ToXmlString(windowPreferences));
        }

        [field: System.NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local keeps the null check and the call on the same delegate, even if a
            // subscriber unsubscribes in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
