using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CTimWorkPlanLib;
using Fennotor.WorkPlan.Startup;

// Does the ERP host's part of the main start: the encrypted startup argument from host.json (the
// SQL Server login on this machine), then CTimWorkPlan.Setup and Launch; prints the return code.
// Usage: HostExample.exe [--ok-after SECONDS]  (closes the program's message box after SECONDS)
namespace HostExample
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var json = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "host.json"));
            var arg = WorkPlanStartupInfo.FromJson(json).ToArg();

            int i = Array.IndexOf(args, "--ok-after");
            if (i >= 0)
            {
                var timer = new Timer { Interval = (int)(double.Parse(args[i + 1]) * 1000) };
                timer.Tick += (s, e) => { foreach (var form in Application.OpenForms.Cast<Form>().ToList()) form.Close(); };
                timer.Start();
            }

            var workPlan = new CTimWorkPlan();
            Console.WriteLine("Setup: {0}", workPlan.Setup(arg));
            Console.WriteLine("Launch: {0}", workPlan.Launch());
        }
    }
}
