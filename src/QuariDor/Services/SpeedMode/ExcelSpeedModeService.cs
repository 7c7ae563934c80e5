using System;

using Excel = Microsoft.Office.Interop.Excel;

using QuariDor.Master.Context.Frozen;
using QuariDor.Repositories.SpeedMode;
using QuariDor.Utils.Extensions;

namespace QuariDor.Services.SpeedMode;

/// <summary>
/// Reference-counted "speed mode" service. Nested calls share one capture/apply/restore,
/// and the inner Stop calls are no-ops until the outermost Stop runs.
///
/// Intended usage around any bulk / COM-heavy operation:
///   _speed.Start(ctx);
///   try { /* work */ }
///   finally { _speed.Stop(); }
///
/// Or use the Run helper:
///   _speed.Run(ctx, () => { /* work */ });
/// </summary>
public sealed partial class ExcelSpeedModeService
{
    public ExcelSpeedModeService(ISpeedModeRepository repo)
    {
        repo.IfNullThrowArgumentNullException();

        _repo = repo;
    }

    /// <summary>
    /// Only the outermost Start captures and applies settings; each Start must be matched by one
    /// Stop.
    /// </summary>
    public void Start(IFrozenContext frozenContext)
    {
        frozenContext.IfNullThrowArgumentNullException();

        var app = frozenContext.App;
        if (app == null)
        {
            throw new InvalidOperationException("Frozen context App was null.");
        }

        // Capture must run before ApplyFastSettings, otherwise the fast settings would be saved as
        // the user's originals.
        if (_depth == 0)
        {
            // Outermost entry: capture the user's original state and switch on fast settings.
            _capturedState = _repo.Capture(app);
            _repo.ApplyFastSettings(app);
            _activeApp = app;
        }
        else if (!ReferenceEquals(_activeApp, app))
        {
            // Safeguard: nested calls must target the same Excel.Application instance.
            throw new InvalidOperationException(
                "ExcelSpeedModeService cannot be nested across different Excel.Application instances."
            );
        }

        // Incremented only after every check passes, so a rejected call leaves the depth unchanged
        // and needs no Stop.
        _depth++;
    }

    public void Stop()
    {
        // An unmatched Stop is ignored so the depth never goes negative.
        if (_depth <= 0)
        {
            return;
        }

        _depth--;

        if (_depth == 0)
        {
            // Fields are cleared even if Restore throws, so the next outermost Start captures
            // afresh instead of reusing stale state.
            try
            {
                if (_activeApp != null && _capturedState != null)
                {
                    // Outermost exit: restore the exact original state.
                    _repo.Restore(_activeApp, _capturedState);
                }
            }
            finally
            {
                _activeApp = null;
                _capturedState = null;
            }
        }
    }

    /// <summary>
    /// A null work delegate returns before Start, so speed mode is never switched on for nothing.
    /// </summary>
    public void Run(IFrozenContext frozenContext, Action? work)
    {
        if (work == null)
        {
            return;
        }

        Start(frozenContext);

        try
        {
            work();
        }
        finally
        {
            Stop();
        }
    }

    private readonly ISpeedModeRepository _repo;
    private int _depth;
    private Excel.Application? _activeApp;
    private ExcelSpeedModeState? _capturedState;
}
