using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("UniReportRunnerLib")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("UniReportRunnerLib")]
[assembly: AssemblyCopyright("Copyright ©  2015")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: Guid("81B19AF2-2B45-48C5-8CF8-73298C798BA4")]
