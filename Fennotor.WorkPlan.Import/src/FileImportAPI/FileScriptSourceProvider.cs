/*
 * Gives a scripting engine the script at a fixed file path, making a new ScriptSource on every Get
 * call.
 */
using Microsoft.Scripting.Hosting;

namespace Fennotor.WorkPlan.Import.FileImportAPI
{
    /// <summary>
    /// Supplies script source from a script file.
    /// </summary>
    public class FileScriptSourceProvider : IScriptSourceProvider
    {
        private string Path;

        public FileScriptSourceProvider(string path)
        {
            Path = path;
        }

        public ScriptSource Get(ScriptEngine engine)
        {
            return engine.CreateScriptSourceFromFile(Path);
        }
    }
}
