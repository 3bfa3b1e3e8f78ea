/*
 * Describes one usable import script: its path, plus the TITLE and DLG_FILTER values that
 * ScriptLocator read from it.
 */
namespace Fennotor.WorkPlan.Import.FileImportAPI
{
    public class ScriptInfo
    {
        public string FileName { get; private set; }
        public string Title { get; private set; }
        public string DialogFilter { get; private set; }

        public ScriptInfo(string fileName, string title, string dialogFilter)
        {
            FileName = fileName;
            Title = title;
            DialogFilter = dialogFilter;
        }
    }
}
