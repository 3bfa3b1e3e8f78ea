/*
 * Code-behind for a search panel that routes the search, new, save, load and delete commands, plus
 * result activation by Enter or double-click, to SearchViewModel. The view model is not injected.
 * It is taken from DataContext whenever that changes, so the handlers need a SearchViewModel to be
 * set first. Before a search runs, any pending grid edit is committed through
 * GridUtil.EnsureEndEdit, and the search is skipped when that fails. Saving asks the injected
 * prompt for a name, and the list of saved searches is reloaded after saving or deleting.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fennotor.WorkPlan.GridUtils;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Services.Search;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Xceed.Wpf.DataGrid;
using static Fennotor.WorkPlan.UserInterfaces.Main.ViewModels.SearchViewModel;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for SearchView.xaml
    /// </summary>
    public partial class SearchView : UserControl
    {
        /// <summary>
        /// Cached by UserControl_DataContextChanged; null while DataContext is not a
        /// SearchViewModel.
        /// </summary>
        private SearchViewModel viewModel;

        private ISaveSearchPrompt saveSearchPrompt;

        public SearchView(ISaveSearchPrompt saveSearchPrompt)
        {
            this.saveSearchPrompt = saveSearchPrompt;

            InitializeComponent();
        }

        private void SearchCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A false result means the edit could not be committed, so the search does not run
            // with stale criteria.
            if (!GridUtil.EnsureEndEdit())
            {
                return;
            }

            this.viewModel.Search();
        }

        private void NewSearchCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.viewModel.Clear();
        }

        private void SaveSearchCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // SearchName is read only after PromptSaveSearch returns true.
            var p = this.saveSearchPrompt;
            if (p.PromptSaveSearch())
            {
                this.viewModel.SaveSearch(p.SearchName);
            }

            // The saved-search list is reloaded even when the prompt was declined.
            this.viewModel.LoadSavedSearches();
        }

        private void LoadSearchCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter supplied by the command source is expected to be a
            // SavedSearch.
            var search = e.Parameter as SavedSearch;
            this.viewModel.LoadSearch(search.Name);
        }

        private void DeleteSearchCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var search = e.Parameter as SavedSearch;
            this.viewModel.DeleteSearch(search.Name);
            // Reloading after the delete removes the deleted entry from the list.
            this.viewModel.LoadSavedSearches();
        }

        private void DeleteSearchCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is enabled only for a SavedSearch parameter; for example, a null parameter
            // disables it.
            e.CanExecute = e.Parameter is SavedSearch;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The as-cast stores null for any other DataContext type.
            this.viewModel = e.NewValue as SearchViewModel;
        }

        private void SearchResultRow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Return activates the row; e.Handled is not set, so other handlers still see the
            // key.
            if (e.Key == Key.Return)
            {
                var row = sender as DataRow;
                var result = row.DataContext as SearchResult;
                this.viewModel.ActivateResult(result);
            }
        }

        private void SearchResultRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var result = (sender as DataRow).DataContext as SearchResult;
            this.viewModel.ActivateResult(result);
        }

        /// <summary>
        /// Enter in the criteria grid commits the pending edit before searching so the typed value
        /// is included; as with the search command, a value the grid refuses skips the search.
        /// </summary>
        private void DataGridControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Here, the grid that raised the key event is the one passed to EnsureEndEdit.
                if (!GridUtil.EnsureEndEdit(sender as DataGridControl))
                {
                    return;
                }
                this.viewModel.Search();
            }

        }
    }
}
