/*
 * A wizard window for finding substitute candidates and sending them an enquiry. Page changes
 * drive the view model. Leaving the results page commits grid edits. Moving forward from sender
 * selection creates the sender. Arriving at the results page moving forward loads the available
 * substitutes and builds the search text. On Finish, the sender's configuration is checked when
 * the sender supports validation, and then Send runs. Window placement and grid settings are
 * stored as separate XML strings under GSCategory. They are loaded on Loaded and saved on Closed.
 */
using System.Windows;
using System.Windows.Controls;
using Fennotor.Common.Utils;
using Fennotor.Common.Utils.WPF;
using System;
using static Fennotor.WorkPlan.Controls.Wizzard;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Fennotor.WorkPlan.SubstituteCandidate;
using Fennotor.WorkPlan.UI.Extensions;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for SubstituteCandidateView.xaml
    /// </summary>
    public partial class SubstituteCandidateView : Window, ISubstituteCandidateView
    {
        /// <summary>
        /// Used with the keys "WindowPreferences" and "GridSettings"; load and save must use the
        /// same names.
        /// </summary>
        private const string GSCategory = "WorkPlanSubstituteCandidateView";

        SubstituteCandidateViewModel viewModel;
        IGSettingsRepository gsettings;

        public SubstituteCandidateView(SubstituteCandidateViewModel viewModel,IGSettingsRepository gsettings)
        {
            this.viewModel = viewModel;
            this.gsettings = gsettings;
            DataContext = this.viewModel;
            InitializeComponent();           
        }

        public bool ShowView()
        {
            return this.ShowDialog() ?? false;
        }

        private void Wizzard_OnBeforePageChanged(object sender, BeforePageChangedEventArgs e)
        {
            if (e.OldPage.Ref == "ResultsPage") {
                // The pending edit is committed in either direction, so edited values reach the
                // bound items before the page changes.
                SubstituteGrid.EndEdit();
            }

            if (e.OldPage.Ref == "SenderSelectionPage") {
                // Only forward navigation creates the sender; going back from the sender page
                // leaves it unchanged.
                if (e.Direction == NavigateDirection.Next) { 
                    this.viewModel.CreateSender();
                }
            }
        }

        private void Wizzard_OnPageChanged(object sender, PageChangedEventArgs e)
        {
            if (e.NewPage.Ref=="ResultsPage") {
                // Returning to the results page by going back does not reload, so the existing
                // list and its edits are kept.
                if (e.Direction == NavigateDirection.Next) { 
                    this.viewModel.LoadAvailableSubstitutes();
                    this.viewModel.ConstructSearchText();
                }
            }
        }

        private void Wizzard_OnFinish(object sender, FinishEventArgs e)
        {
            ISubstituteEnquirySenderConfiguartionUI validatableConfiguartionUI = this.viewModel.Sender as ISubstituteEnquirySenderConfiguartionUI;
            // A sender that does not implement the configuration interface is sent without
            // validation.
            if (validatableConfiguartionUI != null && !validatableConfiguartionUI.IsConfigurationValid)
            {
                MessageBox.Show("Configuration is not valid");
                // Cancelling keeps the wizard on the finish page so the configuration can be
                // corrected, and Send is not called.
                e.Cancel = true;
                return;
            }

            this.viewModel.Send();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowPreferences windowPrefs = this.gsettings.Get(GSCategory, "WindowPreferences").FromXmlString<WindowPreferences>();
            // A null result keeps the window's default placement.
            if (windowPrefs != null)
            {
                windowPrefs.Apply(this);
            }

            LoadGridSettings();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Placement is captured from the window as it is when it closes.
            WindowPreferences windowPrefs = new WindowPreferences(this);
            this.gsettings.Set(GSCategory, "WindowPreferences", windowPrefs.ToXmlString());
            
            SaveGridSettings();
        }

        private void SaveGridSettings()
        {            
            this.gsettings.Set(GSCategory, "GridSettings", SubstituteGrid.GetUserSettings().ToXmlString());
        }

        private void LoadGridSettings()
        {
            string gridSettingsXml = this.gsettings.Get(GSCategory, "GridSettings");
            // A missing string or a null deserialization result leaves the grid at its defaults.
            if (gridSettingsXml != null)
            {
                var settings = gridSettingsXml.FromXmlString<Xceed.Wpf.DataGrid.Settings.SettingsRepository>();
                if (settings != null)
                {
                    SubstituteGrid.LoadUserSettings(settings);
                }
            }
        }

        private void ToggleSelectionButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.viewModel.ToggleSelectedCandidates();
        }

        private void Wizzard_OnClose(object sender, EventArgs e)
        {
            // Closing the hosting window raises Window_Closed, which saves the placement and grid
            // settings.
            Close();
        }
    }
}
