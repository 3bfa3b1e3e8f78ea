/*
 * Opens a Uni smart-search popup so the user can pick an activity, and stores the chosen numeric
 * id in Result. Each call creates its own client connection and holds it open through
 * ScopedUniClientConnection for the duration of the popup. The filter can restrict results to
 * activities without a budget type, and the initial filter preselects by the passed search text.
 * The method returns true only when the popup yields an integer. A user cancel returns false
 * silently, and any other exception is shown in a message box before returning false.
 */
using System;
using System.Collections.Generic;
using Fennotor.Common.Exceptions;
using Fennotor.Interop.UniV3.SearchGUI;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using System.Windows.Forms;
using Fennotor.Interop.UniV3.UserConnections;
using Fennotor.WorkPlan.UniInterop;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public class UniHourActivitySearchView : IHourActivitySearchView, IView
    {
        private readonly IFactory<IUniClientConnection> uniClientConnectionFactory;

        public int Result { get; private set; }

        public UniHourActivitySearchView(IFactory<IUniClientConnection> uniClientConnectionFactory)
        {
            this.uniClientConnectionFactory = uniClientConnectionFactory;
        }

        #region IView Members

        public bool Search(string search)
        {
            var components = new List<string>();
            // With ShowOnlyWithoutBudgetType set, the filter becomes "BudgetType < 1"; without it,
            // the list is empty and string.Join yields an empty string.
            if (ShowOnlyWithoutBudgetType)
            {
                components.Add("BudgetType < 1");
            }

            try
            {
                string filter = null;
                if (components != null)
                    filter = string.Join(" AND ", components);
         
                var uniClient = uniClientConnectionFactory.Create();
                using (new ScopedUniClientConnection(uniClient))
                {
                    UniSmartSearch smartSearch = new UniSmartSearch(uniClient, "TimAutoRegActivitySearch", filter);
                    // The search text is appended unchanged; for example, "42" gives
                    // "ActivityID=42".
                    var initialFilter = "ActivityID=" + search;

                    // The popup opens at the current mouse position.
                    var result = smartSearch.Show(initialFilter, Cursor.Position);
                    int res;
                    // A non-numeric result, such as an empty string, returns false and leaves
                    // Result unchanged.
                    if (Int32.TryParse(result, out res))
                    {
                        this.Result = res;
                        return true;
                    }
                }
            }
            catch (UserCancelledException)
            {

            }
            catch (Exception err)
            {
                // The error text is shown, and the method then returns false.
                MessageBox.Show(err.Message);
            }

            return false;
        }

        #endregion

        public bool ShowOnlyWithoutBudgetType { get; set; }
    }
}
