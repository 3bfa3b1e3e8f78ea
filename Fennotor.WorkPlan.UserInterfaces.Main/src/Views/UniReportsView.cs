/*
 * Opens the Uni report browser using the current connection settings.
 */
using Fennotor.Common.Utils;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
  public class UniReportsView : IUniReportsView
  {
    private readonly Fennotor.Connections.Uni.IUniConnectionInfo uniConnectionInfo;

    public UniReportsView(Fennotor.Connections.Uni.IUniConnectionInfo uniConnectionInfo)
    {
      this.uniConnectionInfo = uniConnectionInfo;
    }

    public void ShowView()
    {
      // A new report interop is built on each call, copying all seven connection fields from
      // IUniConnectionInfo at that moment, so later changes to the connection info reach the next
      // browse.
      var uniReportInterop = new UniReportInterop.ReportInterop
      {
        ConnectionInfo = new UniReportInterop.ConnectionInfo
        {
          DataSource = uniConnectionInfo.DataSource,
          UserId = uniConnectionInfo.UserId,
          Password = uniConnectionInfo.Password,
          ClientNo = uniConnectionInfo.ClientNo,
          ClientYear = uniConnectionInfo.ClientYear,
          ModuleId = uniConnectionInfo.ModuleId,
          UniUserId = uniConnectionInfo.UniUserId
        }
      };

      uniReportInterop.Browse();
    }
  }
}
