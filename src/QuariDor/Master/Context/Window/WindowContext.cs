/*
 * Holds the state of one Excel window that the pane and the commands share: one
 * HiddenBandsRibbonState owned by the window, and three events raised through the Fire methods.
 * CaptureFrozenContext builds a new FrozenContext from the application's active workbook, sheet
 * and selection at that moment. It passes this same ribbon state object rather than a copy, so
 * toggles changed later can be seen through earlier snapshots. Raising an event with no
 * subscribers does nothing, because of the null-conditional invoke.
 */
using System;
using QuariDor.Domain.EventArgs;
using QuariDor.Master.Context.Frozen;
using QuariDor.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;

namespace QuariDor.Master.Context.Window
{
    /// <summary>
    /// The live state of one Excel window: its ribbon toggles and the events the pane listens to.
    /// </summary>
    public interface IWindowContext
    {
        event EventHandler LicenseRegisterRequested;
        event EventHandler JudgementAppliedToColumns;
        event EventHandler<VisibilityToggleEvent> VisibilityChanged;

        HiddenBandsRibbonState HiddenRibbonState { get; }

        /// <summary>
        /// Takes a snapshot of the active workbook, sheet and selection as they are now.
        /// </summary>
        IFrozenContext CaptureFrozenContext();

        void FireLicenseRegisterRequested();
        void FireJudgementAppliedToColumns();
        void FireVisibilityChanged(bool isVisible);
    }

    public sealed class WindowContext : IWindowContext
    {
        private readonly Excel.Application _app;

        public WindowContext(Excel.Application app)
        {
            _app = app;
        }

        public event EventHandler LicenseRegisterRequested;
        public event EventHandler JudgementAppliedToColumns;
        public event EventHandler<VisibilityToggleEvent> VisibilityChanged;

        /// <summary>
        /// Created once with the context and never replaced, so every snapshot and subscriber works
        /// on the same toggle state.
        /// </summary>
        public HiddenBandsRibbonState HiddenRibbonState { get; } = new HiddenBandsRibbonState();

        public IFrozenContext CaptureFrozenContext()
        {
            return new FrozenContext(_app, HiddenRibbonState);
        }

        public void FireLicenseRegisterRequested()
        {
            LicenseRegisterRequested?.Invoke(this, EventArgs.Empty);
        }

        public void FireJudgementAppliedToColumns()
        {
            JudgementAppliedToColumns?.Invoke(this, EventArgs.Empty);
        }

        public void FireVisibilityChanged(bool isVisible)
        {
            // The pane reads this flag as e.IsVisible and refreshes its trial line only when it is
            // true.
            VisibilityChanged?.Invoke(this, new VisibilityToggleEvent(isVisible));
        }
    }
}
