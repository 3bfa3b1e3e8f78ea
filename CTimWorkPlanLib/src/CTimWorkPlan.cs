/*
 * Exposes a COM-creatable launcher for the WorkPlan application. A caller can pass a serialized
 * startup argument to Setup, which parses it into startupInfo and builds the us connection object,
 * or it can assign us directly. Launch then uses startupInfo when it is set, otherwise rebuilds
 * connection details from us, and hands them to a Launcher together with the ShowSplash flag. Each
 * instance hooks a static AssemblyResolve handler that loads missing dependencies from the folder
 * holding this assembly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Fennotor.Connections;
using Fennotor.Connections.USInterop;
using Fennotor.Connections.Uni;
using Fennotor.WorkPlan;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Data.Main.Exceptions;
using Fennotor.WorkPlan.Logging.Logging;
using Fennotor.WorkPlan.Logging.Serilog;
using Fennotor.WorkPlan.Main;
using Fennotor.WorkPlan.Startup;
using ConnectionInfo = Fennotor.WorkPlan.Startup.WorkPlanStartupInfo.ConnectionInfo;

namespace CTimWorkPlanLib
{
    /// <summary>
    /// A stable Guid gives COM clients a fixed class identifier to create this launcher by.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("32789792-C150-4C32-B56E-B8C136D82EE9")]
    public class CTimWorkPlan
    {
        private static readonly ILog Logger;

        private object _us;

        private WorkPlanStartupInfo startupInfo;

        public object us
        {
            get => _us;
            set => _us = value;
        }

        /// <summary>
        /// Defaults to true in the constructor and is passed to the Launcher on each Launch call.
        /// </summary>
        public bool ShowSplash { get; set; }

        static CTimWorkPlan()
        {
            SerilogLogging.Initialize("WorkPlan");
            Logger = LogProvider.For<CTimWorkPlan>();
        }

        /// <summary>
        /// Every instance subscribes the same static resolver once more, and its finalizer
        /// unsubscribes one copy.
        /// </summary>
        public CTimWorkPlan()
        {
            ShowSplash = true;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        ~CTimWorkPlan()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Logger.DebugFormat("AssemblyResolve: {Name} (requested by: {RequestingAssemblyFullName})", args.Name,
                args.RequestingAssembly?.FullName);

            var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var requestName = new AssemblyName(args.Name);
            var name = requestName.Name;

            // Checked before any load attempt, so these theme assemblies never reach LoadFrom or
            // the error log.
            if (name.StartsWith("Xceed.Wpf.Controls.") && name.EndsWith(".Aero2"))
                // Compiled WorkPlan usercontrols adds a secondary reference this dll, resulting in assemblybinding
                // exceptions. Ignore them and let the application use the dll currently loaded. If not correctly loaded,
                // other logic in this solution will fail.
                return null;

            var requestDll = Path.Combine(folder, $"{name}.dll");

            try
            {
                return Assembly.LoadFrom(requestDll);
            }
            catch (Exception e)
            {
                // Missing satellite, serializer and theme assemblies are expected, so they return
                // null quietly; every other load failure is logged at error level.
                if (name.EndsWith(".resources")
                    || name.EndsWith(".XmlSerializers")
                    || name.EndsWith(".AeroLite")
                    || name.EndsWith(".classic"))
                    return null;

                Logger.ErrorException("Error loading assembly: {Name}.", e, args.Name);
            }

            return null;
        }

        /// <summary>
        /// Builds the connection object from the connection part of startupInfo, which must be
        /// non-null; Setup only calls this after FromArg has succeeded.
        /// </summary>
        private object CreateUS()
        {
            ConnectionInfo info = startupInfo.Connection;
            IUniConnectionInfo uniConnectionInfo = new UniConnectionInfo
            {
                DataSource = info.DataSource,
                UserId = info.UserId,
                Password = info.Password,
                ClientNo = info.ClientNo,
                ClientYear = info.ClientYear,
                UniUserId = info.UniUserId,
                ModuleId = info.ModuleId
            };

            return uniConnectionInfo.CreateUS();
        }

        /// <summary>
        /// An empty string fails at once. Any exception from parsing or from creating the
        /// connection is shown in a message box and reported as false; a parse that succeeded
        /// before CreateUS failed still leaves startupInfo set.
        /// </summary>
        public bool Setup(string arg)
        {
            if (arg.Length == 0) return false;

            try
            {
                startupInfo = WorkPlanStartupInfo.FromArg(arg);
                us = CreateUS();
            }
            catch (Exception e)
            {
                MessageBox.Show("Det oppstod en feil ved deserialisering av oppstartsinformasjon: " + e,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            return true;
        }

        public int Launch()
        {
            try
            {
                // Uses the parsed startup data when Setup succeeded; otherwise builds a fresh one
                // from us on every call without keeping it.
                var startupInfo = this.startupInfo;
                if (startupInfo == null)
                {
                    // us must already hold a connection object here when Setup was not used; the
                    // rebuilt startup data always uses GroupMode.Bruker.
                    var connection = new USUniConnectionInfo(us);
                    startupInfo = new WorkPlanStartupInfo
                    {
                        Connection =
                        {
                            DataSource = connection.DataSource,
                            UserId = connection.UserId,
                            Password = connection.Password,
                            ClientNo = connection.ClientNo,
                            ClientYear = connection.ClientYear,
                            UniUserId = connection.UniUserId,
                            ModuleId = connection.ModuleId
                        },
                        GroupMode = GroupMode.Bruker
                    };
                }

                // ShowSplash is copied as a value, so later changes to the property do not affect
                // this launch.
                var launcher = new Launcher(startupInfo)
                {
                    ShowSplash = ShowSplash
                };

                launcher.Launch();

                // 0 means the launcher ran, 1 means WorkPlan is not enabled and nothing is shown,
                // and 666 follows any other exception once it has been displayed.
                return 0;
            }
            catch (WorkPlanNotEnabledException)
            {
                return 1;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "En feil oppstod i Timeplanlegger",
                  MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return 666;
            }
        }
    }
}
