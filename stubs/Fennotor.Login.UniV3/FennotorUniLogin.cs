// Stands in for the ERP's login library (Fennotor.Login.UniV3): instead of the login and
// client-selection dialogs, the details come from login.json (dataSource, userId, password,
// uniUserId, clientNo, clientYear), read from %APPDATA%\Fennotor\WorkPlanV2 or else the program's folder.
using System;
using System.IO;
using Fennotor.Connections.Uni;
using Fennotor.Login.UniV3.Exceptions;
using Newtonsoft.Json;

namespace Fennotor.Login.UniV3
{
    public static class FennotorUniLogin
    {
        private static readonly string[] SettingsFiles =
        {
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fennotor", "WorkPlanV2", "login.json"),
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "login.json")
        };

        /// <summary>
        /// The server login; with no settings file nobody logs in, as when the dialog is cancelled.
        /// </summary>
        public static UniConnectionInfo Login()
        {
            foreach (var file in SettingsFiles)
            {
                if (File.Exists(file))
                    return JsonConvert.DeserializeObject<UniConnectionInfo>(File.ReadAllText(file));
            }
            throw new UniLoginCancelledException("No login settings in " + string.Join(" or ", SettingsFiles));
        }

        /// <summary>
        /// The client and year given with the login; without a client number the choice counts as cancelled.
        /// </summary>
        public static UniConnectionInfo SelectClient(UniConnectionInfo info, string appName, int moduleId)
        {
            if (info.ClientNo == 0)
                throw new UniClientSelectCancelledException("No clientNo in the login settings for " + appName);
            info.ModuleId = moduleId;
            return info;
        }
    }
}

namespace Fennotor.Login.UniV3.Exceptions
{
    public class UniLoginCancelledException : Exception
    {
        public UniLoginCancelledException(string message) : base(message) { }
    }

    public class UniClientSelectCancelledException : Exception
    {
        public UniClientSelectCancelledException(string message) : base(message) { }
    }
}
