using System.Windows.Controls;

namespace Fennotor.WorkPlan.SubstituteCandidate.Senders
{
    /// <summary>
    /// Page for the CSV sender's settings; the sender sets its DataContext to the settings view
    /// model.
    /// </summary>
    public partial class CsvSubstituteEnquirySenderConfigurationPage : UserControl
    {
    }
}
