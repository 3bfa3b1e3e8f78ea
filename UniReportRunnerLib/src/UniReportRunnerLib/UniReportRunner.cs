/*
 * Exposes a COM-visible runner that takes a space-separated argument string, reads connection
 * details from it, and opens a modal report browser if asked. Run parses in two passes: the first
 * fills the connection, and the second acts on what is left, so Browse always sees
 * uniConnectionInfo already set.
 */
using System;
using System.Windows.Forms;
using Fennotor.Connections.USInterop;
using Fennotor.Connections.Uni;
using Mono.Options;
using System.Runtime.InteropServices;
using UniReportInterop;

namespace UniReportRunnerLib
{
    [ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    [Guid("81B19AF2-2B45-48C5-8CF8-73298C798BA4")]
    public class UniReportRunner
    {
        UniConnectionInfo uniConnectionInfo;
        public void Run(String arguments)
        {
            ConnectionInfo connectionInfo = null;
            var options = new OptionSet {
                { "connection=", "specify encrypted connection info",
                  v => connectionInfo = ConnectionInfo.FromArg(v) },
            };
            // Options not matched here are returned and handed to the second pass.
            var remainargs = options.Parse(arguments.Split(' '));
            // A missing connection option stops the run with an error box before any browse option
            // is looked at.
            if (connectionInfo == null)
            {
                MessageBox.Show("No connection info specified.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            uniConnectionInfo = new UniConnectionInfo
            {
                DataSource = connectionInfo.DataSource,
                UserId = connectionInfo.UserId,
                Password = connectionInfo.Password,
                ClientNo = connectionInfo.ClientNo,
                ClientYear = connectionInfo.ClientYear,
                ModuleId = connectionInfo.ModuleId,
                UniUserId = connectionInfo.UniUserId,
            };

            var options2 = new OptionSet {
                { "browse", "open the report browser",
                  v => Browse() },
            };
            options2.Parse(remainargs);
        }

        private void Browse()
        {
            // Creates the COM object from its ProgID and binds to it late, so its members are
            // resolved at run time.
            dynamic ra = Activator.CreateInstance(Type.GetTypeFromProgID("raprun.rapruncls"));
            ra.us = uniConnectionInfo.CreateUS();
            ra.ActivateModal(null, uniConnectionInfo.ModuleId);
            
        }

    }
}
