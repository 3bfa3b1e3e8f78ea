/*
 * Presents a fixed list of work-plan settings for editing, reads their stored text values through
 * a settings repository and writes back only the ones marked as changed. The view model builds the
 * list once in its constructor, looks up a display name, help text and category label for each
 * setting through a string provider, then loads the stored values. Each setting tracks edits with
 * its own IsChanged flag. Subclasses turn the edited Value into the text that Save stores for
 * booleans, integers and decimals.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.Common.Utils.WPF;


namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
	public class WorkPlanSettingsViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Settings are read in Load and written in Save, each keyed by its Name.
		/// </summary>
		private readonly ISettingsRepository settingsRepository;
		private readonly IStringProvider strings;

		private WorkPlanSetting[] settings;
		public WorkPlanSetting[] Settings
		{
			get { return settings; }
			set
			{
				// Arrays compare by reference here, so assigning a new array with the same
				// contents still raises PropertyChanged.
				if (Equals(settings, value)) return;
				settings = value;
				OnPropertyChanged();
			}
		}
		public ComboBoxItem[] EndDateCalculationMethods { get; }

		private WorkPlanSetting selectedSetting;
		public WorkPlanSetting SelectedSetting
		{
			get { return selectedSetting; }
			set
			{
				if (Equals(selectedSetting, value)) return;
				selectedSetting = value;
				// HelpTitle and HelpInformation are computed from the selected setting, so they
				// are raised together with it; otherwise the help panel would show the previous
				// selection.
				OnPropertyChanged(nameof(HelpTitle));
				OnPropertyChanged(nameof(HelpInformation));
				OnPropertyChanged();
			}
		}

		public string HelpTitle => SelectedSetting?.Description;
		/// <summary>
		/// With no selection, or with a setting whose InfoText lookup returned null, the fixed
		/// fallback text is shown.
		/// </summary>
		public string HelpInformation => SelectedSetting?.InfoText ?? "Ingen hjelpeinformasjon tilgjengelig.";

		private ICommand loadCommand;
		public ICommand LoadCommand
		{
			get { return loadCommand; }
			// The setter is private, so only the constructor assigns the command.
			private set
			{
				if (Equals(loadCommand, value)) return;
				loadCommand = value;
				OnPropertyChanged();
			}
		}

		private ICommand saveCommand;
		public ICommand SaveCommand
		{
			get { return saveCommand; }
			private set
			{
				if (Equals(saveCommand, value)) return;
				saveCommand = value;
				OnPropertyChanged();
			}
		}


		public WorkPlanSettingsViewModel
			(
				ISettingsRepository settingsRepository,
				IStringProvider strings
			)
		{
			this.settingsRepository = settingsRepository;
			this.strings = strings;

			// Name is both the repository key and the base of the string lookups below. Category
			// starts as a key suffix and is replaced by translated text in the loop. An
			// initializer ValueType overrides the one a subclass constructor sets, e.g. Integer
			// becomes HourActivity.
			Settings = new WorkPlanSetting[]
			{
				new BooleanWorkPlanSetting { Name = "workplan.enabled", Category = "activation" }, 
				new BooleanWorkPlanSetting { Name = "workplan.lock_employee_to_department", Category = "access" }, 
				new BooleanWorkPlanSetting { Name = "workplan.autoshow_import_gui", Category = "main" },
				new IntWorkPlanSetting { Name = "workplan.default_houractivity", Category = "main", ValueType = WorkPlanSettingType.HourActivity },
				new IntWorkPlanSetting { Name = "workplan.decimals_in_amount", Category = "main", ValueType = WorkPlanSettingType.Integer },
				new DecimalWorkPlanSetting { Name = "workplan.month_factor", Category = "calculation", ValueType = WorkPlanSettingType.Decimal },
				new DecimalWorkPlanSetting { Name = "workplan.hours_per_month", Category = "calculation", ValueType = WorkPlanSettingType.Decimal },
				new BooleanWorkPlanSetting { Name = "workplan.dim2_from_employee", Category = "main" },
				new BooleanWorkPlanSetting { Name = "workplan.require_order_seller_link", Category = "access" },
				new BooleanWorkPlanSetting { Name = "workplan.launch_synctray_on_startup", Category = "main" },
				new WorkPlanSetting { Name = "workplan.schedule.timeline_day_start_time", Category = "schedule", ValueType = WorkPlanSettingType.Time },
				new WorkPlanSetting { Name = "workplan.schedule.timeline_day_end_time", Category = "schedule", ValueType = WorkPlanSettingType.Time },
				new BooleanWorkPlanSetting { Name = "workplan.budget.enabled", Category = "budget" },
				new BooleanWorkPlanSetting { Name = "workplan.budget.allow_exceed", Category = "budget" },
				new IntWorkPlanSetting { Name = "workplan.invoice_transactions.default_invoice_houractivity", Category = "invoice_transactions", ValueType = WorkPlanSettingType.HourActivity },
				new IntWorkPlanSetting { Name = "workplan.invoice_transactions.default_payroll_houractivity", Category = "invoice_transactions", ValueType = WorkPlanSettingType.HourActivity },
				new IntWorkPlanSetting { Name = "workplan.invoice_transactions.default_invoice_employee", Category = "invoice_transactions", ValueType = WorkPlanSettingType.Employee },
				new BooleanWorkPlanSetting { Name = "workplan.suggest_dim5_from_employee", Category = "main" },
				new BooleanWorkPlanSetting { Name = "workplan.allow_finalizing_orderless_rows", Category = "main" },
				new IntWorkPlanSetting { Name = "workplan.rule.default_length_years", Category = "main" },
				new IntWorkPlanSetting { Name = "workplan.rule.default_enddate_calculation_method", Category = "main", ValueType = WorkPlanSettingType.EndDateCalculationMethod },
				new BooleanWorkPlanSetting { Name = "workplan.suggest_reference_from_order_requisition", Category = "main" },
				new BooleanWorkPlanSetting { Name = "workplan.invoice_transactions.suggest_invoiceprice_from_houractivity_article", Category = "invoice_transactions" },
				new BooleanWorkPlanSetting { Name = "workplan.enable_supervisor_access_inheritance", Category = "access" },
				new BooleanWorkPlanSetting { Name = "workplan.prevent_multiple_day_invoiceable_single", Category = "main" },
				new BooleanWorkPlanSetting { Name = "workplan.enable_order_houractivity_inclusion", Category = "access" },
			};

			// This must run after the strings field is assigned. Each assignment here, like the
			// Name and ValueType assignments above, also sets IsChanged on the setting.
			foreach (var setting in Settings)
			{
				// When no text exists, the raw Name is shown instead, e.g. "workplan.enabled".
				setting.Description = this.strings.GetOrDefault($"workplan.settings.settings.{setting.Name}.description", setting.Name);
				setting.InfoText = this.strings.GetOrDefault($"workplan.settings.settings.{setting.Name}.info_text", null);
				// Unlike the two lookups above, this uses Get with no fallback value, so each
				// category key is expected to have a text.
				setting.Category = this.strings.Get($"workplan.settings.categories.{setting.Category}");
			}

			// The item values 0 and 1 are the integers that IntWorkPlanSetting.DbValue would write
			// as "0" or "1" if a selected item's Value is assigned to the setting.
			EndDateCalculationMethods = new ComboBoxItem[]
			{
				new ComboBoxItem(0, this.strings.Get("workplan.settings.end_date_calculation_methods.december_31")),
				new ComboBoxItem(1, this.strings.Get("workplan.settings.end_date_calculation_methods.first_sunday_of_new_year")),
			};

			// Both commands can always execute. The parameter is ignored.
			LoadCommand = new DelegateCommand(o => Load(), o => true);
			SaveCommand = new DelegateCommand(o => Save(), o => true);

			// Load runs last, so Settings and all lookups are already in place.
			Load();
		}


		// Methods
		public void Load()
		{
			foreach (var setting in Settings)
			{
				var dbValue = settingsRepository.Get(setting.Name);
				// A missing stored value becomes an empty string, so Value is a string after
				// loading. Each subclass then turns "" into an empty DbValue.
				if (dbValue == null) dbValue = string.Empty;

				setting.Value = dbValue;
			}

			// This is called once, after every value is assigned, because each assignment above
			// may have set IsChanged.
			Settings.AcceptChanges();
		}

		public void Save()
		{
			var changedSettings = Settings.GetChanges();

			// Only settings returned by GetChanges are written. Unchanged ones cause no repository
			// call.
			foreach (var setting in changedSettings)
			{
				// The flag is cleared only after Set returns, so if Set throws, that setting and
				// the ones after it stay marked as changed.
				settingsRepository.Set(setting.Name, setting.DbValue);

				// Nullstill endring
				setting.IsChanged = false;
			}
		}

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}


		// # Subclasser


		public class ComboBoxItem : INotifyPropertyChanged
		{
			private int value;
			public int Value
			{
				get { return value; }
				set
				{
					if (this.value == value) return;
					this.value = value;
					OnPropertyChanged();
				}
			}

			private string description;
			public string Description
			{
				get { return description; }
				set
				{
					if (string.Equals(description, value, StringComparison.Ordinal)) return;
					description = value;
					OnPropertyChanged();
				}
			}

			public ComboBoxItem(int value, string description)
			{
				Value = value;
				Description = description;
			}

			[field: NonSerialized]
			public event PropertyChangedEventHandler PropertyChanged;

			public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public class WorkPlanSetting : IIsChanged, INotifyPropertyChanged
		{
			private string name;
			public string Name
			{
				get { return name; }
				set
				{
					if (string.Equals(name, value, StringComparison.Ordinal)) return;
					name = value;
					// Every metadata setter sets IsChanged, not only Value, so the constructor's
					// lookups also mark a setting as changed.
					IsChanged = true;
					OnPropertyChanged();
				}
			}

			private string category;
			public string Category
			{
				get { return category; }
				set
				{
					if (string.Equals(category, value, StringComparison.Ordinal)) return;
					category = value;
					IsChanged = true;
					OnPropertyChanged();
				}
			}

			private string description;
			public string Description
			{
				get { return description; }
				set
				{
					if (string.Equals(description, value, StringComparison.Ordinal)) return;
					description = value;
					IsChanged = true;
					OnPropertyChanged();
				}
			}

			private string infoText;
			public string InfoText
			{
				get { return infoText; }
				set
				{
					if (string.Equals(infoText, value, StringComparison.Ordinal)) return;
					infoText = value;
					IsChanged = true;
					OnPropertyChanged();
				}
			}


			private WorkPlanSettingType valueType;
			public WorkPlanSettingType ValueType
			{
				get { return valueType; }
				set
				{
					if (valueType == value) return;
					valueType = value;
					IsChanged = true;
					OnPropertyChanged();
				}
			}

			private object value;
			public object Value
			{
				get { return value; }
				set
				{
					// Equals compares boxed values, so replacing the string "1" with the bool
					// true, or "5" with the int 5, counts as a change.
					if (Equals(this.value, value)) return;
					this.value = value;
					IsChanged = true;
					// DbValue is derived from Value, so it is raised first to keep bindings on the
					// stored text in step.
					OnPropertyChanged(nameof(DbValue));
					OnPropertyChanged();
				}
			}

			/// <summary>
			/// The base type stores Value only when it is a string. Any other type gives null.
			/// </summary>
			public virtual string DbValue => Value as string;

			private bool isChanged;
			public bool IsChanged
			{
				get { return isChanged; }
				set
				{
					if (isChanged == value) return;
					isChanged = value;
					OnPropertyChanged();
				}
			}

			[field: NonSerialized]
			public event PropertyChangedEventHandler PropertyChanged;

			public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}


		public class BooleanWorkPlanSetting : WorkPlanSetting
		{
			public BooleanWorkPlanSetting()
			{
				ValueType = WorkPlanSettingType.Boolean;
			}

			/// <summary>
			/// Turns a bool into "1" or "0". A string Value, such as the "1" read by Load, passes
			/// through unchanged, and null gives null.
			/// </summary>
			public override string DbValue
			{
				get
				{
					var selected = false;

					if (Value is bool) selected = (bool) Value;
					else return Value as string;

					if (!selected)
						return "0";
					else
						return "1";
				}
			}
		}

		public class IntWorkPlanSetting : WorkPlanSetting
		{
			public IntWorkPlanSetting()
			{
				ValueType = WorkPlanSettingType.Integer;
			}

			/// <summary>
			/// Accepts an int or a parseable string and always writes with the invariant culture.
			/// For example, "42" gives "42", while "4.5", "" or a bool all give an empty string.
			/// </summary>
			public override string DbValue
			{
				get
				{
					int value;

					if (Value is int)
					{
						value = (int) Value;
					}
					else if (Value is string)
					{
						// The parse uses the current culture and default integer styles, so
						// surrounding whitespace is accepted.
						if (!int.TryParse(Value as string, out value))
							return string.Empty;
					}
					else
					{
						return string.Empty;
					}

					return value.ToString(CultureInfo.InvariantCulture);
				}
			}
		}

		public class DecimalWorkPlanSetting : WorkPlanSetting
		{
			public DecimalWorkPlanSetting()
			{
				ValueType = WorkPlanSettingType.Decimal;
				Value = null;
			}

			/// <summary>
			/// Parses with the invariant culture first and the current culture second, and always
			/// writes invariant: "2.50" is stored as "2.50". The invariant parse takes no group
			/// separator, so a decimal comma ("2,5") is read by the current culture. Null or
			/// unparseable values yield an empty string.
			/// </summary>
			public override string DbValue
			{
				get
				{
					if (Value == null) return string.Empty;

					decimal value;
					if (Value is decimal)
					{
						value = (decimal) Value;
					}
					else if (!decimal.TryParse(Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out value)
						&& !decimal.TryParse(Value.ToString(), out value))
					{
						return string.Empty;
					}

					return value.ToString(CultureInfo.InvariantCulture);
				}
			}
		}

		/// <summary>
		/// The members carry explicit numbers, so adding one does not shift the existing values.
		/// </summary>
		public enum WorkPlanSettingType
		{
			None = 0,
			String = 1,
			Boolean = 2,
			Integer = 3,
			Decimal = 4,
			Time = 6,
			Order = 100,
			Employee = 110,
			HourActivity = 120,
			EndDateCalculationMethod = 1000
		}
	}
}
