/*
 * Shows an error to the user by creating a fresh error view through the view factory and showing
 * it on the WPF dispatcher thread, so Handle can be called from background threads.
 */
using Fennotor.Connections.Extensions;
using Fennotor.Connections.Sql.Databases;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UI.Views;
using System;

namespace Fennotor.WorkPlan.Main.CoreServices
{
    class ErrorHandler : IErrorHandler
    {
        private readonly IViewFactory<IErrorView> errorViewFactory; 

        public ErrorHandler(IViewFactory<IErrorView> errorViewFactory)
        {
            this.errorViewFactory = errorViewFactory;
        }

        public void Handle(string errorMessage, Exception exception)
        {
            // Invoke is synchronous, so the calling thread waits until ShowView returns;
            // Application.Current must exist.
            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                errorViewFactory.CreateView().ShowView(errorMessage, exception);  
            });
        }
    }
}
