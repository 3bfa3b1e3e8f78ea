/*
 * Builds and owns the SimpleInjector container for the application: a static constructor runs
 * one-time process setup, and the container itself is built lazily on first use through Get or
 * InjectStatic. Building it registers the core services from the startup connection data first. It
 * then registers each entry listed by ServiceImplementations, adds open-generic fallbacks for
 * factories, and finally calls the Initialize hook. ErrorLogger and UserActionLogger must be set
 * before that first use, because they are read only while registering. Dispose releases the
 * container together with the disposable singletons it created.
 */
using System;
using System.Linq;
using Fennotor.Connections;
using Fennotor.Connections.Extensions;
using Fennotor.Connections.Sql.Databases;
using Fennotor.Connections.Uni;
using Fennotor.Connections.Uni.Extensions;
using Fennotor.WorkPlan.Connections;
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Data.EFModels.UniC;
using Fennotor.WorkPlan.Data.EFModels.UniT;
using Fennotor.WorkPlan.DefaultValues;
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.Main;
using Fennotor.WorkPlan.Main.CoreServices;
using Fennotor.WorkPlan.Main.Factories;
using Fennotor.WorkPlan.Security;
using Fennotor.WorkPlan.Startup;
using Fennotor.WorkPlan.Strings;
using Fennotor.WorkPlan.UI.Interfaces;
using SimpleInjector;

namespace Fennotor.WorkPlan.Bootstrapper
{
    public class Bootstrapper : IDisposable
    {
        private readonly WorkPlanStartupInfo startupInfo;
        /// <summary>
        /// Stays null until the Container property is first read; Dispose relies on that to tell
        /// whether anything was built.
        /// </summary>
        private Container container;

        public GroupMode GroupMode { get; set; }
        public IErrorLogger ErrorLogger { get; set; }
        public IUserActionLogger UserActionLogger { get; set; }

        /// <summary>
        /// Builds the container on first access, so construction cost falls on the first Get or
        /// InjectStatic rather than on the constructor.
        /// </summary>
        private Container Container
        {
            get
            {
                if (container == null)
                    container = CreateContainer();
                return container;
            }
            set { container = value; }
        }

        /// <summary>
        /// Runs once per process, before the first Bootstrapper is created, so the registrators,
        /// shared converters, validation rules and licenses are in place before any container is
        /// built or any view is shown.
        /// </summary>
        static Bootstrapper()
        {   // Ensure all services are registered
            Data.ServiceRegistrator.Initialize();
            UI.ServiceRegistrator.Initialize();
            Budget.ServiceRegistrator.Initialize();

            Converters.SharedConverters.InitializeStatic();
            Validation.SharedValidationRules.InitializeStatic();
            Completion.SharedCompletionSources.InitializeStatic();

            XceedDataGridLicense.Install();
            XceedToolkitLicense.Install();

            // Makes every WPF element default its Language to the current culture instead of WPF's
            // en-US default, so bindings format dates and numbers by the user's locale; metadata
            // can be overridden only once per type, which the static constructor ensures.
            System.Windows.FrameworkElement.LanguageProperty.OverrideMetadata(typeof(System.Windows.FrameworkElement), new System.Windows.FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.Name)));
        }

        /// <summary>
        /// Only stores the startup info; nothing is registered until the container is first needed.
        /// </summary>
        public Bootstrapper(WorkPlanStartupInfo startupInfo)
        {
            this.startupInfo = startupInfo;
        }

        /// <summary>
        /// Virtual, so a subclass can add or change core registrations; it runs before the
        /// ServiceImplementations loop, and SimpleInjector by default rejects a second registration
        /// of a service type already registered here.
        /// </summary>
        protected virtual void RegisterServices(Container container)
        {
            container.RegisterSingleton<IInstanceResolver, InstanceResolver>();

            // Init connection stuff   
            var startupConnectionInfo = startupInfo.Connection;
           
            // Copies the startup connection fields into the info object that is both registered as
            // IUniConnectionInfo and used to create the Uni connection factory.
            var uniConnectionInfo = new UniConnectionInfo()
            {
                DataSource = startupConnectionInfo.DataSource,
                UserId = startupConnectionInfo.UserId,
                Password = startupConnectionInfo.Password,
                ClientNo = startupConnectionInfo.ClientNo,
                ClientYear = startupConnectionInfo.ClientYear,
                UniUserId = startupConnectionInfo.UniUserId,
                ModuleId = startupConnectionInfo.ModuleId
            };

            container.RegisterSingleton<IWorkPlanStartupInfoProvider>(new WorkPlanStartupInfoProvider(startupInfo));            

            container.RegisterSingleton<IFennotorUniConnectionFactory>(uniConnectionInfo.CreateUniConnectionFactory());
            container.RegisterSingleton<IUniConnectionInfo>(uniConnectionInfo);
            container.RegisterSingleton<IConnectionFactory, ConnectionFactory>();
            // Explicit factories for these closed types; the conditional IFactory<> registration
            // in CreateContainer covers only types not handled here.
            container.RegisterSingleton<IFactory<UniCDbContext>, UniCDbContextFactory>();
            container.RegisterSingleton<IFactory<UniTDbContext>, UniTDbContextFactory>();
            container.RegisterSingleton<IFactory<IDatabaseUpdater>, DatabaseUpdaterFactory>();
            container.RegisterSingleton<IFactory<IDatabaseDowngrader>, DatabaseDowngraderFactory>();
            container.RegisterSingleton<ISettingsRepository, DbSettingsRepository>();
            container.RegisterSingleton<IUniLoginInfo, UniLoginInfo>();
            container.RegisterSingleton<IUniAccessInfo, UniAccessInfo>();
            container.RegisterSingleton<IUserLocks, UserLocks>();
            container.RegisterSingleton<IDefaultValueProvider, DefaultValueProvider>();
            container.RegisterSingleton<IAccessProvider, AccessProvider>();
            container.RegisterSingleton<IStringProvider, SharedStringProvider>();
            container.RegisterSingleton<IErrorHandler, ErrorHandler>();

            // A logger assigned through the property before the container is built wins; otherwise
            // the MSLog table logger is used, and assigning the property later has no effect.
            if (ErrorLogger == null)
                container.RegisterSingleton<IErrorLogger, MSLogErrorLogger>();
            else
                container.RegisterSingleton<IErrorLogger>(this.ErrorLogger);

            if (UserActionLogger == null)
                container.RegisterSingleton<IUserActionLogger, MSLogUserActionLogger>();
            else
                container.RegisterSingleton<IUserActionLogger>(this.UserActionLogger);
        }

        private Container CreateContainer()
        {
            Container container = new Container();
            // Lets singletons depend on shorter-lived services without SimpleInjector reporting a
            // lifestyle mismatch on verification or first resolve.
            container.Options.SuppressLifestyleMismatchVerification = true;

            RegisterServices(container);

            var toRegister = ServiceImplementations.GetRegistrations();
            foreach (var serviceRegistrationInfo in toRegister)
                container.Register(serviceRegistrationInfo.Interface, serviceRegistrationInfo.Implementation, ToLifestyle(serviceRegistrationInfo.Lifetime));

            // Entries registered as a collection are resolved together as IEnumerable<Interface>.
            foreach (var collection in ServiceImplementations.GetCollectionRegistrations().GroupBy(r => r.Interface))
                container.RegisterCollection(collection.Key, collection.Select(r => ToLifestyle(r.Lifetime).CreateRegistration(r.Implementation, container)));

            // Acts as a fallback: c.Handled is true when an unconditional registration such as
            // IFactory<UniCDbContext> already serves the requested type, so Factory<T> is used
            // only for every other IFactory<T>.
            container.RegisterConditional(typeof(IFactory<>), typeof(Factory<>), Lifestyle.Singleton, c => !c.Handled);
            container.RegisterConditional(typeof(IViewFactory<>), typeof(ViewFactory<>), SimpleInjector.Lifestyle.Singleton, c => !c.Handled);

            // Runs after all registrations and before the first resolve, while the container still
            // accepts registrations; SimpleInjector locks it once an instance has been resolved.
            Initialize(container);

            return container;
        }

        /// <summary>
        /// Any value other than Singleton maps to Transient, so an unrecognised lifetime yields a
        /// new instance on each resolve.
        /// </summary>
        private static Lifestyle ToLifestyle(ServiceRegistrationLifetime lifetime)
        {
            return lifetime == ServiceRegistrationLifetime.Singleton ? Lifestyle.Singleton : Lifestyle.Transient;
        }

        protected virtual void Initialize(Container container)
        {
        }

        /// <summary>
        /// Triggers the container build on its first call; throws if T is neither registered nor
        /// creatable by the container.
        /// </summary>
        public T Get<T>() where T : class
        {
            return Container.GetInstance<T>();
        }

        /// <summary>
        /// Publishes the resolver through a static so code created outside the container can still
        /// resolve services; InstanceResolver receives the Container itself, which SimpleInjector
        /// injects without a registration.
        /// </summary>
        public void InjectStatic()
        {
            Injection.Injection.InstanceResolver = Container.GetInstance<IInstanceResolver>();
        }

        /// <summary>
        /// Disposes the container, if it was built, and with it the singletons it created.
        /// </summary>
        public void Dispose()
        {
            // Uses the field, not the Container property, so disposing never builds a container
            // only to throw it away.
            container?.Dispose();
        }
    }
}
