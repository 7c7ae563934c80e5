/*
 * Puts Excel into a faster mode by turning off screen updating, events and alerts, and later puts
 * back the captured values. Callers must call Capture before ApplyFastSettings and pass that
 * snapshot to Restore afterwards. Capturing after the switch would record the fast values, and
 * Restore would then leave them off.
 */
using QuariDor.Repositories.SpeedMode;
using Microsoft.Office.Interop.Excel;
using System;

namespace QuariDor.Repositories.SpeedMode.Lite
{
    public class LiteExcelSpeedModeRepository : ISpeedModeRepository
    {
        public ExcelSpeedModeState Capture(Application app)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }

            return new ExcelSpeedModeState(
                screenUpdating: app.ScreenUpdating,
                enableEvents: app.EnableEvents,
                displayAlerts: app.DisplayAlerts);
        }

        /// <summary>
        /// Calls made through ISpeedModeRepository reach this explicit implementation. It reads the
        /// same three flags as the public Capture.
        /// </summary>
        ExcelSpeedModeState ISpeedModeRepository.Capture(Application app)
        {
            if (app == null) throw new ArgumentNullException(nameof(app));

            return new ExcelSpeedModeState(
                screenUpdating: app.ScreenUpdating,
                enableEvents: app.EnableEvents,
                displayAlerts: app.DisplayAlerts);
        }


        public void ApplyFastSettings(Application app)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }

            // Each flag is written only when it is on, so settings that are already off cause no
            // extra interop write.
            if (app.ScreenUpdating) app.ScreenUpdating = false;
            if (app.EnableEvents) app.EnableEvents = false;
            if (app.DisplayAlerts) app.DisplayAlerts = false;
        }

        public void Restore(Application app, ExcelSpeedModeState state)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }

            if (state == null)
            {
                throw new ArgumentNullException(nameof(state));
            }

            // Only the flags that differ from the snapshot are written back.
            if (app.ScreenUpdating != state.ScreenUpdating) app.ScreenUpdating = state.ScreenUpdating;
            if (app.EnableEvents != state.EnableEvents) app.EnableEvents = state.EnableEvents;
            if (app.DisplayAlerts != state.DisplayAlerts) app.DisplayAlerts = state.DisplayAlerts;
        }
    }
}
