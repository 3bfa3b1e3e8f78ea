/*
 * Lets the user pick a project dimension through the Uni "ComSearch_Dimensjon" smart search and
 * stores its number in Result. No filter clauses are ever added, so the joined extra filter is
 * always empty. The connection from the factory is scoped around the dialog, and only an integer
 * result sets Result and returns true. A user cancel returns false silently, while any other
 * exception is shown in a message box and also returns false.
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
    public class UniProjectSearchView : IProjectSearchView
    {
        private readonly IFactory<IUniClientConnection> uniClientConnectionFactory;

        public int Result { get; private set; }

        public UniProjectSearchView(IFactory<IUniClientConnection> uniClientConnectionFactory)
        {
            this.uniClientConnectionFactory = uniClientConnectionFactory;
        }

        public bool Search(string search)
        {
            var lstWhere = new System.Collections.Generic.List<string>();

            try
            {
                string strWhereAddExtra = null;
                if (lstWhere != null)
                    strWhereAddExtra = string.Join(" AND ", lstWhere);

                IUniClientConnection uniConnection = uniClientConnectionFactory.Create();

                using (new ScopedUniClientConnection(uniConnection))
                {
                    var smartSearch = new UniSmartSearch(uniConnection, "ComSearch_Dimensjon", strWhereAddExtra);

                    string result = smartSearch.Show("y..Dimensjon.Navn=" + search, Cursor.Position);

                    int dimensionNumber = 0;
                    // The dialog result is a string, so empty or non-numeric text returns false
                    // and leaves Result as it was.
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
                MessageBox.Show(e.Message);
            }

            return false;
        }
    }
}
