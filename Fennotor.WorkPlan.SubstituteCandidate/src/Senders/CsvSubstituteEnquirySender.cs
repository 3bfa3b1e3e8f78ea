/*
 * Writes substitute enquiries to a timestamped CSV file in a user-chosen folder, with options
 * edited through a WPF page bound to a nested view model. The constructor binds the page to the
 * view model and fills it from stored settings, so the page opens with the last used values. Send
 * reads the folder, file prefix and delimiter from that view model, writes the file, can open the
 * folder, and then stores the current options back. The view model raises change notifications and
 * offers a fixed list of four delimiter choices.
 */
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.SubstituteCandidate.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using CsvHelper;
using CsvHelper.Configuration;

namespace Fennotor.WorkPlan.SubstituteCandidate.Senders
{
    public class CsvSubstituteEnquirySender : ISubstituteEnquirySender, ISubstituteEnquirySenderConfiguartionUI
    {
        private const string GSettingsCategory = "WorkPlan_SubstituteEnquirySender_CSV";
        private const string GSettingExportPath = "ExportPath";
        private const string GSettingFilePrefix = "FilePrefix";
        private const string GSettingOpenFolderAfterExport = "OpenFolderAfterExport";
        private const string GSettingDelimiterOption = "DelimiterOption";
        private readonly IGSettingsRepository gsettings;

        /// <summary>
        /// Checks only that a path is entered, not that the folder exists; the page's
        /// IsExportPathInvalid checks existence as well.
        /// </summary>
        public bool IsConfigurationValid => !string.IsNullOrWhiteSpace(configuration.ExportPath);

        public UIElement ConfigurationPage { get; }

        public object Configuration => configuration;

        /// <summary>
        /// Single view model instance shared by the bound page, the Configuration property, Send
        /// and the settings load/save methods.
        /// </summary>
        private readonly ConfigurationPageViewModel configuration = new ConfigurationPageViewModel();

        public CsvSubstituteEnquirySender(CsvSubstituteEnquirySenderConfigurationPage configurationPage, IGSettingsRepository gsettings)
        {
            this.gsettings = gsettings;
            // The page's bindings target this view model, so edits on the page change the values
            // Send reads.
            configurationPage.DataContext = configuration;
            ConfigurationPage = configurationPage;

            // Runs after the DataContext is set, so the loaded values reach the page through
            // change notifications.
            LoadExportSettings();
        }

        public void Send(IEnumerable<SubstituteEnquiryModel> enquiries)
        {
            var folderPath = configuration.ExportPath;
            // Prefix, underscore, local timestamp, extension: with the default prefix at 14:05:09
            // on a given day this gives "Eksport_yyyyMMdd_140509.csv" with that date filled in, so
            // exports a second apart get separate files.
            var fileName = configuration.FileName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv";
            var filePath = Path.Combine(folderPath, fileName);

            // The delimiter string comes straight from the chosen combo item or the stored
            // setting.
            var config = new CsvHelper.Configuration.Configuration
            {
                Delimiter = configuration.DelimiterOption,
                Encoding = Encoding.UTF8
            };

            // The second argument false replaces any file of the same name. The inner CsvWriter is
            // disposed before the StreamWriter, which flushes the records to the file.
            using (var writer = new StreamWriter(filePath, false, Encoding.UTF8))
            using (var csv = new CsvWriter(writer, config))
            {
                // CsvHelper writes the records as rows with their property values as columns.
                csv.WriteRecords(enquiries);
            }

            if (configuration.OpenFolderAfterExport)
            {
                // Passes the folder path to Process.Start so the system shell opens the folder.
                Process.Start(folderPath);
            }

            // Reached only if writing succeeded; if it throws, the options used are not stored.
            SaveExportSettings();
        }

        private void SaveExportSettings()
        {
            gsettings.Set(GSettingsCategory, GSettingExportPath, configuration.ExportPath);
            gsettings.Set(GSettingsCategory, GSettingFilePrefix, configuration.FileName);
            // The flag is stored as the text "1" or "0".
            gsettings.Set(GSettingsCategory, GSettingOpenFolderAfterExport, (configuration.OpenFolderAfterExport ? 1 : 0).ToString());
            gsettings.Set(GSettingsCategory, GSettingDelimiterOption, configuration.DelimiterOption);
        }

        private void LoadExportSettings()
        {
            // Falls back to an empty path when none is stored, which leaves IsConfigurationValid
            // false until the user picks a folder.
            configuration.ExportPath = gsettings.Get(GSettingsCategory, GSettingExportPath) ?? string.Empty;
            // Default prefix when none is stored.
            configuration.FileName = gsettings.Get(GSettingsCategory, GSettingFilePrefix) ?? "Eksport";
            // Default delimiter is the semicolon, which matches one of the DelimiterChoices
            // entries.
            configuration.DelimiterOption = gsettings.Get(GSettingsCategory, GSettingDelimiterOption) ?? ";";
            configuration.OpenFolderAfterExport = gsettings.GetBool(GSettingsCategory, GSettingOpenFolderAfterExport, false);
        }

        /// <summary>
        /// Bindable state behind the configuration page; each setter returns early when the value
        /// is unchanged, so listeners get no redundant notifications.
        /// </summary>
        public class ConfigurationPageViewModel : INotifyPropertyChanged
        {
            private string fileName = string.Empty;
            private string exportPath = string.Empty;
            private bool openFolderAfterExport;
            private string delimiterOption;

            public event PropertyChangedEventHandler PropertyChanged;

            public string FileName
            {
                get => fileName;
                set
                {
                    if (string.Equals(fileName, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    fileName = value;
                    OnPropertyChanged(nameof(FileName));
                }
            }

            public string ExportPath
            {
                get => exportPath;
                set
                {
                    if (string.Equals(exportPath, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    exportPath = value;
                    // A new path also changes the computed IsExportPathInvalid, so both names are
                    // raised for the page.
                    OnPropertyChanged(nameof(IsExportPathInvalid));
                    // The setting key constant has the same text as the property name, so bindings
                    // to ExportPath are refreshed; the same holds for the keys used in the next
                    // two setters.
                    OnPropertyChanged(GSettingExportPath);
                }
            }

            public bool OpenFolderAfterExport
            {
                get => openFolderAfterExport;
                set
                {
                    if (openFolderAfterExport == value)
                    {
                        return;
                    }

                    openFolderAfterExport = value;
                    OnPropertyChanged(GSettingOpenFolderAfterExport);
                }
            }

            public string DelimiterOption
            {
                get => delimiterOption;
                set
                {
                    if (string.Equals(delimiterOption, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    delimiterOption = value;
                    OnPropertyChanged(GSettingDelimiterOption);
                }
            }

            /// <summary>
            /// True for an empty, whitespace-only or not-existing folder; it is read again each
            /// time, so the result follows the current file system.
            /// </summary>
            public bool IsExportPathInvalid => string.IsNullOrWhiteSpace(ExportPath) || !Directory.Exists(ExportPath);

            /// <summary>
            /// Fixed list of the four delimiters the page offers, each pairing a display label with
            /// the delimiter string stored in DelimiterOption.
            /// </summary>
            public ObservableCollection<DelimiterComboItem> DelimiterChoices { get; } = new ObservableCollection<DelimiterComboItem>(new[]
            {
                new DelimiterComboItem
                {
                    Description = @"Komma ( , )",
                    Delimiter = ","
                },
                new DelimiterComboItem
                {
                    Description = @"Semikolon ( ; )",
                    Delimiter = ";"
                },
                new DelimiterComboItem
                {
                    Description = @"Tab",
                    Delimiter = "\t"
                },
                new DelimiterComboItem
                {
                    Description = @"Pipe ( | )",
                    Delimiter = "|"
                }
            });

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// One combo entry: a display label and the delimiter string it stands for, both with
            /// change notification.
            /// </summary>
            public class DelimiterComboItem : INotifyPropertyChanged
            {
                private string description;
                private string delimiter;

                public event PropertyChangedEventHandler PropertyChanged;

                public string Description
                {
                    get => description;
                    set
                    {
                        if (string.Equals(description, value, StringComparison.Ordinal))
                        {
                            return;
                        }

                        description = value;
                        OnPropertyChanged(nameof(Description));
                    }
                }

                public string Delimiter
                {
                    get => delimiter;
                    set
                    {
                        if (string.Equals(delimiter, value, StringComparison.Ordinal))
                        {
                            return;
                        }

                        delimiter = value;
                        OnPropertyChanged(nameof(Delimiter));
                    }
                }

                public virtual void OnPropertyChanged(string propertyName)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
