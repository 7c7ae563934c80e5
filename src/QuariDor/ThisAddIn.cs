using System;
using System.Windows.Forms;
using Microsoft.Office.Tools.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using QuariDor.UIHosts;
using Microsoft.Extensions.DependencyInjection;
using QuariDor.Services.Persistence.Ribbon;
using QuariDor.Services.DI;
using QuariDor.Services;
using QuariDor.Logging.Adapters.File;
using QuariDor.Master.Context;
using QuariDor.UI.ViewModels.XamlHost;

namespace QuariDor
{
    public partial class ThisAddIn
    {
        private MasterWindowContextRegistry _masterWindowContextRegistry = default!;
        private IDiagnosticsService _diagnosticsService = default!;
        private ActionPaneController _actionPaneController = default!;
        /// <summary>
        /// Office asks for this before Startup is raised, so the first request configures the services.
        /// </summary>
        protected override object? RequestComAddInAutomationService()
        {
            if (_actionPaneController == null)
            {
                DIServiceProvider.Configure(ConfigureServices);
                _actionPaneController = DIServiceProvider.GetService<ActionPaneController>();
            }

            return _actionPaneController;
        }

        private static void ConfigureServices(IServiceCollection services)
        {
            services.AddSingleton<IDiagnosticsService, FileDiagnosticsService>();
            services.AddSingleton(typeof(ILogger<>), typeof(FileLogger<>));
            services.AddSingleton<ActionPaneController>();
        }

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            // The order matters: services must be configured before anything is resolved,
            // including GlobalUtils' static constructor, which runs on the first window
            // activation. When Office has asked for the automation object, that configured them.
            if (_actionPaneController == null)
                DIServiceProvider.Configure(ConfigureServices);

            _masterWindowContextRegistry = DIServiceProvider.GetService<MasterWindowContextRegistry>();

            // Lifecycle events are hooked before WindowActivate is subscribed, so the registry is
            // listening before the first restore runs.
            _masterWindowContextRegistry.SubscribeWorkbookLifecycle(this.Application);

            _diagnosticsService = DIServiceProvider.GetService<IDiagnosticsService>();
            _diagnosticsService.Info("ThisAddIn", "Diagnostics subscriber initialized successfully.");
            _diagnosticsService.Info(nameof(ThisAddIn), "QuariDor Excel add-in started successfully.");

            // On every window switch the hidden bands stored for that workbook sheet are
            // reapplied, so the ribbon toggles and row visibility follow the active window.
            Globals.ThisAddIn.Application.WindowActivate += Application_WindowActivate;

            // Initialize ActionPane singleton before Ribbon configures it
            _actionPaneController = DIServiceProvider.GetService<ActionPaneController>();
            Globals.Ribbons.GetRibbon<Ribbon.JudgmentRibbon>()._ribbonPersistence = DIServiceProvider.GetService<IRibbonPersistenceService>();
        }

        private void Application_WindowActivate(Microsoft.Office.Interop.Excel.Workbook Wb, Microsoft.Office.Interop.Excel.Window Wn)
        {
            // The restore runs first and resolves the window context itself, so the second call
            // only makes sure a context exists for this window.
            RestoreQuariDorStateForCurrentVersion();
            GlobalUtils.GetWindowContextForCurrentAppWindow();
        }

        private void RestoreQuariDorStateForCurrentVersion()
        {
            Ribbon.JudgmentRibbon? ribbon = Globals.Ribbons.GetRibbon<Ribbon.JudgmentRibbon>();

            // A missing ribbon is treated as a hard failure here, and the exception comes out of
            // the WindowActivate handler.
            if (ribbon == null)
                throw new Exception("Judgment ribbon instance could not be resolved.");

            // This swallows its own exceptions, so a failed restore leaves the sheet as it was and
            // does not stop the activation.
            ribbon.RehydrateHiddenBandsForCurrentSheet();
        }

        // Subscribed to in the designer-generated InternalStartup().
        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            // The logger is resolved at shutdown, so this relies on the service provider still
            // being usable when the add-in unloads.
            var logger = DIServiceProvider.GetService<ILogger<ThisAddIn>>();
            logger.Info("JudgmentBands", "QuariDor Excel add-in unloaded");
        }

        #region VSTO generated code

        /// <summary>
        /// Method required for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InternalStartup()
        {
            Startup += new EventHandler<EventArgs>(ThisAddIn_Startup);
            Shutdown += new EventHandler<EventArgs>(ThisAddIn_Shutdown);
        }

        #endregion
    }
}
