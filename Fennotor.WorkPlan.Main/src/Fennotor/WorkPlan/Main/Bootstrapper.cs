/*
 * Builds the dependency-injection setup that each window uses, adding Simple Injector
 * registrations to the shared base bootstrapper for data access, user connections, search,
 * notifications and detail tabs. The static constructor runs each module's registrator once,
 * before any instance exists. RegisterServices registers one Selection for the whole container,
 * built from the current GroupMode, so callers set GroupMode before anything is resolved.
 * Initialize then reads the stored language and publishes it to the shared strings.
 */
using System.Linq;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Import;
using Fennotor.WorkPlan.UniInterop;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.WorkAssignment.UI;
using SimpleInjector;
using Fennotor.Interop.UniV3.UserConnections;
using Fennotor.WorkPlan.Budget;
using Fennotor.WorkPlan.Budget.Services;
using Fennotor.WorkPlan.Budget.Validation;
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.Import.GUI;
using Fennotor.WorkPlan.Main.CoreServices;
using Fennotor.WorkPlan.Startup;
using Fennotor.WorkPlan.Strings;
using Fennotor.WorkPlan.UserInterfaces.Main;
using Fennotor.WorkPlan.UserInterfaces.Main.Forms;
using Fennotor.WorkPlan.UserInterfaces.Main.Services;
using Fennotor.WorkPlan.UserInterfaces.Main.Services.Search;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Fennotor.WorkPlan.UserInterfaces.Main.Views;

namespace Fennotor.WorkPlan.Main
{
    public class Bootstrapper : Fennotor.WorkPlan.Bootstrapper.Bootstrapper
    {
        private const string LanguageSettingsCategory = "WorkPlanV2";
        private const string LanguageSettingsName = "Language";

        private readonly WorkPlanStartupInfo startupInfo;

        /// <summary>
        /// RootViewManager sets this for window bootstrappers; the launcher leaves it null, and
        /// then no IRootViewManager singleton is registered.
        /// </summary>
        public IRootViewManager RootManager
        { get; set; }

        static Bootstrapper()
        {
            Data.Main.ServiceRegistrator.Initialize();
            UserInterfaces.Main.ServiceRegistrator.Initialize();

            Import.ServiceRegistrator.Initialize();
            Import.GUI.ServiceRegistrator.Initialize();

            Fennotor.WorkPlan.WorkAssignment.UI.ServiceRegistrator.Initialize();
        }

        public Bootstrapper(WorkPlanStartupInfo startupInfo)
            : base(startupInfo)
        {
            this.startupInfo = startupInfo;
        }
        
        private void RegisterDetailTabs(Container container)
        {

            // Every exported class that implements IDetailTabViewModel in its assembly joins the
            // collection, so a new tab view model is picked up here; it still needs a Register
            // call below, or no tab is built for it.
            var detailTabs =
                typeof(IDetailTabViewModel).Assembly.GetExportedTypes()
                .Where(type => type.IsClass)
                .Where(type => typeof(IDetailTabViewModel).IsAssignableFrom(type));

            container.RegisterCollection<IDetailTabViewModel>(detailTabs);
            // Every IValidator<> implementation in the budget assembly is registered as an
            // open-generic collection.
            container.RegisterCollection(typeof(IValidator<>), new[] { typeof(BudgetService).Assembly });

            // The source keeps the container so it can resolve each view later, when tab items are
            // created.
            var tabItemSource = new DetailTabItemSource(container);
            tabItemSource.Register<RowDetailsViewModel, RowDetailsView>();
            tabItemSource.Register<UserNotificationsViewModel, UserNotificationsView>();
            tabItemSource.Register<BudgetDetailsTabViewModel, BudgetDetailsTabView>();
            tabItemSource.Register<RuleDetailsTabViewModel, RuleDetailsTabView>();
            tabItemSource.Register<ChangeLogViewModel, ChangeLogView>();
            tabItemSource.Register<EmployeeKeyFiguresViewModel, EmployeeKeyFiguresView>();

            container.RegisterSingleton<IDetailTabItemSource>(tabItemSource);
        }

        protected override void RegisterServices(Container container)
        {
            base.RegisterServices(container);

            if (RootManager != null)
                container.RegisterSingleton(RootManager);
            
            container.RegisterSingleton<IWorkPlanDbSource, WorkPlanDbSource>();
            container.RegisterSingleton<IFactory<IUniClientConnection>, UniClientConnectionFactory>();
            container.RegisterSingleton<IUniUSFactory, UniUSFactory>();
            container.RegisterSingleton<IGSettingsRepository, UniGSettingsRepository>();

            // Row sources, the message box service, the row finalizer and the search types are
            // transient, so each resolve gets a new instance; the others are shared within this
            // container.
            container.Register<IWeekViewRowSource, WeekViewRowSource>();
            container.Register<IDetailViewRowSource, DetailViewRowSource>();
            container.RegisterSingleton<IRefreshRequester, RefreshRequester>();
            container.RegisterSingleton<IShutdownObserver, ShutdownObserver>();
            container.RegisterSingleton<IUserNotifier, UserNotifier>();
            container.Register<IMessageBoxService, WpfMessageBoxService>();
            container.Register<IWorkPlanRowFinalizer, TimeregWorkPlanRowFinalizer>();

            container.Register<ISearchService, SearchService>();
            container.Register<ISaveSearchPrompt, SaveSearchForm>();

            this.RegisterDetailTabs(container);

            // The GroupMode value is copied into the Selection here, so a later change to the
            // property does not affect the registered selection.
            var selection = new Selection(this.GroupMode);

            container.RegisterSingleton<ISelection>(selection);
        }
        protected override void Initialize(Container container)
        {
            base.Initialize(container);

            // This runs after base initialization, so the settings repository registered above can
            // be resolved.
            var settingsRepository = container.GetInstance<IGSettingsRepository>();
            var languageName = settingsRepository.Get(LanguageSettingsCategory, LanguageSettingsName);
            
            // A missing or empty stored language falls back to "norwegian".
            if (string.IsNullOrEmpty(languageName))
                languageName = "norwegian";

            SharedStrings.LanguageName = languageName;
        }
    }
}
