/*
 * Finds import scripts in a fixed folder under the machine-wide and per-user application data
 * roots and describes each usable one. The constructor records only folders that exist at that
 * moment; FindScripts lazily runs every .py file in them and yields a ScriptInfo for each script
 * that defines TITLE and DLG_FILTER. Scripts that fail to run are reported through ScriptError and
 * skipped, and the search goes on.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.IO;

using Microsoft.Scripting.Hosting;

using IronPython.Hosting;

namespace Fennotor.WorkPlan.Import.FileImportAPI
{
    public class ScriptLocator
    {
        public class ScriptErrorEventArgs : EventArgs
        {
            public string FileName { get; private set; }
            public Exception Exception { get; private set; }

            public ScriptErrorEventArgs(string fileName, Exception exception)
            {
                FileName = fileName;
                Exception = exception;
            }
        }
    
        /// <summary>
        /// Declared as plain EventHandler, so handlers must cast the args to ScriptErrorEventArgs
        /// to read the file name and exception.
        /// </summary>
        public event EventHandler ScriptError;
        
        private void OnScriptError(string fileName, Exception exception)
        {
            if (ScriptError != null)
            {
                ScriptError(this, new ScriptErrorEventArgs(fileName, exception));
            }
        }

        private const string AppDataScriptsPath = @"Fennotor\WorkPlanV2\Import\Scripts";
        
        private void AddSearchPath(string searchPath)
        {
            // Existence is checked once here; a folder created later is not searched by this
            // instance.
            if (!Directory.Exists(searchPath))
                return;

            searchPaths.Add(searchPath);
        }

        private List<string> searchPaths = new List<string>();

        public ScriptLocator()
        {
            // The machine-wide folder is added first, so its scripts are yielded before the
            // per-user ones.
            AddSearchPath(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    AppDataScriptsPath));

            AddSearchPath(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    AppDataScriptsPath));
        }
       
        public IEnumerable<ScriptInfo> FindScripts()
        {
            // One engine serves all files, but each file gets its own scope below, so variables
            // from one script do not carry into the next.
            var pyengine = IronPython.Hosting.Python.CreateEngine();

            foreach (var dir in searchPaths)
            {
                IEnumerable<string> files;

                try
                {
                    files = Directory.EnumerateFiles(dir, "*.py");
                }
                catch (Exception ex)
                {
                    // Unlike script failures, a folder listing failure ends the enumeration;
                    // because this is an iterator, it surfaces while the caller enumerates, not
                    // when FindScripts is called.
                    throw new Exception("Error enumerating scripts: " + ex.ToString(), ex);
                }

                foreach (var file in files)
                {
                    ScriptSource script = pyengine.CreateScriptSourceFromFile(file);
                    ScriptScope scriptScope = pyengine.CreateScope();

                    ScriptInfo scriptInfo;
                    try
                    {
                        // Execute the script, which mainly just adds "parse" to the scope.
                        script.Execute(scriptScope);
                        // Try read TITLE and DLG_FILTER, MissingMemberException is raised when not set.
                        try
                        {
                            // Only MissingMemberException is skipped silently; any other exception
                            // here, such as one from converting TITLE to string, falls to the
                            // outer catch and is reported.
                            var title = scriptScope.GetVariable<string>("TITLE");
                            var dialogFilter = scriptScope.GetVariable<string>("DLG_FILTER");
                            scriptInfo = new ScriptInfo(file, title, dialogFilter);
                        }
                        catch (MissingMemberException)
                        {
                            // Non compatible file (does not provide neccesary information)
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Non compatible file (does not execute)
                        // Notify, but continue anyways.
                        OnScriptError(file, ex);
                        continue;
                    }

                    // The result is kept in scriptInfo and yielded outside the try, because C#
                    // does not allow yield return inside a try block that has a catch clause.
                    yield return scriptInfo;
                }
            }
        }
    }
}
