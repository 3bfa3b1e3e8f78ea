using Fennotor.WorkPlan.Strings;

namespace Fennotor.WorkPlan.Budget.Validation
{
    /// <summary>
    /// One broken rule: a string key and the values its text is formatted with.
    /// </summary>
    public class ValidationError
    {
        public ValidationError(string messageKey, params object[] arguments)
        {
            MessageKey = messageKey;
            Arguments = arguments;
        }

        public string MessageKey { get; }
        public object[] Arguments { get; }

        /// <summary>
        /// The text in the current language.
        /// </summary>
        public string Message => string.Format(SharedStrings.GetString(MessageKey), Arguments);

        public override string ToString() => Message;
    }
}
