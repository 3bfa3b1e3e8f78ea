/*
 * Stamps the assembly with company, product, title and version attributes, and repeats the version
 * strings as constants readable from code without reflection.
 */
using System.Reflection;

[assembly: AssemblyCompany("CyraRia")]
[assembly: AssemblyConfiguration("Debug")]
[assembly: AssemblyProduct("CyraRiaWorkPlanV2")]
[assembly: AssemblyTitle("DalraLio")]
[assembly: AssemblyFileVersion("2.13.5")]
[assembly: AssemblyVersion("2.13")]

internal static class ProjectVersion
{
        public const string FullVersion = "2.13.5";
        public const string AssemblyVersion = "2.13";
        public const string AssemblyFileVersion = "2.13.5";
}
