/*
 * Feeds the assembly and file version attributes from one set of constants.
 */
using System;
using System.Reflection;

[assembly: AssemblyVersion(ProjectVersion.AssemblyVersion)]
[assembly: AssemblyFileVersion(ProjectVersion.AssemblyFileVersion)]

internal static class ProjectVersion
{
    // Matching simple Semantic Version Format "Major.Minor.Patch[PreRelease]"
    public const string FullVersion = "1.0.1";
    /// <summary>
    /// Omits the patch number, which appears only in AssemblyFileVersion.
    /// </summary>
    public const string AssemblyVersion = "1.0";
    public const string AssemblyFileVersion = "1.0.1";
}
