/// <summary>
/// Version strings as constants, copied into the code that uses them at compile time.
/// </summary>
internal static class ProjectVersion
{
    public const string FullVersion = "1.0.1";
    public const string AssemblyVersion = "1.0";
    public const string AssemblyFileVersion = "1.0.1";
}
