/*
 * Drives an import screen: it lists the available scripts, runs the selected script over an input
 * file in a background task, and then saves the parsed work plans through an inserter from the
 * injected factory. Reports from the background task are marshalled onto the dispatcher captured
 * at construction and appended to Messages, while ProgressText mirrors the latest status line. A
 * continuation on the caller's synchronization context turns the task's WorkPlanParseResult into a
 * final status, sets HasImported and clears the task field that IsParsing tests. Cancel signals
 * the token that parsing and saving share.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows;

using Fennotor.WorkPlan.Import;
using Fennotor.WorkPlan.Import.FileImportAPI;

namespace Fennotor.WorkPlan.Import.GUI
{
    public class FileImportViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Asked for a new inserter on each save, inside the guarded block of the background task.
        /// </summary>
        private IFactory<UniWorkPlanImportObjectInserter> workPlanImportObjectInserterFactory;

        /// <summary>
        /// Replaced on every run, so Cancel only ever signals the run in progress.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Holds the continuation returned by ContinueWith, not the parse task itself, so IsParsing
        /// stays true until the final status has been reported.
        /// </summary>
        private Task scriptRunnerTask;
        /// <summary>
        /// Taken from the constructing thread, so the view model must be built on the UI thread for
        /// background reports to reach the bound collections.
        /// </summary>
        private Dispatcher dispatcher;

        private ObservableCollection<ParseMessage> messages;
        public ObservableCollection<ParseMessage> Messages
        {
            get { return messages; }
            private set
            {
                // Reference comparison of the collections; assigning the same instance raises no
                // notification.
                if (Object.Equals(messages, value)) return;
                messages = value;
                OnPropertyChanged("Messages");
            }
        }

        private ObservableCollection<ScriptInfo> scripts;
        public ObservableCollection<ScriptInfo> Scripts
        {
            get { return scripts; }
            set
            {
                if (Object.Equals(scripts, value)) return;
                scripts = value;
                OnPropertyChanged("Scripts");
                // Selects the first script, or null for an empty list; a null collection makes
                // FirstOrDefault throw after the notification has already been raised.
                CurrentScript = scripts.FirstOrDefault();
            }
        }

        private ScriptInfo currentScript;
        public ScriptInfo CurrentScript
        {
            get { return currentScript; }
            set
            {
                if (Object.Equals(currentScript, value)) return;
                currentScript = value;
                OnPropertyChanged("CurrentScript");
            }
        }

        private double percentComplete;
        public double PercentComplete
        {
            get { return percentComplete; }
            private set
            {
                // Exact comparison, so only a real change raises PropertyChanged.
                if (percentComplete == value) return;
                percentComplete = value;
                OnPropertyChanged("PercentComplete");
            }
        }

        private bool progressIndeterminate;
        public bool ProgressIndeterminate
        {
            get { return progressIndeterminate; }
            private set
            {
                if (progressIndeterminate == value) return;
                progressIndeterminate = value;
                OnPropertyChanged("ProgressIndeterminate");
            }
        }

        private string progressText;
        public string ProgressText
        {
            get { return progressText; }
            private set
            {
                if (Object.Equals(progressText, value)) return;
                progressText = value;
                OnPropertyChanged("ProgressText");
            }
        }

        private bool hasImported;
        public bool HasImported
        {
            get { return hasImported; }
            private set
            {
                if (hasImported == value) return;
                hasImported = value;
                OnPropertyChanged("HasImported");
            }
        }

        /// <summary>
        /// False before the first run and again once the continuation has nulled the task field.
        /// </summary>
        public bool IsParsing { get { return scriptRunnerTask != null && !scriptRunnerTask.IsCompleted; } }

        public FileImportViewModel(IFactory<UniWorkPlanImportObjectInserter> workPlanImportObjectInserterFactory)
        {
            this.workPlanImportObjectInserterFactory = workPlanImportObjectInserterFactory;
            ScriptLocator scriptLocator = new ScriptLocator();
            // Goes through the Scripts setter, so the first script found becomes CurrentScript.
            Scripts = new ObservableCollection<ScriptInfo>(scriptLocator.FindScripts());
            Messages = new ObservableCollection<ParseMessage>();
            dispatcher = Dispatcher.CurrentDispatcher;
        }

        private void ReportMessage(ParseMessage message)
        {
            // Invoke blocks the background task until the message is added, so messages appear in
            // the order they were reported.
            this.dispatcher.Invoke(() =>
            {
                Messages.Add(message);
            });
        }

        private void ReportMessage(ParseMessageType type, string text)
        {
            ReportMessage(new ParseMessage(type, text));
        }

        private void ReportStatus(ParseMessageType type, string text)
        {
            // Updates the status line and logs the same text in one dispatcher call, so both
            // change together.
            dispatcher.Invoke(() =>
            {
                ProgressText = text;
                Messages.Add(new ParseMessage(type, text));
            });
        }

        private void parser_Message(object sender, ScriptFileParser.ScriptFileImporterMessageEventArgs e)
        {
            ReportMessage(e.Message);
        }

        public void ParseInputFile(string inputFile)
        {
            // A call while a run is active is ignored, not queued.
            if (IsParsing) return;

            // Checked on the calling thread, before any state is reset or a task started.
            if (CurrentScript == null) throw new Exception("No valid script selected.");

            string scriptFile = this.CurrentScript.FileName;

            cancellationTokenSource = new CancellationTokenSource();

            // A new collection per run instead of clearing, with a notification so bound lists
            // switch to it.
            Messages = new ObservableCollection<ParseMessage>();
            PercentComplete = 0;
            ProgressIndeterminate = true;
            CancellationToken token = cancellationTokenSource.Token;

            // Parsing and saving run as one task so the UI thread is not held; every value the
            // task needs is read into locals beforehand.
            scriptRunnerTask = Task<WorkPlanParseResult>.Factory.StartNew(
                () =>
                {
                    ReportStatus(ParseMessageType.Info, "Leser inn kildedata...");
                    ReportMessage(ParseMessageType.Info, "Begynner innlesing av fil: " + inputFile);
                    ReportMessage(ParseMessageType.Info, "... med skript: " + scriptFile);

                    WorkPlanImportObject importObject = new WorkPlanImportObject();
                    ScriptFileParser scriptRunner = new ScriptFileParser(scriptFile);

                    importObject.WorkPlanAdded += new EventHandler<WorkPlanImportObject.ItemEventArgs<WorkPlanImportObject.WorkPlan>>(importObject_WorkPlanAdded);
                    importObject.WorkPlanRowAdded += new EventHandler<WorkPlanImportObject.ItemEventArgs<WorkPlanImportObject.WorkPlanRow>>(importObject_WorkPlanRowAdded);
                    scriptRunner.Message += new EventHandler<ScriptFileParser.ScriptFileImporterMessageEventArgs>(parser_Message);
                    try
                    {
                        try
                        {
                            // The token lets Cancel stop parsing; an OperationCanceledException
                            // from here becomes a Canceled result.
                            scriptRunner.Parse(inputFile, importObject, token, true);
                        }
                        catch (InvalidInputDataException errors)
                        {
                            ReportMessage(ParseMessageType.Error, "Feil i kildedata: " + errors.Message);
                            // The partly filled import object is still returned, though only a
                            // Completed result is read further.
                            return new WorkPlanParseResult(ParseStatus.Failed, importObject);
                        }
                        catch (OperationCanceledException) { return new WorkPlanParseResult(ParseStatus.Canceled, importObject); }
                        catch (Exception ex)
                        {
                            ReportMessage(new ParseMessage(ParseMessageType.Error, "En feil oppstod under innlesing av fil: " + ex.ToString()));
                            // Here no import object is returned; the continuation reads
                            // ImportObject only for Completed results.
                            return new WorkPlanParseResult(ParseStatus.Failed, null);
                        }

                        // For example, two plans with 3 and 4 rows give counts of 2 plans and 7
                        // rows.
                        ReportMessage(ParseMessageType.Info, string.Format("{0} planer og {1} rader ble funnet.", importObject.WorkPlans.Count, importObject.WorkPlans.Sum(wp => wp.Rows.Count)));

                        ReportStatus(ParseMessageType.Info, "Lagrer innleste data til database...");
                        WorkPlanParseResult finalResult;
                        try
                        {
                            // Created inside the try, so a connection that cannot be opened is
                            // reported as a failed save.
                            UniWorkPlanImportObjectInserter inserter = workPlanImportObjectInserterFactory.Create();
                            // The same token reaches the inserter, but a cancellation while saving
                            // lands in the general handler below and is reported as Failed, not
                            // Canceled.
                            finalResult = inserter.Insert(importObject, token);
                        }
                        catch (Exception ex)
                        {
                            ReportMessage(new ParseMessage(ParseMessageType.Error, "Det oppstod en feil ved lagring av importdata fra skript:\n" + ex.ToString()));
                            return new WorkPlanParseResult(ParseStatus.Failed, importObject);
                        }

                        // The inserter's result decides the final status shown by the
                        // continuation.
                        return finalResult;
                    }
                    finally
                    {
                        // Detaches the handlers on every exit path, including the early returns
                        // from the catch blocks.
                        importObject.WorkPlanAdded -= new EventHandler<WorkPlanImportObject.ItemEventArgs<WorkPlanImportObject.WorkPlan>>(importObject_WorkPlanAdded);
                        importObject.WorkPlanRowAdded -= new EventHandler<WorkPlanImportObject.ItemEventArgs<WorkPlanImportObject.WorkPlanRow>>(importObject_WorkPlanRowAdded);
                    }
                }
            ).ContinueWith((Task<WorkPlanParseResult> task) =>
            {
                // Runs on the synchronization context captured when ParseInputFile was called, so
                // the properties below are set on the UI thread; FromCurrentSynchronizationContext
                // throws if that thread has none.
                WorkPlanParseResult parseResult = task.Result;
                // Only a completed run with at least one plan sets the flag, and nothing here
                // clears it for later runs.
                if (parseResult.Status == ParseStatus.Completed && parseResult.ImportObject.WorkPlans.Count > 0)
                {
                    HasImported = true;
                }
                switch (parseResult.Status)
                {
                    case ParseStatus.Completed:
                        ReportStatus(ParseMessageType.Success, "Innlesing fullført.");
                        break;
                    case ParseStatus.Failed:
                        ReportStatus(ParseMessageType.Error, "Innlesing mislyktes.");
                        break;
                    case ParseStatus.Canceled:
                        ReportStatus(ParseMessageType.Info, "Innlesing avbrutt av bruker.");
                        break;
                }
                ProgressIndeterminate = false;
                // Clearing the field makes IsParsing false, which allows the next ParseInputFile
                // call.
                scriptRunnerTask = null;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void importObject_WorkPlanRowAdded(object sender, WorkPlanImportObject.ItemEventArgs<WorkPlanImportObject.WorkPlanRow> e)
        {
            // Raised on the background thread while parsing, so it goes through the dispatcher
            // like all other reports.
            ReportMessage(ParseMessageType.None, "Rad funnet: " + e.Item);
        }

        private void importObject_WorkPlanAdded(object sender, WorkPlanImportObject.ItemEventArgs<WorkPlanImportObject.WorkPlan> e)
        {
            ReportMessage(ParseMessageType.None, "Plan funnet: " + e.Item);
        }

        public void Cancel()
        {
            // Without an active run the token source may be null or belong to a finished run, so
            // nothing is signalled.
            if (!IsParsing) return;
            this.cancellationTokenSource.Cancel();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies nothing and checks for subscribers first, so raising with no bound view does
        /// nothing.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
