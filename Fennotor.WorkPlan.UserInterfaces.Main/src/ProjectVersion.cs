/// <summary>
/// Version constants that must be kept equal to AssemblyInfo.cs.
/// </summary>
internal static class ProjectVersion
{
    /// <summary>
    /// The full version string specified in the AssemblyInfo.cs.
    /// </summary>
    public const string FullVersion = "2.13.5";

    /// <summary>
    /// The truncated version string specified in the AssemblyInfo.cs (revision number excluded).
    /// </summary>
    public const string AssemblyVersion = "2.13";

    /// <summary>
    /// The file version string specified in the AssemblyInfo.cs.
    /// </summary>
    public const string AssemblyFileVersion = "2.13.5";
}
