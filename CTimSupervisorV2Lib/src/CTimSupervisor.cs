/*
 * COM-visible entry point that opens a modal supervisor window for time registration periods.
 * Connection details come from the `us` object and feed a bootstrapper that builds the window.
 * While the dialog is open, Activate hooks an assembly resolver that loads missing dependencies
 * from this assembly's own folder. The resolver is removed again in a finally block.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using Fennotor.Connections.USInterop;
using Fennotor.WorkPlan;
using Fennotor.WorkPlan.Logging.Logging;
using Fennotor.WorkPlan.Logging.Serilog;
using Fennotor.WorkPlan.Startup;
using Fennotor.WorkPlan.SupervisorGUI;

namespace CTimSupervisorV2Lib
{
    /// <summary>
    /// ClassInterfaceType.None generates no class interface, so COM callers bind late; the fixed
    /// Guid keeps the class identity the same.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [Guid("2486F09A-F383-4794-9818-707C83566BA3")]
    public class CTimSupervisor
    {
        private static readonly ILog Logger;

        /// <summary>
        /// Read only in Activate, where it is handed to USUniConnectionInfo, so assign it before
        /// calling Activate.
        /// </summary>
        public object us { get; set; }


        /// <summary>
        /// Runs once before first use, so logging is initialized before Logger is taken and before
        /// any resolve event logs.
        /// </summary>
        static CTimSupervisor()
        {
            SerilogLogging.Initialize("CTimSupervisor");
            Logger = LogProvider.For<CTimSupervisor>();
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Logger.DebugFormat("AssemblyResolve: {Name} (requested by: {RequestingAssemblyFullName})", args.Name, args.RequestingAssembly?.FullName);

            var baseDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var assemblyName = new AssemblyName(args.Name);
            var name = assemblyName.Name;
            // Aero2 theme assemblies are refused without a load attempt.
            if(name.StartsWith("Xceed.Wpf.Controls.") && name.EndsWith(".Aero2"))
            {
                // Ikke last inn Aero2
                return null;
            }
            var dllFile = Path.Combine(baseDirectory, $"{name}.dll");

            // Returning null on failure lets the runtime continue its normal failure path.
            try
            {
                return Assembly.LoadFrom(dllFile);
            }
            catch (Exception e)
            {
                // These satellite, serializer and theme names are probed routinely, so their
                // misses are not logged.
                if (name.EndsWith(".resources") || name.EndsWith(".XmlSerializers") || 
                    name.EndsWith(".AeroLite") || name.EndsWith(".classic"))
                {
                    // Ikke logg feil i dette tilfellet, de kommer alltid og er ikke relevant
                    return null;
                }

                Logger.ErrorException("Error loading assembly: {Name}.", e, args.Name);
                return null;
            }

        }

        public void Activate()
        {
            // Scoped to this call; the finally block detaches it even when startup throws.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            try
            {
                var info = new USUniConnectionInfo(us);
                var bootstrapper = new Fennotor.WorkPlan.Main.Bootstrapper(
                    new WorkPlanStartupInfo
                    {
                        Connection =
                        {
                            DataSource = info.DataSource,
                            UserId = info.UserId,
                            Password = info.Password,
                            ClientNo = info.ClientNo,
                            ClientYear = info.ClientYear,
                            UniUserId = info.UniUserId,
                            ModuleId = info.ModuleId
                        },
                        GroupMode = GroupMode.TimeRegistrationPeriod
                    });

                // The bootstrapper is disposed only after the modal dialog closes.
                using (bootstrapper)
                {
                    bootstrapper.Get<SupervisorWindow>().ShowDialog();
                }
            }
            catch (Exception e)
            {
                // Exceptions are shown to the user and not rethrown, so the COM caller sees no
                // error.
                MessageBox.Show("Det oppstod en feil ved oppstart av ledertilgang-visningen: "+e.ToString());
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            }
        }

    }
}
