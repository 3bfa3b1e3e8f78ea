using System;

// The report browser's runner: ReportInterop.Browse (006) starts it from the install folder with
// "--connection <arg> --browse", and the command line goes to UniReportRunner.Run (007).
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
