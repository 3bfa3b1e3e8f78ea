/*
 * Looks up text by key, with a variant that takes a fallback.
 */
namespace Fennotor.WorkPlan
{
    public interface IStringProvider
    {
        string Get(string key);
        string GetOrDefault(string key, string defaultValue);
    }
}
