namespace Fennotor.WorkPlan
{
    /// <summary>
    /// The client's settings (name/value); Get returns null for a missing name.
    /// </summary>
    public interface ISettingsRepository
    {
        string Get(string name);
        void Set(string name, string value);
    }

    /// <summary>
    /// The user's settings, by category and name; Get returns null for a missing setting.
    /// </summary>
    public interface IGSettingsRepository
    {
        string Get(string category, string name);
        void Set(string category, string name, string value);
    }
}
