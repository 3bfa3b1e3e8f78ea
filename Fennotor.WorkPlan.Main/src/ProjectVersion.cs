/// <summary>
/// Holds the project's version strings: the full and file versions have three parts, the assembly
/// version two.
/// </summary>
internal static class ProjectVersion
{
	public const string FullVersion = "2.13.5";

    public const string AssemblyVersion = "2.13";
	public const string AssemblyFileVersion = "2.13.5";
}
