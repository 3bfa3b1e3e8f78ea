using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fennotor.Common.Utils;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.Services.Search;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// The search panel: criteria of the window's group mode, their results, and the user's saved
    /// searches (stored per group mode). Activating a result selects it in the window.
    /// </summary>
    public class SearchViewModel : ViewModelBase
    {
        private const string GSCategory = "WorkPlan_Search";

        private readonly ISearchService searchService;
        private readonly ISelection selection;
        private readonly IGSettingsRepository gsettings;

        private ObservableCollection<SearchCriteria> criteria;
        private ObservableCollection<SearchResult> results;
        private ObservableCollection<SavedSearch> savedSearches;

        public ObservableCollection<SearchCriteria> Criteria
        {
            get { return criteria; }
            private set { Set(ref criteria, value); }
        }

        public ObservableCollection<SearchResult> Results
        {
            get { return results; }
            private set { Set(ref results, value); }
        }

        public ObservableCollection<SavedSearch> SavedSearches
        {
            get { return savedSearches; }
            private set { Set(ref savedSearches, value); }
        }

        public SearchViewModel(ISearchService searchService, ISelection selection, IGSettingsRepository gsettings)
        {
            this.searchService = searchService;
            this.selection = selection;
            this.gsettings = gsettings;

            Clear();
            LoadSavedSearches();
        }

        private string SavedSearchesName => "SavedSearches_" + selection.GroupMode;

        public void Search()
        {
            Results = new ObservableCollection<SearchResult>(searchService.Search(Criteria).ToList());
        }

        /// <summary>
        /// Back to the default criteria, with no results.
        /// </summary>
        public void Clear()
        {
            Criteria = new ObservableCollection<SearchCriteria>(searchService.GetAvailableCriteria());
            Results = new ObservableCollection<SearchResult>();
        }

        /// <summary>
        /// A saved search of the same name is replaced.
        /// </summary>
        public void SaveSearch(string name)
        {
            var searches = ReadSavedSearches().Where(s => s.Name != name).ToList();
            searches.Add(new SavedSearch { Name = name, Criteria = Criteria.ToList() });
            gsettings.Set(GSCategory, SavedSearchesName, searches.ToXmlString());
        }

        public void LoadSavedSearches()
        {
            SavedSearches = new ObservableCollection<SavedSearch>(ReadSavedSearches());
        }

        /// <summary>
        /// Puts the saved comparisons and texts into the current criteria and searches. Criteria
        /// the search did not hold keep their defaults.
        /// </summary>
        public void LoadSearch(string name)
        {
            var search = ReadSavedSearches().FirstOrDefault(s => s.Name == name);
            if (search == null)
                return;

            var loaded = searchService.GetAvailableCriteria().ToList();
            foreach (var criterion in loaded)
            {
                var saved = search.Criteria.FirstOrDefault(c => c.Name == criterion.Name);
                if (saved != null)
                {
                    criterion.ComparisonMethod = saved.ComparisonMethod;
                    criterion.SearchText = saved.SearchText;
                }
            }

            Criteria = new ObservableCollection<SearchCriteria>(loaded);
            Search();
        }

        public void DeleteSearch(string name)
        {
            gsettings.Set(GSCategory, SavedSearchesName, ReadSavedSearches().Where(s => s.Name != name).ToList().ToXmlString());
        }

        /// <summary>
        /// Shows the found order or employee in the window, on the selected date.
        /// </summary>
        public void ActivateResult(SearchResult result)
        {
            selection.SetSelection(new SelectionParameters(selection.ActiveSelection) { GroupRef = result.Id });
        }

        private List<SavedSearch> ReadSavedSearches()
        {
            return gsettings.Get(GSCategory, SavedSearchesName).FromXmlString<List<SavedSearch>>() ?? new List<SavedSearch>();
        }

        public class SavedSearch
        {
            public string Name { get; set; }
            public List<SearchCriteria> Criteria { get; set; }
        }
    }
}
