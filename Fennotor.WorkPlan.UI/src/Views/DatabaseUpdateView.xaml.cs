/*
 * Modal window for the database update, bound to the injected DatabaseUpdateViewModel.
 */
using System.Windows;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UI.Views
{
	public interface IDatabaseUpdateView : IView
	{
		bool ShowView();
	}
	/// <summary>
	/// Interaction logic for DatabaseUpdateView.xaml
	/// </summary>
	public partial class DatabaseUpdateView : Window, IDatabaseUpdateView
	{
		private readonly DatabaseUpdateViewModel viewModel;

		public DatabaseUpdateView(DatabaseUpdateViewModel viewModel)
		{
			this.viewModel = viewModel;
			InitializeComponent();

			DataContext = this.viewModel;
		}

		public bool ShowView()
		{
			// True only if the dialog closed with DialogResult true; a null result gives false.
			return ShowDialog().GetValueOrDefault();
		}
	}
}
