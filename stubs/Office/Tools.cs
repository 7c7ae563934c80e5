// Stand-in for the VSTO runtime (Microsoft.Office.Tools, .Tools.Excel, .Tools.Ribbon): the add-in's
// base class, its task panes and the ribbon collection, wired to the stand-in host in ExcelHost.cs.
using System;
using System.Windows.Forms;
using Microsoft.Office.Core;
using OfficeStandIn;

namespace Microsoft.Office.Tools
{
    public abstract class AddInBase
    {
        private readonly Excel.ApplicationFactory _factory;

        protected AddInBase(Excel.ApplicationFactory factory)
        {
            _factory = factory;
        }

        public event EventHandler<EventArgs> Startup;
        public event EventHandler<EventArgs> Shutdown;

        protected virtual void Initialize()
        {
        }

        protected virtual object RequestComAddInAutomationService() => null;

        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() => null;

        /// <summary>
        /// The host's "Application" or "CustomTaskPanes".
        /// </summary>
        protected T GetHostItem<T>(string name) => (T)_factory.Host.GetHostItem(name);

        internal void HostInitialize() => Initialize();

        internal IRibbonExtensibility HostCreateRibbon() => CreateRibbonExtensibilityObject();

        internal object HostRequestAutomation() => RequestComAddInAutomationService();

        internal void RaiseStartup() => Startup?.Invoke(this, EventArgs.Empty);

        internal void RaiseShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);
    }

    public class CustomTaskPaneCollection
    {
        /// <summary>
        /// The control and title are ignored, and the pane is neither kept in the collection nor
        /// shown, unlike VSTO, where Add creates a task pane that hosts the control under that
        /// title and adds it to the collection.
        /// </summary>
        public CustomTaskPane Add(UserControl control, string title) => new CustomTaskPane();
    }

    public class CustomTaskPane
    {
        public bool Visible { get; set; }
        public int Width { get; set; }
        public MsoCTPDockPosition DockPosition { get; set; }
        public MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }
    }
}

namespace Microsoft.Office.Tools.Excel
{
    public class ApplicationFactory
    {
        internal ApplicationFactory(ExcelHost host) => Host = host;

        internal ExcelHost Host { get; }

        public Ribbon.RibbonFactory GetRibbonFactory() => new Ribbon.RibbonFactory(Host);
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public class RibbonFactory
    {
        internal RibbonFactory(ExcelHost host) => Host = host;

        internal ExcelHost Host { get; }
    }

    public abstract class RibbonCollectionBase
    {
        private readonly RibbonFactory _factory;

        protected RibbonCollectionBase(RibbonFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// The ribbon object that the host obtained from the add-in, when it is a T.
        /// </summary>
        public T GetRibbon<T>() where T : class => _factory.Host.RibbonObject as T;
    }
}
