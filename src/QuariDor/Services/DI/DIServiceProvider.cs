/*
 * Holds one process-wide Microsoft dependency-injection container for the add-in and hands out its
 * services through static calls. Callers may add their own registrations with Configure, and then
 * Build or the first GetService call runs Initialize. Initialize adds the fixed set of
 * repositories, services, orchestrators, commands and licensing types, then builds the provider.
 * Once the provider exists, Configure is refused and later Build and GetService calls reuse it.
 * Any Configure registrations must therefore happen before the first Build or GetService call, or
 * they throw.
 */
using QuariDor.Commands.ApplyJudgement;
using QuariDor.Commands.Delete;
using QuariDor.Commands.Delete.All;
using QuariDor.Commands.Hide;
using QuariDor.Commands.Refresh;
using QuariDor.Commands.Show;
using QuariDor.Dtos.Mappers.Excel;
using QuariDor.Dtos.Mappers.Json;
using QuariDor.Licensing;
using QuariDor.Licensing.Services.Checkout;
using QuariDor.Licensing.Services.Licensing;
using QuariDor.Licensing.Services.Time;
using QuariDor.Licensing.Services.Trial;
using QuariDor.Master.Context;
using QuariDor.Orchestrators.ApplyJudgement;
using QuariDor.Orchestrators.Delete;
using QuariDor.Orchestrators.HideRows;
using QuariDor.Orchestrators.Refresh;
using QuariDor.Orchestrators.ShowAllRows;
using QuariDor.Repositories.Column;
using QuariDor.Repositories.Column.Formatter;
using QuariDor.Repositories.HeaderRepository;
using QuariDor.Repositories.Persistence;
using QuariDor.Repositories.Persistence.Ribbon;
using QuariDor.Repositories.PeVolitility;
using QuariDor.Repositories.SpeedMode;
using QuariDor.Repositories.SpeedMode.Lite;
using QuariDor.Repositories.RowVisibility;
using QuariDor.Repositories.Trial;
using QuariDor.Services.Judgement;
using QuariDor.Services.Persistence;
using QuariDor.Services.Persistence.Ribbon;
using QuariDor.Services.PeVolitility;
using QuariDor.Services.Refresh;
using QuariDor.Services.RowHider;
using QuariDor.Services.SheetHeaders;
using QuariDor.Services.SpeedMode;
using QuariDor.Services.StatusBarNotification;
using QuariDor.Utils.Browser;
using QuariDor.Utils.ConfigurationSettings;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace QuariDor.Services.DI
{
    public static class DIServiceProvider
    {
        /// <summary>
        /// Stays null until Initialize runs. Being non-null is the only signal that closes
        /// Configure and turns Build into a no-op.
        /// </summary>
        private static IServiceProvider _serviceProvider;
        /// <summary>
        /// Configure and Initialize both write to this one collection. Entries from Configure sit
        /// ahead of Initialize's, so for a service type registered in both places, single-instance
        /// resolution returns Initialize's mapping, because the last registration wins.
        /// </summary>
        private static readonly ServiceCollection _serviceCollection = new ServiceCollection();

        public static void Configure(Action<IServiceCollection> configure)
        {
            // After the build, new registrations would never reach the provider, so this fails
            // loudly instead of ignoring them.
            if (_serviceProvider != null)
            {
                throw new InvalidOperationException("Service provider has already been built. Configure services before calling GetService<T>().");
            }

            // The callback receives the shared collection itself, so whatever it adds is kept for
            // the later build.
            configure(_serviceCollection);
        }

        public static void Build()
        {
            // Returning here keeps Initialize from appending a second copy of every registration
            // to the collection.
            if (_serviceProvider != null)
            {
                return;
            }

            Initialize();
        }

        private static void Initialize()
        {
            // The registry is a singleton, so every resolve shares one instance for as long as the
            // provider lives. Most types below are transient, so each resolve creates a fresh
            // instance along with its dependencies.
            _serviceCollection.AddSingleton<MasterWindowContextRegistry>();
            _serviceCollection.AddTransient<ExcelDtoMapper>();
            _serviceCollection.AddTransient<PeVolitilityDtoMapper>();
            _serviceCollection.AddTransient<IHeaderRepository, HeaderRepository>();
            _serviceCollection.AddTransient<IExcelColumnRepository, ExcelColumnRepository>();
            _serviceCollection.AddTransient<IPersistenceRepository, PersistenceRepository>();
            _serviceCollection.AddTransient<IRibbonPersistenceRepository, RibbonPersistenceRepository>();
            _serviceCollection.AddTransient<IPeVolitilityRepository, PeVolitilityRepository>();
            // Any consumer of the speed-mode repository interface, including
            // ExcelSpeedModeService, receives the lite implementation.
            _serviceCollection.AddTransient<ISpeedModeRepository, LiteExcelSpeedModeRepository>();
            _serviceCollection.AddTransient<ExcelSpeedModeService>();
            _serviceCollection.AddTransient<IPersistenceService, PersistenceService>();
            _serviceCollection.AddTransient<ISheetHeaderService, SheetHeaderService>();
            _serviceCollection.AddTransient<IExcelColumnFormatterRepository, ExcelColumnFormatterRepository>();
            _serviceCollection.AddTransient<IJudgementService, JudgementService>();
            _serviceCollection.AddTransient<IStatusBarNotificationService, StatusBarNotificationService>();
            _serviceCollection.AddTransient<IRefreshBandsService, RefreshBandsService>();
            _serviceCollection.AddTransient<IRibbonPersistenceService, RibbonPersistenceService>();
            _serviceCollection.AddTransient<IPeVolitilityService, PeVolitilityService>();
            _serviceCollection.AddTransient<ILicensingService, LicensingService>();
            _serviceCollection.AddTransient<IRowVisibilityRepository, RowVisibilityRepository>();
            _serviceCollection.AddTransient<IJudgementRowHiderService, JudgementRowHiderService>();
            _serviceCollection.AddTransient<IShowAllRowsOrchestrator, ShowAllRowsOrchestrator>();
            _serviceCollection.AddTransient<IHideBandsOrchestrator, HideBandsOrchestrator>();
            _serviceCollection.AddTransient<IRefreshOrchestrator, RefreshOrchestrator>();
            _serviceCollection.AddTransient<IApplyJudgementOrchestrator, ApplyJudgementOrchestrator>();
            _serviceCollection.AddTransient<IDeleteOrchestrator, DeleteOrchestrator>();
            _serviceCollection.AddTransient<IWindowsRegistryRepository, WindowsRegistryRepository>();
            _serviceCollection.AddTransient<ITrialService, TrialService>();
            _serviceCollection.AddTransient<IDateTimeProvider, SystemDateTimeProvider>();
            _serviceCollection.AddTransient<ICheckoutService, CheckoutService>();
            _serviceCollection.AddTransient<IBrowserLauncher, BrowserLauncher>();
            _serviceCollection.AddTransient<IApplyJudgementCommand, ApplyJudgementCommand>();
            _serviceCollection.AddTransient<IHideBandsCommand, HideBandsCommand>();
            _serviceCollection.AddTransient<IRefreshCommand, RefreshCommand>();
            _serviceCollection.AddTransient<IShowAllRowsCommand, ShowAllRowsCommand>();
            _serviceCollection.AddTransient<IDeleteJudgementCommand, DeleteJudgementCommand>();
            _serviceCollection.AddTransient<IDeleteAllJudgementsCommand, DeleteAllJudgementsCommand>();
            // The licensing manager and the production configuration settings are singletons.
            // Their state is shared by every transient that depends on them.
            _serviceCollection.AddSingleton<ILicensingManager, LicensingManager>();
            _serviceCollection.AddSingleton<IConfigurationSettings, ProdConfigurationSettings>();
            // The provider takes a snapshot of the registrations at this moment. From here on,
            // Configure throws.
            _serviceProvider = _serviceCollection.BuildServiceProvider();
        }

        public static T GetService<T>()
        {
            // Lazy path: the first request builds the container, even if Build was never called.
            if (_serviceProvider == null)
            {
                Initialize();
            }

            // GetRequiredService throws InvalidOperationException when T is not registered, rather
            // than returning null.
            return _serviceProvider.GetRequiredService<T>();
        }
    }
}
