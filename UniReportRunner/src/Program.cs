using System;

// The report browser's runner: ReportInterop.Browse (UniReportInterop) starts it from the install folder with
// "--connection <arg> --browse", and the command line goes to UniReportRunner.Run (UniReportRunnerLib).
namespace UniReportRunner
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            new UniReportRunnerLib.UniReportRunner().Run(string.Join(" ", args));
        }
    }
}
