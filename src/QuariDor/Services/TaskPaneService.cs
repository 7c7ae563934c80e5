/*
 * Keeps one Office custom task pane titled "Judgment" for each application window, keyed by the
 * window handle from GlobalUtils.GetHwndFromGlobal. Showing and toggling first call EnsureCreated,
 * which builds a QuariDorTaskPaneHost around a MainQuariDorPane, adds it to the add-in's
 * CustomTaskPanes and stores it hidden. Each visibility change goes to the current window's pane,
 * then is reported through that window's context with FireVisibilityChanged. The context registry
 * is resolved once from DIServiceProvider in the constructor. Hiding never creates a pane.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QuariDor.Master.Context;
using QuariDor.Services.DI;
using QuariDor.UI.StandardWidgets.MainPane;
using QuariDor.UIHosts;
using QuariDor.Utils;

namespace QuariDor.Services
{
    public sealed class TaskPaneService
    {
        /// <summary>
        /// Panes by window handle; nothing in this class removes an entry.
        /// </summary>
        private readonly Dictionary<int, Microsoft.Office.Tools.CustomTaskPane> _customTaskPanes;
        private readonly MasterWindowContextRegistry _masterWindowContextRegistry;

        public TaskPaneService()
        {
            _customTaskPanes = new Dictionary<int, Microsoft.Office.Tools.CustomTaskPane>();
            _masterWindowContextRegistry = DIServiceProvider.GetService<MasterWindowContextRegistry>();
        }
        public void ToggleJudgmentPane()
        {
            EnsureCreated();


            var windowContext = _masterWindowContextRegistry.Get(GlobalUtils.GetHwndFromGlobal());

           
            // A hidden pane is shown, a visible one hidden.
            if (!GetCustomTaskPaneForCurrentWindow().Visible)
                ShowJudgmentPane();
            else
                HideJudgmentPane();

        }
        public void ShowJudgmentPane()
        {
            // SendEscape swallows any exception from SendKeys, so showing continues regardless.
            SendEscape();
            EnsureCreated();

            var windowContext = _masterWindowContextRegistry.Get(GlobalUtils.GetHwndFromGlobal());

            GetCustomTaskPaneForCurrentWindow().Visible = true;
            // With no registered context for this handle, the pane still shows but no event fires.
            windowContext?.FireVisibilityChanged(true);
        }
        public void HideJudgmentPane()
        {
            var windowContext = GlobalUtils.GetWindowContextForCurrentAppWindow();
            var currentCustomTaskPane = GetCustomTaskPaneForCurrentWindow();

            // Without a context or a stored pane for this window, nothing changes and no event
            // fires.
            if (windowContext == null || currentCustomTaskPane == null)
                return;

            currentCustomTaskPane.Visible = false;
            windowContext.FireVisibilityChanged(false);
        }

        public void ShowJudgmentPaneIfHidden()
        {
            EnsureCreated();
            var currentCustomTaskPane = GetCustomTaskPaneForCurrentWindow();
            if (currentCustomTaskPane == null)
                return;

            // Unlike ToggleJudgmentPane, an already visible pane is left as is.
            if (currentCustomTaskPane.Visible)
                return;

            ShowJudgmentPane();
        }
        private void EnsureCreated()
        {
            var windowContext = GlobalUtils.GetWindowContextForCurrentAppWindow();
            var currentCustomTaskPane = GetCustomTaskPaneForCurrentWindow();
            // Returns early only when both a context and a stored pane exist; otherwise a new pane
            // is built.
            if (windowContext != null && currentCustomTaskPane != null)
                return;

            var host = new QuariDorTaskPaneHost(new MainQuariDorPane(windowContext));

            var ctp = Globals.ThisAddIn.CustomTaskPanes.Add(host, "Judgment");
            // Keyed by the current handle so later lookups from this window find this pane.
            _customTaskPanes.Add(GlobalUtils.GetHwndFromGlobal(), ctp);
            ctp.Width = 420;
            ctp.DockPosition = Microsoft.Office.Core.MsoCTPDockPosition.msoCTPDockPositionRight;
            ctp.DockPositionRestrict =
                Microsoft.Office.Core.MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoChange;
            // Created hidden; the show paths set Visible afterwards.
            ctp.Visible = false;
        }
        private void SendEscape()
        {
            var app = Globals.ThisAddIn.Application;
            try { app.SendKeys("{ESC}"); }
            catch { /* ignore */ }
        }
        public Microsoft.Office.Tools.CustomTaskPane GetCustomTaskPaneForCurrentWindow()
        {
            // Null when no pane was stored for the current window handle.
            if (!_customTaskPanes.TryGetValue(GlobalUtils.GetHwndFromGlobal(), out var ctp))
                return null;

            return ctp;
        }
    }
}
