/*
 * Builds a WorkPlanConfig from up to two JSON files, first the machine-wide one and then the
 * per-user one. Each file is merged into one JObject, so later values override earlier ones, and
 * the result is converted at the end.
 */
using System;
using System.Text;

using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Fennotor.WorkPlan.Configuration
{
    public class JsonWorkPlanConfigProvider:IWorkPlanConfigProvider
    {
        /// <summary>
        /// Order matters: the per-user file is merged last, so its values win over machine-wide
        /// ones.
        /// </summary>
        private static readonly string[] ConfigFiles = {
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Fennotor", "WorkPlanV2", "config.json"
            ),
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Fennotor", "WorkPlanV2", "config.json"
            )
        };

        /// <summary>
        /// An array in a later file replaces the earlier array whole rather than being combined
        /// item by item.
        /// </summary>
        private static readonly JsonMergeSettings JsonMergeSettings = new JsonMergeSettings()
        {
            MergeArrayHandling = MergeArrayHandling.Replace
        };

        private readonly JsonSerializerSettings jsonSerializerSettings = 
            new JsonSerializerSettings()
            {
                // https://www.newtonsoft.com/json/help/html/T_Newtonsoft_Json_Serialization_CamelCasePropertyNamesContractResolver.htm
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Formatting = Formatting.Indented
            };

        public WorkPlanConfig GetWorkPlanConfig()
        {
            // If neither file exists this stays empty, and the result keeps WorkPlanConfig's
            // defaults.
            JObject jsonConfig = new JObject();

            foreach(var configFile in ConfigFiles)
            {
                if (File.Exists(configFile))
                {
                    var content = File.ReadAllText(configFile, Encoding.UTF8);
                    var json = JObject.Parse(content);

                    jsonConfig.Merge(json, JsonMergeSettings);
                }
            }

            return jsonConfig.ToObject<WorkPlanConfig>();
        }
    }
}
