/*
 * Shows the users window bound to a UsersViewModel, and provides a BoolToVisConverter for XAML
 * bindings. The constructor binds the model, shows the grid with text fields disabled and loads
 * the rows. Window preferences are restored from global settings on load and written back on
 * closing. Double-clicking while a row is current hides the grid, and the current row is restored
 * each time the grid's items source is replaced.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using Fennotor.Common.Utils;
using Xceed.Wpf.DataGrid;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using System.Data.SqlClient;
using System.Windows.Controls.Primitives;
using Fennotor.Common.Utils.WPF;
using System.Windows.Markup;
using System.Globalization;


namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
  public partial class UsersView : Window, IUsersView, INotifyPropertyChanged
  {
    private Xceed.Wpf.DataGrid.DataGridCollectionViewSource m_collectionViewSource;
    private UsersViewModel m_model;
    private readonly IGSettingsRepository gsettings;

    public event PropertyChangedEventHandler PropertyChanged;

    public UsersView(UsersViewModel viewModel, IGSettingsRepository gsettings)
    {
      this.gsettings = gsettings;
      // A failure while building the window is shown in a message box, and loading the rows still
      // runs afterwards.
      try
      {
        this.m_model = viewModel;
        InitializeComponent();
        DataContext = m_model;
        this.gsettings = gsettings;

        m_model.BoolGridVisible = true;
        m_model.TextsEnabled = false;
      }
      catch (Exception e)
      {
        System.Windows.Forms.MessageBox.Show("UsersView \n" + e.Message);
      }
      GetAllData();
    }

    private void GetAllData()
    {
      m_model.GetRows();
    }

    private void BtnExit_OnClick(object sender, RoutedEventArgs e)
    {
      this.Close();
    }

    public bool ShowView()
    {
      // ShowDialog returns a nullable bool, and null counts as false.
      return this.ShowDialog() ?? false;
    }

    private void SavePreferences()
    {
      var preferences = new WindowPreferences(this);
      string xmlResult = preferences.ToXmlString();
      // Saved under "WorkPlan_UsersView" / "WindowPreferences", the same pair that is read on
      // load.
      this.gsettings.Set("WorkPlan_UsersView", "WindowPreferences", xmlResult);
    }

    private void UsersView_OnLoaded(object sender, RoutedEventArgs e)
    {
      string preferences = this.gsettings.Get("WorkPlan_UsersView", "WindowPreferences");
      WindowPreferences windowPreferences = SerializeUtils.FromXmlString<WindowPreferences>(preferences);
      // When deserialization yields null, the window keeps its default layout.
      windowPreferences?.Apply(this);
    }

    private void UsersView_OnClosing(object sender, CancelEventArgs e)
    {
      this.SavePreferences();
    }

    private void SearchResultRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if (m_model.CurrentRow != null)
      {
        m_model.BoolGridVisible = false;
      }
    }

    /// <summary>
    /// Runs the action on the dispatcher thread after the delay, and the tick handler stops the
    /// timer right after invoking the action. For example, DelayAction(500, a) invokes a about half
    /// a second later.
    /// </summary>
    public static void DelayAction(int millisecond, Action action)
    {
      System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
      timer.Tick += delegate
      {
        action.Invoke();
        timer.Stop();
      };
      timer.Interval = TimeSpan.FromMilliseconds(millisecond);
      timer.Start();
    }

    private void MyGrid_OnItemsSourceChangeCompleted(object sender, EventArgs e)
    {

      m_model.RestoreCurrentRow();

    }

    public virtual void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }

  public class BoolToVisConverter : MarkupExtension, IValueConverter
  {
    public bool Invert { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Only a boxed true counts as visible; false, null and non-bool values give Collapsed before
      // Invert is applied, e.g. true with Invert set gives Collapsed.
      var visibility = true.Equals(value);
      if (Invert)
      {
        visibility = !visibility;
      }
      return visibility ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Visible maps to true, while Hidden, Collapsed or anything else maps to false, and Invert
      // then flips the result.
      var visibility = System.Windows.Visibility.Visible.Equals(value);
      if (Invert)
      {
        visibility = !visibility;
      }
      return visibility;
    }
  }
}
