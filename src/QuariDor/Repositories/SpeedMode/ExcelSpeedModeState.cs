/*
 * Immutable snapshot of Excel's screen updating, event and alert flags, taken by Capture and
 * handed back to Restore.
 */
namespace QuariDor.Repositories.SpeedMode
{
    public sealed class ExcelSpeedModeState
    {
        public bool ScreenUpdating { get; }
        public bool EnableEvents { get; }
        public bool DisplayAlerts { get; }

        public ExcelSpeedModeState(bool screenUpdating, bool enableEvents, bool displayAlerts)
        {
            ScreenUpdating = screenUpdating;
            EnableEvents = enableEvents;
            DisplayAlerts = displayAlerts;
        }
    }
}
