/*
 * Exposes a COM-creatable entry point that gathers WorkPlan connection details and opens the
 * budget view. A caller can pass a serialized startup argument to Setup, which parses it into
 * startupInfo and builds the us connection object from it, or it can assign us directly.
 * OpenBudgetView then uses startupInfo if it is set, otherwise derives connection details from us,
 * and runs a Bootstrapper to show BudgetMainView. Each instance hooks a static AssemblyResolve
 * handler that loads missing dependencies from the folder holding this assembly.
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
using Fennotor.WorkPlan.Budget.Views;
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
    /// The fixed Guid keeps the COM class identifier stable across builds, so registered clients
    /// keep finding this class.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("67481E95-AF7C-4087-86F8-2E32867ADD21")]
    public class Budget
    {
        /// <summary>
        /// Shared by all instances and assigned once in the static constructor, after Serilog has
        /// been initialized.
        /// </summary>
        private static readonly ILog Logger;

        private object _us;

        /// <summary>
        /// Set only by Setup; while it stays null, OpenBudgetView builds its startup data from us
        /// instead.
        /// </summary>
        private WorkPlanStartupInfo startupInfo;

        public object us
        {
            get => _us;
            set => _us = value;
        }

        public bool ShowSplash { get; set; }

        static Budget()
        {
            SerilogLogging.Initialize("WorkPlan");
            Logger = LogProvider.For<CTimWorkPlan>();
        }

        /// <summary>
        /// Each instance adds one subscription of the static resolver to the current AppDomain, and
        /// the finalizer removes one.
        /// </summary>
        public Budget()
        {
            ShowSplash = true;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        ~Budget()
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
                // Satellite resource, serializer and theme assemblies are often simply absent, so
                // their load failures return null without an error log; any other failure is
                // logged and then falls through to null.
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
        /// Copies the seven connection fields from the parsed startup data into a UniConnectionInfo
        /// and asks it for the connection object. startupInfo must already be set, which Setup
        /// ensures by parsing first.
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
        /// Returns false on an empty argument without touching state, and on any parse or
        /// connection failure after showing the exception in a message box. If parsing succeeds but
        /// CreateUS throws, startupInfo stays set, so OpenBudgetView will still use it rather than
        /// us.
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
        
        public int OpenBudgetView()
        {
            try
            {
                // The local variable shadows the field, and startup data built from us below is
                // not stored back, so every call made without Setup rebuilds it.
                var startupInfo = this.startupInfo;
                if (startupInfo == null)
                {
                    // Reads connection details back out of the connection object, so us must be
                    // assigned before this call when Setup was skipped; group mode is fixed to
                    // Bruker.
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

                // The bootstrapper and whatever it holds are disposed as soon as ShowView returns.
                using (var bootstrapper = new Bootstrapper(startupInfo))
                {
                    bootstrapper.InjectStatic();
                    var view = bootstrapper.Get<BudgetMainView>();
                    view.ShowView();
                }

                // Return codes: 0 after the view is shown, 1 when WorkPlan is not enabled (no
                // message is shown), and 666 for any other exception after it has been displayed.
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
