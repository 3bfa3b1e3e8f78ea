/*
 * Hosts the user notifications tab and binds it to its view model.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
  using System.Windows.Controls;

  using Interfaces;
  using ViewModels;

  /// <summary>
  /// Interaction logic for UserNotificationsView.xaml
  /// </summary>
  public partial class UserNotificationsView : UserControl, IDetailTabView
  {
    private UserNotificationsViewModel viewModel;

    public UserNotificationsView()
    {
      InitializeComponent();
    }

    public IDetailTabViewModel ViewModel
    {
      get
      {
        return this.viewModel;
      }
      set
      {
        // The "as" cast turns a view model of any other type into null, which then also clears the
        // DataContext and the value the getter returns.
        this.viewModel = value as UserNotificationsViewModel;

        this.DataContext = this.viewModel;
      }
    }
  }
}
