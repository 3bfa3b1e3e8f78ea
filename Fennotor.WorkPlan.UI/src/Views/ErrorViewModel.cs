/*
 * Holds the message, exception and details-visibility flag that the error dialog binds to, raising
 * PropertyChanged only when a value actually changes.
 */
using System;
using System.ComponentModel;

namespace Fennotor.WorkPlan.UI.Views
{
	public class ErrorViewModel : INotifyPropertyChanged
	{
		private string _errorMessage;
		private Exception _exception;
		private bool _isDetailsVisible;

		public string ErrorMessage
		{
			get
			{
				return _errorMessage;
			}
			set
			{
				if (string.Equals(_errorMessage, value, StringComparison.Ordinal))
					return;

				_errorMessage = value;
				OnPropertyChanged("ErrorMessage");
			}
		}

		public Exception Exception
		{
			get
			{
				return _exception;
			}
			set
			{
				if (Equals(_exception, value))
					return;

				_exception = value;
				// DetailsText is computed from Exception, so a new exception announces both.
				OnPropertyChanged("DetailsText");
				OnPropertyChanged("Exception");
			}
		}

		public bool IsDetailsVisible
		{
			get
			{
				return _isDetailsVisible;
			}
			set
			{
				if (_isDetailsVisible == value)
					return;

				_isDetailsVisible = value;
				OnPropertyChanged("IsDetailsVisible");
			}
		}

		public string DetailsText
		{
			// Null when there is no exception; otherwise Exception.ToString, which includes the
			// type, message, stack trace and inner exceptions.
			get { return Exception == null ? null : Exception.ToString(); }
		}

		public event PropertyChangedEventHandler PropertyChanged;
		public virtual void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
