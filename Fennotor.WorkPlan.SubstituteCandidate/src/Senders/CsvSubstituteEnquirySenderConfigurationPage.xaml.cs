using static Fennotor.WorkPlan.SubstituteCandidate.Senders.CsvSubstituteEnquirySender;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fennotor.WorkPlan.SubstituteCandidate.Senders
{
    /// <summary>
    /// Interaction logic for CsvSubstituteEnquirySenderConfiguationPage.xaml
    /// Die Configurationspage für den CsvStellvertreteranfrageProvider
    /// </summary>
    public partial class CsvSubstituteEnquirySenderConfigurationPage : UserControl
    {
        public CsvSubstituteEnquirySenderConfigurationPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Event um den Ordner auszuwählen, in den die CSV-Dateien exportiert werden sollen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BrowseFolderButton_Click(object sender, RoutedEventArgs e)
        {
            // vm is null when the DataContext is not a ConfigurationPageViewModel; reading
            // ExportPath then throws, and the catch shows that message.
            ConfigurationPageViewModel vm = DataContext as ConfigurationPageViewModel;
            try
            {
                String result = vm.ExportPath;
                System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    result = fbd.SelectedPath;
                }
                vm.ExportPath = result;
            }
            catch (Exception exc)
            {
                MessageBox.Show("BrowserFolderButton_Click \n" + exc.Message);
            }
        }
    }
}
