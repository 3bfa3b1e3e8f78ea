/*
 * Project version strings held as compile-time constants: full, assembly and file.
 */
using System.Reflection;

internal static class ProjectVersion
{
    public const string FullVersion = "2.13.5";
    public const string AssemblyVersion = "2.13";
    public const string AssemblyFileVersion = "2.13.5";
}
