/*
 * Lets the user pick an order through the Uni "Ordre_Search" smart search and stores its number in
 * Result. Unlike the other search views, the connection is created and scoped before the filter is
 * built, because the seller restriction needs the connection's Uni user ID. Filter clauses come
 * from the Dim2 lock, an optional seller-link rule for non-admins and the ShowEndedOrders flag,
 * all joined with " AND ". Only the dialog is inside the try, so exceptions from creating the
 * connection or reading the settings reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Fennotor.Common.Utils;
using Fennotor.Common.Utils.ObjectExtensions;
using Fennotor.Interop.UniV3.SearchGUI;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UniInterop;
using Fennotor.Interop.UniV3.UserConnections;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public class UniOrderSearchView : IOrderSearchView
    {
        private readonly IFactory<IUniClientConnection> uniClientConnectionFactory;

        private ISettingsRepository settings;

        private IUniAccessInfo uniAccessInfo;

        private Data.IUserLocks userLocks;

        public int Result { get; private set; }

        public bool ShowEndedOrders { get; set; }

        public UniOrderSearchView(IFactory<IUniClientConnection> uniClientConnectionFactory, ISettingsRepository settings, IUniAccessInfo uniAccessInfo, Data.IUserLocks userLocks)
        {
            this.uniClientConnectionFactory = uniClientConnectionFactory;
            this.settings = settings;
            this.uniAccessInfo = uniAccessInfo;
            this.userLocks = userLocks;

            ShowEndedOrders = false;
        }

        public bool Search(string search)
        {
            var lstWhere = new System.Collections.Generic.List<string>();
            // A positive Dim2 lock limits orders to that department, e.g. Dim2 = 12 gives "o.Dim2
            // = 12".
            if (this.userLocks.Dim2 > 0)
            {
                lstWhere.Add("o.Dim2 = " + this.userLocks.Dim2);
            }

            IUniClientConnection uniConnection = uniClientConnectionFactory.Create();

            using (new ScopedUniClientConnection(uniConnection))
            {
                // NOTE: This is not actually a safe check, as the user can supply his own filter
                // to this. The check only exist to avoid hassle for the users who do not realize
                // they can filter differently
                if (!uniAccessInfo.IsAdmin)
                {
                    // The setting is read as a short via TryTo with 0 passed as the fallback, and
                    // any nonzero value turns the seller restriction on.
                    bool accessRestriction = settings.Get("workplan.require_order_seller_link").TryTo<short>(0) !=0;
                    if (accessRestriction)
                    {
                        var employeeRef = uniConnection.UniUserID;
                        // Keeps orders whose first seller number belongs to a seller linked either
                        // to the current Uni user or to any user listed as that user's subordinate
                        // in SupervisorUserLinks.
                        lstWhere.Add($@"EXISTS(SELECT * FROM c..Selger WHERE Nr = o.Selgernr1 AND Bruker_ID IN (SELECT {employeeRef} UNION ALL SELECT SubordinateUserRef FROM t.[WorkPlan].[SupervisorUserLinks] WHERE SupervisorUserRef = {employeeRef}))");
                    }
                }

                if (!ShowEndedOrders)
                {
                    // A null ms_avsluttet is treated as 0, so orders with no value also count as
                    // not ended.
                    lstWhere.Add("ISNULL(o.ms_avsluttet,0) = 0");
                }

                try
                {
                    string strWhereAddExtra = null;
                    if (lstWhere != null)
                        strWhereAddExtra = string.Join(" AND ", lstWhere);


                    var smartSearch = new UniSmartSearch(uniConnection, "Ordre_Search", strWhereAddExtra);

                    string result = smartSearch.Show("c..Ordre.Kommentarer=" + search, Cursor.Position);

                    int orderNumber = 0;
                    if (int.TryParse(result, out orderNumber))
                    {
                        this.Result = orderNumber;
                        return true;
                    }
                }
                catch (Fennotor.Common.Exceptions.UserCancelledException)
                {

                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }

                return false;
            }
        }
    }
}
