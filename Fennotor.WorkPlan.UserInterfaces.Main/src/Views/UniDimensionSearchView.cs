/*
 * Lets the user pick a dimension of one type through the Uni "s_Dimension_Ex" smart search and
 * stores its number in Result. The caller sets DimensionType before calling Search, and the type
 * becomes the only filter clause. The connection is scoped around the dialog, and a numeric dialog
 * result sets Result and returns true. A cancel, a non-numeric result or an error returns false.
 */
using System;

using Fennotor.Common.Utils;
using Fennotor.Interop.UniV3.UserConnections;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
  public class UniDimensionSearchView : IDimensionSearchView
  {
    private readonly IFactory<Fennotor.Interop.UniV3.UserConnections.IUniClientConnection>
      uniClientConnectionFactory;

    public int Result
    {
      get;
      private set;
    }

    public UniDimensionSearchView(
      IFactory<Interop.UniV3.UserConnections.IUniClientConnection>
        uniClientConnectionFactory)
    {
      this.uniClientConnectionFactory = uniClientConnectionFactory;

      // Unless the caller sets a type, the filter reads "DimType = 0".
      DimensionType = 0;
    }

    public bool Search(string search)
    {
      var lstWhere = new System.Collections.Generic.List<string>();
      lstWhere.Add("DimType = " + this.DimensionType);

      try
      {
        string strWhereAddExtra = string.Join(" AND ", lstWhere);

        IUniClientConnection uniConnection = uniClientConnectionFactory.Create();
        using (new WorkPlan.UniInterop.ScopedUniClientConnection(uniConnection))
        {
          var smartSearch = new Fennotor.Interop.UniV3.SearchGUI.UniSmartSearch(uniConnection
            , "s_Dimension_Ex", strWhereAddExtra);

          string result = smartSearch.Show("y..Dimensjon.Navn=" + search,
            System.Windows.Forms.Cursor.Position);

          int dimensionNumber = 0;
          if (int.TryParse(result, out dimensionNumber))
          {
            this.Result = dimensionNumber;
            return true;
          }
        }
      }
      catch(Fennotor.Common.Exceptions.UserCancelledException)
      {

      }
      catch(Exception e)
      {
        // Errors other than a user cancel are shown to the user before false is returned.
        System.Windows.Forms.MessageBox.Show(e.Message);
      }
      
      return false;
    }

    public int DimensionType
    {
      get;
      set;
    }
  }
}
