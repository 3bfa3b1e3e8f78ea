/*
 * Shows a modal error dialog bound to an ErrorViewModel; ShowView fills in the message and
 * exception before ShowDialog so the bindings display them, then blocks until the window closes.
 */
using System;
using System.Windows;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UI.Views
{
	public interface IErrorView : IView
	{
		void ShowView(string errorMessage, Exception exception);
	}
	/// <summary>
	/// Interaction logic for ErrorView.xaml
	/// </summary>
	public partial class ErrorView : Window, IErrorView
	{
		private readonly ErrorViewModel viewModel;

		public ErrorView(ErrorViewModel viewModel)
		{
			this.viewModel = viewModel;
			InitializeComponent();
			DataContext = this.viewModel;
		}

		public void ShowView(string errorMessage, Exception exception)
		{
			viewModel.ErrorMessage = errorMessage;
			viewModel.Exception = exception;
			ShowDialog();
		}
	}
}
