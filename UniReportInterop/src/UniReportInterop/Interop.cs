/*
 * Starts an external report runner and passes it the connection details. ConnectionInfo holds
 * login, client and module values. It can be written as plain JSON, or as an encrypted Base64
 * argument through ArgumentUtils. ReportInterop reads the install path from the 32-bit view of the
 * local machine registry, checks that UniReportRunner.exe exists there, and starts it.
 * ConnectionInfo must be set before Browse is called.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using UniReportInterop.Utils;

namespace UniReportInterop
{
    public class ConnectionInfo
    {
        public string DataSource { get; set; }
        public string UserId { get; set; }
        public string Password { get; set; }
        public int ClientNo { get; set; }
        public int ClientYear { get; set; }
        public int UniUserId { get; set; }
        public int ModuleId { get; set; }

        /// <summary>
        /// Plain JSON uses the declared property names and is not encrypted, Password included. It
        /// is therefore not interchangeable with the camelCase, encrypted form used by FromArg.
        /// </summary>
        public static ConnectionInfo FromJson(string json) => JsonConvert.DeserializeObject<ConnectionInfo>(json);

        /// <summary>
        /// Expects the Base64 text produced by ToArg; decryption needs the same key and bit size.
        /// </summary>
        public static ConnectionInfo FromArg(string arg)
        {
            return ArgumentUtils.FromArgs<ConnectionInfo>(arg);
        }

        public string ToJson() => JsonConvert.SerializeObject(this);

        public string ToArg()
        {
            return ArgumentUtils.ToArgs(this);
        }
    }

    public class ReportInterop
    {
        public ConnectionInfo ConnectionInfo { get; set; }

        /// <summary>
        /// Registry32 makes a 64-bit process read the same key that a 32-bit process would. The
        /// method throws when the value or the executable is missing.
        /// </summary>
        private Process StartProcess(string arguments)
        {
            string installationPath;
            using (var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
            using (var key = baseKey?.OpenSubKey(@"SOFTWARE\Fennotor AS\UniReportInterop"))
            {
                installationPath = key?.GetValue("InstallPath") as string;
            }

            if (installationPath == null)
            {
                throw new Exception($"Unable to locate installation path of UniReportInterop. Make sure UniReportInterop is installed, and if it is try to repair it and try again.");
            }

            var path = Path.Combine(installationPath, "UniReportRunner.exe");
            if (!File.Exists(path))
            {
                throw new Exception($"UniReportRunner.exe was not found in the UniReportInterop installation path ({installationPath}). Repair the installation and try again.");
            }

            // Process.Start can return null when no new process is started, which is why Browse
            // uses ?.
            return Process.Start(path, arguments);
        }

        public void Browse()
        {
            var arguments = new[]
            {
                "--connection",
                ConnectionInfo.ToArg(),
                "--browse"
            };
            // Base64 text has no spaces or quotes, so the encrypted value stays a single argument.
            // The runner is not waited for; only its process handle is released.
            var arg = string.Join(" ", arguments);
            StartProcess(arg)?.Dispose();
        }
    }
}
