/*
 * Exposes the static SharedStrings lookup through the injectable IStringProvider interface,
 * passing names and defaults straight through.
 */
using Fennotor.WorkPlan.Strings;

namespace Fennotor.WorkPlan.Main.CoreServices
{
    class SharedStringProvider : IStringProvider
    {
        public string Get(string name)
        {
            return SharedStrings.GetString(name);
        }

        public string GetOrDefault(string name, string defaultValue)
        {
            return SharedStrings.GetStringOrDefault(name, defaultValue);
        }
    }
}
