/*
 * Runs an import script over sample files and checks what it puts into a WorkPlanImportObject and
 * which messages it raises. It also covers how a bad line or a cancellation ends the parse, and
 * which scripts ScriptLocator picks from the user's scripts folder. Parse wires the parser's
 * messages into this test's list, so each test can read both the filled import object and the
 * messages afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Fennotor.WorkPlan.Import.FileImportAPI;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Sample files and the semicolon.py script are read from a data\import folder under the
        /// test output directory.
        /// </summary>
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "import");
        private static readonly string Script = Path.Combine(Data, "semicolon.py");

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with an empty message
        /// list and an empty import object.
        /// </summary>
        private readonly List<ParseMessage> messages = new List<ParseMessage>();
        private readonly WorkPlanImportObject importObject = new WorkPlanImportObject();

        private void Parse(string inputFile, CancellationToken token, Action onMessage = null)
        {
            var parser = new ScriptFileParser(Script);
            // Each message is recorded first and then the optional callback runs; the cancellation
            // test uses this to cancel on the first message.
            parser.Message += (s, e) => { messages.Add(e.Message); onMessage?.Invoke(); };
            parser.Parse(Path.Combine(Data, inputFile), importObject, token);
        }

        [Fact]
        public void ScriptParsesFileIntoImportObject()
        {
            Parse("plans.csv", CancellationToken.None);

            Assert.Equal(new[] { 1001, 1002 }, importObject.WorkPlans.Select(wp => wp.OrderRef));
            var plan = importObject.WorkPlans[0];
            Assert.Equal(7, plan.EmployeeRef);
            Assert.Equal(4, plan.Type);
            Assert.Equal(new[] { new DateTime(2024, 3, 4), new DateTime(2024, 3, 5) }, plan.Rows.Select(r => r.Date));
            Assert.Equal(7.5m, plan.Rows[0].Amount);
            // A good file yields exactly three Info messages.
            Assert.Equal(3, messages.Count(m => m.Type == ParseMessageType.Info));
        }

        [Fact]
        public void FinderListsScriptsFromItsFolders()
        {
            var dir = Path.Combine(UserHome.Folder, @"Fennotor\WorkPlanV2\Import\Scripts");
            Directory.CreateDirectory(dir);
            File.Copy(Script, Path.Combine(dir, "semicolon.py"));
            // This script has no title and is left out of the list without being reported as an
            // error.
            File.WriteAllText(Path.Combine(dir, "notitle.py"), "def parse(importObject, inputFile): pass\n");
            // This script fails while loading, so it is reported through ScriptError instead of
            // being listed.
            File.WriteAllText(Path.Combine(dir, "broken.py"), "TITLE = undefined_name\n");
            try
            {
                var locator = new ScriptLocator();
                var failed = new List<string>();
                locator.ScriptError += (s, e) => failed.Add(Path.GetFileName(((ScriptLocator.ScriptErrorEventArgs)e).FileName));

                // Single proves the copied script is the only one listed.
                var script = locator.FindScripts().Single();

                Assert.Equal("Semikolonseparert", script.Title);
                Assert.Equal("CSV (*.csv)|*.csv", script.DialogFilter);
                Assert.Equal(new[] { "broken.py" }, failed);
            }
            finally
            {
                // The folder is removed even when an assertion fails.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void BadInputEndsInInvalidInputData()
        {
            var ex = Assert.Throws<InvalidInputDataException>(() => Parse("bad.csv", CancellationToken.None));

            // The message names the offending line, and no plan is left in the import object.
            Assert.Equal("Ugyldig linje: 1002;8;2024-03-04", ex.Message);
            Assert.Empty(importObject.WorkPlans);
        }

        [Fact]
        public void CancellationStopsParse()
        {
            using (var cancellation = new CancellationTokenSource())
            {
                // Cancelling from inside the first message handler makes Parse throw
                // OperationCanceledException after that one message, before any plan is added.
                Assert.Throws<OperationCanceledException>(() => Parse("plans.csv", cancellation.Token, cancellation.Cancel));

                Assert.Single(messages);
                Assert.Empty(importObject.WorkPlans);
            }
        }
    }
}
