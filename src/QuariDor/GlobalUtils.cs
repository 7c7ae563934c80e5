/*
 * Maps Excel's active window to a window context. Both methods read ActiveWindow from the add-in's
 * Application and throw InvalidOperationException when no window is active. They release the COM
 * window object in finally, whether they return or throw. GetWindowContextForCurrentAppWindow
 * passes the window handle and the Application to the registry, which returns the context for that
 * handle, so callers all over the add-in reach per-window state through it.
 */
using System;
using QuariDor.Master.Context.Window;
using QuariDor.Master.Context;
using QuariDor.Services.DI;
using QuariDor.Utils;

namespace QuariDor
{
    partial class GlobalUtils
    {
        /// <summary>
        /// This field is set once by the static constructor and read by
        /// GetWindowContextForCurrentAppWindow.
        /// </summary>
        private static readonly MasterWindowContextRegistry _masterWindowContextRegistry;

        /// <summary>
        /// The registry is resolved once, when the type is first touched, so DIServiceProvider must
        /// already be configured by then; the add-in calls Configure as it loads, before any window
        /// handler can reach this class.
        /// </summary>
        static GlobalUtils()
        {
            _masterWindowContextRegistry = DIServiceProvider.GetService<MasterWindowContextRegistry>();
        }
        public static int GetHwndFromGlobal()
        {
            // The variable is declared null outside the try so that finally can release it even
            // when reading ActiveWindow throws.
            Microsoft.Office.Interop.Excel.Window? activeWindow = null;

            try
            {
                var app = Globals.ThisAddIn.Application;
                activeWindow = app.ActiveWindow;

                if (activeWindow == null)
                    throw new InvalidOperationException("Excel does not currently have an active window.");

                return activeWindow.Hwnd;
            }
            finally
            {
                // Hwnd has already been copied into the int return value, so releasing the window
                // here does not affect what the caller gets.
                Com.FinalRelease(ref activeWindow);
            }
        }

        public static IWindowContext GetWindowContextForCurrentAppWindow()
        {
            // Only activeWindow is released in finally. The app object is passed on to the
            // registry and not released here.
            Microsoft.Office.Interop.Excel.Application? app = null;
            Microsoft.Office.Interop.Excel.Window? activeWindow = null;

            try
            {
                app = Globals.ThisAddIn.Application;
                activeWindow = app.ActiveWindow;

                if (activeWindow == null)
                    throw new InvalidOperationException("Excel does not currently have an active window.");

                int handle = activeWindow.Hwnd;

                return _masterWindowContextRegistry
                    .InitGetWindowContextIfNotExistent(handle, app);
            }
            finally
            {
                Com.FinalRelease(ref activeWindow);
            }
        }
    }
}
