/*
 * Runs an IronPython import script against a WorkPlanImportObject. Each Parse call creates a new
 * engine, gets the source from the provider for that engine, exposes host callbacks in a fresh
 * scope, executes the script and then calls the script's parse function with the import object and
 * the input file path. The msg, info, warn and error callbacks all end in OnMessage, which raises
 * the Message event with the matching ParseMessageType.
 */
using System;
using System.Threading;

using Microsoft.Scripting.Hosting;

using IronPython.Hosting;

using Fennotor.WorkPlan.Import.Exceptions;

namespace Fennotor.WorkPlan.Import.FileImportAPI
{
    public class ScriptFileParser
    {
        private IScriptSourceProvider ScriptSourceProvider;

        public class ScriptFileImporterMessageEventArgs : EventArgs
        {
            public ParseMessage Message { get; private set; }

            public ScriptFileImporterMessageEventArgs(ParseMessage message)
            {
                Message = message;
            }
        }

        public event EventHandler<ScriptFileImporterMessageEventArgs> Message;

        public ScriptFileParser(IScriptSourceProvider scriptSourceProvider)
        {
            ScriptSourceProvider = scriptSourceProvider;
        }

        public ScriptFileParser(string scriptFile)
            : this(new FileScriptSourceProvider(scriptFile))
        {
        }

        /// <summary>
        /// Handlers run synchronously on the thread running the script; with no subscribers the
        /// message is dropped and the script is not told.
        /// </summary>
        private void OnMessage(string text, ParseMessageType type)
        {
            if (Message != null)
                Message(this, new ScriptFileImporterMessageEventArgs(new ParseMessage(type, text)));
        }
        private void Msg(string text)
        {
            OnMessage(text, ParseMessageType.None);
        }

        private void Info(string text)
        {
            OnMessage(text, ParseMessageType.Info);
        }

        private void Warn(string text)
        {
            OnMessage(text, ParseMessageType.Warning);
        }

        private void Error(string text)
        {
            OnMessage(text, ParseMessageType.Error);
        }
        
        public void Parse(string inputFile, WorkPlanImportObject importObject, CancellationToken cancellationToken, bool forReal = false)
        {
            if (importObject == null)
                throw new ArgumentNullException("importObject");

            var engine = Python.CreateEngine();

            // A new engine per call means nothing defined by one run is visible to the next.
            var script = ScriptSourceProvider.Get(engine);

            var scope = engine.CreateScope();
            scope.SetVariable("InvalidInputDataException", typeof(InvalidInputDataException));
            scope.SetVariable("msg", new Action<string>(Msg));
            scope.SetVariable("info", new Action<string>(Info));
            scope.SetVariable("warn", new Action<string>(Warn));
            scope.SetVariable("error", new Action<string>(Error));
            // Cancellation only takes effect where the script calls check_cancellation, which
            // throws OperationCanceledException once the token is canceled; the script is not
            // stopped otherwise.
            scope.SetVariable("check_cancellation", new Action(cancellationToken.ThrowIfCancellationRequested));
            // The host names are set before the script runs, so code at its top level can use them.
            script.Execute(scope);
            // parse is looked up only after execution, so the script must define it at top level;
            // it receives the import object first, then the input file.
            engine.Operations.Invoke(scope.GetVariable("parse"), importObject, inputFile);
        }
        
        public void Parse(string inputFile, WorkPlanImportObject importObject, bool forReal = false)
        {
            // A default CancellationToken is never canceled, so check_cancellation never throws on
            // this path.
            Parse(inputFile, importObject, new CancellationToken(), forReal);
        }
    }
}
