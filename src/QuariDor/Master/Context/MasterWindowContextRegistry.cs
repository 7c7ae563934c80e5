using System.Collections.Generic;
using QuariDor.Master.Context.Window;
using Excel = Microsoft.Office.Interop.Excel;

namespace QuariDor.Master.Context
{
    /// <summary>
    /// Holds one context per Excel window handle, created on first request and dropped when the
    /// window's workbook closes.
    /// </summary>
    public sealed class MasterWindowContextRegistry
    {
        private readonly Dictionary<int, IWindowContext> _contexts = new Dictionary<int, IWindowContext>();

        public IWindowContext InitGetWindowContextIfNotExistent(int hwnd, Excel.Application app)
        {
            if (!_contexts.TryGetValue(hwnd, out IWindowContext windowContext))
            {
                windowContext = new WindowContext(app);
                _contexts.Add(hwnd, windowContext);
            }

            return windowContext;
        }

        /// <summary>
        /// Returns null for a window that has no context yet.
        /// </summary>
        public IWindowContext? Get(int hwnd)
        {
            return _contexts.TryGetValue(hwnd, out IWindowContext windowContext) ? windowContext : null;
        }

        public void SubscribeWorkbookLifecycle(Excel.Application app)
        {
            app.WorkbookBeforeClose += OnWorkbookBeforeClose;
        }

        private void OnWorkbookBeforeClose(Excel.Workbook workbook, ref bool cancel)
        {
            foreach (Excel.Window window in workbook.Windows)
            {
                _contexts.Remove(window.Hwnd);
            }
        }
    }
}
