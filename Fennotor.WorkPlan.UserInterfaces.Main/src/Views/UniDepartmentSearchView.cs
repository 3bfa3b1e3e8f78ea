/*
 * Lets the user pick a department dimension through the Uni "ComSearch_Dimensjon2" smart-search
 * dialog and keeps the chosen number in Result. Search builds SQL filter clauses from the user's
 * locks and joins them with " AND ". It then creates a connection from the factory and holds it in
 * a ScopedUniClientConnection while the dialog runs. The dialog's text result is parsed as an
 * integer, and only a numeric result sets Result and returns true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Fennotor.Common.Utils;
using Fennotor.Interop.UniV3.SearchGUI;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UniInterop;
using Fennotor.Interop.UniV3.UserConnections;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public class UniDepartmentSearchView : IDepartmentSearchView
    {
        private readonly IFactory<Fennotor.Interop.UniV3.UserConnections.IUniClientConnection> uniClientConnectionFactory;

        private ISettingsRepository settings;

        Data.IUserLocks userLocks;

        public int Result { get; private set; }

        public UniDepartmentSearchView(IFactory<IUniClientConnection> uniClientConnectionFactory, ISettingsRepository settings, Data.IUserLocks userLocks)
        {
            this.uniClientConnectionFactory = uniClientConnectionFactory;
            this.settings = settings;
            this.userLocks = userLocks;
        }

        public bool Search(string search)
        {
            var lstWhere = new System.Collections.Generic.List<string>();

            // A Dim2 lock above zero restricts the dialog to that department, e.g. Dim2 = 12 adds
            // "DimTall = 12", while 0 or less adds no clause and the joined filter is empty.
            if (this.userLocks.Dim2 > 0)
            {
                lstWhere.Add("DimTall = " + this.userLocks.Dim2);
            }

            try
            {
                string strWhereAddExtra = null;
                if (lstWhere != null)
                    strWhereAddExtra = string.Join(" AND ", lstWhere);

                IUniClientConnection uniConnection = uniClientConnectionFactory.Create();

                using (new ScopedUniClientConnection(uniConnection))
                {
                    var smartSearch = new UniSmartSearch(uniConnection, "ComSearch_Dimensjon2", strWhereAddExtra);

                    string result = smartSearch.Show("y..Dimensjon.Navn=" + search, Cursor.Position);

                    int dimensionNumber = 0;
                    // An empty or non-numeric result returns false and leaves Result holding its
                    // previous value.
                    if (int.TryParse(result, out dimensionNumber))
                    {
                        this.Result = dimensionNumber;
                        return true;
                    }
                }
            }
            catch (Fennotor.Common.Exceptions.UserCancelledException)
            {

            }
            catch (Exception e)
            {
                // Any other failure, including creating the connection, is shown in a message box
                // and reported as false; a user cancel ends silently with false.
                MessageBox.Show(e.Message);
            }
            
            return false;
        }
    }
}
