/*
 * Lets the user pick the application language from a fixed list and keeps the choice in the
 * settings repository. Each nested Language entry pairs an internal Name with a display
 * Description, and derives an image path and an image from Name. The constructor builds the list,
 * reads the stored name and selects the matching entry. SaveLanguage later writes the selected
 * entry's Name back under the same category and key.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;
using Fennotor.WorkPlan.Resources;
using Fennotor.WorkPlan.Strings;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    public class LanguageSelectViewModel : INotifyPropertyChanged
    {
        public class Language : INotifyPropertyChanged
        {
            private string _Name;
            private string _Description;

            /// <summary>
            /// The setter also raises ImagePath and Image because both are computed from Name;
            /// setting an ordinal-equal value raises nothing.
            /// </summary>
            public string Name { 
                get { return _Name; }
                set
                {
                    if (string.Equals(_Name, value, StringComparison.Ordinal)) return;
                    _Name = value;
                    OnPropertyChanged("ImagePath");
                    OnPropertyChanged("Image");
                    OnPropertyChanged("Name");
                }
            }

            public string Description
            {
                get { return _Description; }
                set
                {
                    if (string.Equals(_Description, value, StringComparison.Ordinal)) return;
                    _Description = value;
                    OnPropertyChanged("Description");
                }
            }

            /// <summary>
            /// Computed from Name on every read, e.g. Name "french" gives "Languages/french"; a
            /// null Name gives "Languages/".
            /// </summary>
            public string ImagePath { get { return "Languages/" + Name; } }

            /// <summary>
            /// Not cached: each read calls SharedImages.GetImage again with the current ImagePath.
            /// </summary>
            public BitmapSource Image { get { return SharedImages.GetImage(ImagePath); } }

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                // Copying the delegate to a local means a handler removed between the null check
                // and the call cannot turn the call into a null invocation.
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Category and key under which the constructor reads the chosen language name and
        /// SaveLanguage writes it.
        /// </summary>
        private const string LanguageSettingsCategory = "WorkPlanV2";
        private const string LanguageSettingsName = "Language";
        private readonly IGSettingsRepository gsettings;
        private Language[] _Languages;
        private Language _SelectedLanguage;

        public Language[] Languages
        {
            get { return _Languages; }
            private set
            {
                if (Equals(_Languages, value)) return;
                _Languages = value;
                OnPropertyChanged("Languages");
            }
        }

        public Language SelectedLanguage
        {
            get { return _SelectedLanguage; }
            set
            {
                if (Equals(_SelectedLanguage, value)) return;
                _SelectedLanguage = value;
                OnPropertyChanged("SelectedLanguage");
            }
        }

        public LanguageSelectViewModel(IGSettingsRepository gsettings)
        {
            this.gsettings = gsettings;

            Languages = new[]
            {
                new Language {Name = "english", Description = "English"},
                new Language {Name = "norwegian", Description = "Norsk"},
                new Language {Name = "french", Description = "Français"},
            };

            var currentLanguageName = this.gsettings.Get(LanguageSettingsCategory, LanguageSettingsName);
            // A missing or empty stored value falls back to the name in
            // SharedStrings.LanguageName.
            if (string.IsNullOrEmpty(currentLanguageName))
                currentLanguageName = SharedStrings.LanguageName;
            // Matches Name by ordinal equality; with unique names in the list, at most one entry
            // matches.
            var activeLanguage = Languages.Where(l => l.Name == currentLanguageName)
                .SingleOrDefault();
            // An unknown name, e.g. a stored "german", matches nothing, so the first entry,
            // english, is selected.
            SelectedLanguage = activeLanguage ?? Languages.First();
        }

        public void SaveLanguage()
        {
            // Stores the Name, not the Description, so the constructor can match it against
            // Language.Name on the next start.
            gsettings.Set(LanguageSettingsCategory, LanguageSettingsName, SelectedLanguage.Name);
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
