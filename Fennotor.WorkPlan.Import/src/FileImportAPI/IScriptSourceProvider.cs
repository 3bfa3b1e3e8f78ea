/*
 * Supplies a script's source, built for the engine that will run it.
 */
using Microsoft.Scripting.Hosting;

namespace Fennotor.WorkPlan.Import.FileImportAPI
{
    public interface IScriptSourceProvider
    {
        ScriptSource Get(ScriptEngine engine);
    }
}
