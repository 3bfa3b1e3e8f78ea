using System.Collections.Generic;
using Fennotor.Common.Utils.ObjectExtensions;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.DefaultValues
{
    /// <summary>
    /// Suggests, each when its setting is on: Dim5 from the employee (EmployeeRef), Reference from
    /// the order's requisition (OrderRef) and InvoicePrice from the price of the hour activity's
    /// article (InvoiceHourActivityRef).
    /// </summary>
    public class DefaultValueProvider : IDefaultValueProvider
    {
        private readonly IConnectionFactory connectionFactory;
        private readonly ISettingsRepository settings;

        public DefaultValueProvider(IConnectionFactory connectionFactory, ISettingsRepository settings)
        {
            this.connectionFactory = connectionFactory;
            this.settings = settings;
        }

        public object SuggestValue(string field, IDictionary<string, object> fields)
        {
            switch (field)
            {
                case "Dim5":
                    return Lookup<int>("workplan.suggest_dim5_from_employee", fields, "EmployeeRef",
                        "SELECT Dim5 FROM c..tl_Employee WHERE EmployeeNumber = @0;");
                case "Reference":
                    return Lookup<string>("workplan.suggest_reference_from_order_requisition", fields, "OrderRef",
                        "SELECT Rekvisisjon FROM c..ORDRE WHERE Ordrenr = @0;");
                case "InvoicePrice":
                    return Lookup<decimal>("workplan.invoice_transactions.suggest_invoiceprice_from_houractivity_article", fields, "InvoiceHourActivityRef",
                        "SELECT ar.Pris FROM t..Activities AS a JOIN c..ARTIKKEL AS ar ON ar.Artikkelnr = a.ArticleRef WHERE a.ActivityID = @0;");
            }

            return null;
        }

        /// <summary>
        /// Null when the setting is off, the key field is missing or not above 0, or the database
        /// has no value.
        /// </summary>
        private object Lookup<T>(string setting, IDictionary<string, object> fields, string keyField, string sql)
        {
            object key;
            if (!settings.GetBool(setting) || !fields.TryGetValue(keyField, out key) || key.TryTo<int>() <= 0)
                return null;

            var value = connectionFactory.ExecuteScalar(sql, key);
            return value == null ? null : (object)value.To<T>();
        }
    }
}
