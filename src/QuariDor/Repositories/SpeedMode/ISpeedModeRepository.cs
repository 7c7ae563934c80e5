/*
 * Declares capturing Excel application settings into an ExcelSpeedModeState, applying fast
 * settings, and restoring captured state.
 */
using Microsoft.Office.Interop.Excel;

namespace QuariDor.Repositories.SpeedMode {
    public interface ISpeedModeRepository {
        ExcelSpeedModeState Capture(Application app);
        void ApplyFastSettings(Application app);
        void Restore(Application app, ExcelSpeedModeState state);
    }
}
