/*
 * Drives DatabaseUpdateViewModel against an in-memory updater and a key-echoing string provider,
 * then asserts on its status text, step counters and commands. The view model may still be busy
 * after construction or a command, so each test waits on IsBusy before asserting. Updater is both
 * the factory and the updater it creates.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.UI.Views;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class UITests
    {
        private class Strings : IStringProvider
        {
            /// <summary>
            /// Returns the key itself except for keys ending in pending or step_text, which get
            /// format patterns, so expected texts are raw keys or filled patterns such as "1/2 a".
            /// </summary>
            public string Get(string key) => key.EndsWith("pending") ? "{0} pending" : key.EndsWith("step_text") ? "{0}/{1} {2}" : key;
            public string GetOrDefault(string key, string defaultValue) => Get(key);
        }

        private class Updater : IDatabaseUpdater, IFactory<IDatabaseUpdater>
        {
            public string[] Pending = new string[0];
            public bool Fail;
            public Exception CheckError;
            public event EventHandler Started;
            public event EventHandler Completed;
            public event EventHandler<DatabaseUpdateProgressEventArgs> Progress;
            public event EventHandler<DatabaseUpdateFailedEventArgs> Failed;

            public IDatabaseUpdater Create() => this;

            /// <summary>
            /// Throws CheckError when it is set, so a test can make the pending check fail;
            /// otherwise reports the Pending names as steps.
            /// </summary>
            public DatabaseUpdatesPending GetPendingUpdates() => CheckError == null ? new DatabaseUpdatesPending { StepsPending = Pending } : throw CheckError;

            /// <summary>
            /// Raises Started, Progress 1 of 2, then either Failed plus a throw, or Progress 2 of 2
            /// and Completed; handlers are invoked without null checks, so the view model must
            /// subscribe before Update runs.
            /// </summary>
            public void Update()
            {
                Started(this, EventArgs.Empty);
                Progress(this, new DatabaseUpdateProgressEventArgs { CurrentStep = 1, TotalSteps = 2, Description = "a" });
                if (Fail)
                {
                    Failed(this, new DatabaseUpdateFailedEventArgs { ErrorMessage = "boom" });
                    throw new Exception("boom");
                }
                Progress(this, new DatabaseUpdateProgressEventArgs { CurrentStep = 2, TotalSteps = 2, Description = "b" });
                Completed(this, EventArgs.Empty);
            }
        }

        private static DatabaseUpdateViewModel Checked(Updater updater)
        {
            var vm = new DatabaseUpdateViewModel(updater, new Strings());
            Idle(vm);
            return vm;
        }

        private static void Idle(DatabaseUpdateViewModel vm)
        {
            // Polls every 20 ms for at most 500 rounds, about ten seconds, then asserts the view
            // model settled instead of hanging the test.
            for (var i = 0; vm.IsBusy && i < 500; i++)
                Thread.Sleep(20);
            Assert.False(vm.IsBusy);
        }

        [Fact]
        public void CheckCountsPendingSteps()
        {
            var vm = Checked(new Updater { Pending = new[] { "m1", "m2", "m3" } });
            Assert.Equal(3, vm.TotalSteps);
            Assert.Equal("3 pending", vm.StatusText);
        }

        [Fact]
        public void UpToDateCheck_ThenUpdateReportsEachStepAndCompletion()
        {
            var vm = Checked(new Updater());
            Assert.Equal("workplan.database_update.messages.database_is_up_to_date", vm.StatusText);
            var texts = new List<string>();
            // Subscribed after the initial check, so only messages from the update itself are
            // recorded.
            vm.PropertyChanged += (s, e) => { if (e.PropertyName == "StatusText") texts.Add(vm.StatusText); };
            vm.UpdateCommand.Execute(null);
            Idle(vm);
            Assert.Equal(new[] { "workplan.database_update.messages.database_update_starting", "1/2 a", "2/2 b",
                "workplan.database_update.messages.database_update_completed" }, texts);
            Assert.Equal(2, vm.CurrentStep);
        }

        [Fact]
        public void FailedCheckShowsItsError()
        {
            var vm = Checked(new Updater { CheckError = new InvalidOperationException("no database") });
            Assert.Equal("no database", vm.StatusText);
            Assert.True(vm.RefreshCommand.CanExecute(null));
        }

        [Fact]
        public void FailureShowsMessageAndKeepsStep()
        {
            var vm = Checked(new Updater { Fail = true });
            vm.UpdateCommand.Execute(null);
            Idle(vm);
            Assert.Equal("boom", vm.StatusText);
            // Stays at 1 because Failed is raised after the first Progress event and before the
            // second.
            Assert.Equal(1, vm.CurrentStep);
            Assert.True(vm.UpdateCommand.CanExecute(null));
        }
    }
}
