/*
 * Drives a database update dialog: on construction it asks the updater for pending steps, and the
 * Update command runs the update itself. Both jobs go through StartTask, which allows one
 * background task at a time and keeps it in CurrentTask, so IsBusy and both commands' CanExecute
 * follow it. The updater's Started, Progress, Completed and Failed events write CurrentStep,
 * TotalSteps and StatusText, whose setters raise PropertyChanged only on a real change.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Data;

namespace Fennotor.WorkPlan.UI.Views
{
	public class DatabaseUpdateViewModel : INotifyPropertyChanged
	{
		private readonly IStringProvider _strings;
		private readonly IDatabaseUpdater databaseUpdater;

		public int CurrentStep
		{
			get
			{
				return currentStep;
			}
			set
			{
				if (currentStep == value)
					return;

				currentStep = value;
				OnPropertyChanged("CurrentStep");
			}
		}

		public int TotalSteps
		{
			get
			{
				return totalSteps;
			}
			set
			{
				if (totalSteps == value)
					return;

				totalSteps = value;
				OnPropertyChanged("TotalSteps");
			}
		}

		public string StatusText
		{
			get
			{
				return statusText;
			}
			set
			{
				if (string.Equals(statusText, value, StringComparison.Ordinal))
					return;

				statusText = value;
				OnPropertyChanged("StatusText");
			}
		}

		public DatabaseUpdateViewModel(
			IFactory<IDatabaseUpdater> databaseUpdaterFactory,
			IStringProvider strings)
		{
			_strings = strings;
			// The updater comes from the factory and is kept in a readonly field; its events are
			// hooked before the first check starts.
			databaseUpdater = databaseUpdaterFactory.Create();



			databaseUpdater.Started += DatabaseUpdaterOnStarted;
			databaseUpdater.Completed += DatabaseUpdaterOnCompleted;
			databaseUpdater.Failed += DatabaseUpdater_Failed;
			databaseUpdater.Progress += DatabaseUpdater_Progress;

			RefreshCommand = new DelegateCommand(Refresh, CanRefresh);
			UpdateCommand = new DelegateCommand(Update, CanUpdate);

			// A check starts at once, so IsBusy is already true when the constructor returns.
			CheckForUpdates();
		}

		#region RefreshCommand
		public ICommand RefreshCommand { get; }

		private bool CanRefresh(object o)
		{
			return !IsBusy;
		}

		private void Refresh(object o)
		{
			CheckForUpdates();
		}

		private void CheckForUpdates()
		{
			StatusText = _strings.Get("workplan.database_update.messages.checking_for_updates");
			// The check runs on a pool thread after a fixed two-second wait, so the property
			// setters below raise PropertyChanged off the UI thread.
			StartTask(
				() =>
				{
					Task.Delay(2000).Wait();
					DatabaseUpdatesPending pendingUpdates;
					try
					{
						pendingUpdates = databaseUpdater.GetPendingUpdates();
					}
					catch (Exception ex)
					{
						// A failed check, such as an unreachable database, shows its error.
						StatusText = ex.Message;
						return;
					}

					// Reached only after a successful query; three pending steps, say, give
					// CurrentStep 0, TotalSteps 3 and the pending text formatted with 3, while
					// none gives 0 and 0.
					CurrentStep = 0;
					if (pendingUpdates.StepsPending.Length > 0)
					{
						TotalSteps = pendingUpdates.StepsPending.Length;
						StatusText = string.Format(_strings.Get("workplan.database_update.messages.updated_pending"), TotalSteps);
					}
					else
					{
						TotalSteps = 0;
						StatusText = _strings.Get("workplan.database_update.messages.database_is_up_to_date");
					}
				});
		}
		#endregion RefreshCommand

		#region UpdateCommand
		public ICommand UpdateCommand { get; }

		private Task CurrentTask
		{
			get
			{
				return currentTask;
			}
			set
			{
				if (Equals(currentTask, value))
					return;

				currentTask = value;
				// IsBusy is derived from CurrentTask, so its change is announced here.
				OnPropertyChanged("IsBusy");
				OnPropertyChanged("CurrentTask");
			}
		}

		public bool IsBusy
		{
			get
			{
				return CurrentTask != null;
			}
		}

		private void StartTask(Action taskAction)
		{
			// Callers must check IsBusy first, because a second start while a task runs throws.
			if (CurrentTask != null)
				throw new Exception("A task is already running.");

			CurrentTask = Task.Factory.StartNew(taskAction);
			// The continuation clears CurrentTask whether the task succeeded or threw, so the
			// commands become available again either way.
			CurrentTask.ContinueWith(task => { CurrentTask = null; });
		}

		private bool CanUpdate(object o)
		{
			return !IsBusy;
		}

		private void Update(object o)
		{
			// Avoids the StartTask throw if the command is executed while busy.
			if (IsBusy) return;

			StartTask(() =>
			{
				databaseUpdater.Update();
			});
		}

		private void DatabaseUpdater_Progress(object sender, DatabaseUpdateProgressEventArgs e)
		{
			CurrentStep = e.CurrentStep;
			TotalSteps = e.TotalSteps;
			// The format text gets the current step, total steps and the updater's description as
			// arguments 0, 1 and 2.
			StatusText = string.Format(_strings.Get("workplan.database_update.messages.progress_step_text"), CurrentStep,
				TotalSteps, e.Description);
		}

		private void DatabaseUpdater_Failed(object sender, DatabaseUpdateFailedEventArgs e)
		{
			StatusText = e.ErrorMessage;
		}

		private void DatabaseUpdaterOnCompleted(object sender, EventArgs eventArgs)
		{
			StatusText = _strings.Get("workplan.database_update.messages.database_update_completed");
		}

		private void DatabaseUpdaterOnStarted(object sender, EventArgs eventArgs)
		{
			// Steps are reset to zero until the first Progress event supplies real counts.
			CurrentStep = 0;
			TotalSteps = 0;
			StatusText = _strings.Get("workplan.database_update.messages.database_update_starting");
		}
		#endregion UpdateCommand

		private int currentStep;
		private int totalSteps;
		private string statusText;
		private Task currentTask;

		public event PropertyChangedEventHandler PropertyChanged;
		public virtual void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
