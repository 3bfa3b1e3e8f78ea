/*
 * Holds one message that a parse script reports, with its kind and text, as carried by
 * ScriptFileParser's Message event.
 */
using System;

namespace Fennotor.WorkPlan.Import.FileImportAPI
{
    public class ParseMessage
    {
        public ParseMessageType Type { get; set; }
        public string Text { get; set; }

        public ParseMessage(ParseMessageType type, string text)
        {
            Type = type;
            Text = text;
        }
    }
}
