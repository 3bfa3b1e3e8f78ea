/*
 * Supplies script source from in-memory text, building a new source for whichever engine asks, so
 * ScriptFileParser can run a script held as a string.
 */
using Microsoft.Scripting.Hosting;

namespace Fennotor.WorkPlan.Import.FileImportAPI
{
    public class StringScriptSourceProvider : IScriptSourceProvider
    {
        private string Expression;

        public StringScriptSourceProvider(string expression)
        {
            Expression = expression;
        }
    
        public ScriptSource Get(ScriptEngine engine)
        {
            return engine.CreateScriptSourceFromString(Expression);
        }
    }
}
