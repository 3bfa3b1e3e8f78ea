using System.Collections.Generic;

namespace Fennotor.WorkPlan.DefaultValues
{
    public interface IDefaultValueProvider
    {
        /// <summary>
        /// A value for the field, found from the other fields by name (e.g. a plan's
        /// ToFieldDictionary()); null when there is no suggestion.
        /// </summary>
        object SuggestValue(string field, IDictionary<string, object> fields);
    }
}
