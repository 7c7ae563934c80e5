/*
 * Shows messages in the status bar of the context's Excel application and hands the bar back to
 * Excel by assigning false. The timed variant shows a message, waits asynchronously (4000 ms by
 * default) and then releases the bar. Any other message shown during that wait is cleared as well.
 */
using System.Threading.Tasks;

using QuariDor.Master.Context.Frozen;
using QuariDor.Utils.Extensions;

namespace QuariDor.Services.StatusBarNotification;

public class StatusBarNotificationService : IStatusBarNotificationService
{
    public void DisplayNotification(IFrozenContext frozenContext, string message)
    {
        frozenContext.IfNullThrowArgumentNullException();
        frozenContext.App.StatusBar = message;
    }

    public async Task DisplayNotificationAndReleaseAfter(
        IFrozenContext frozenContext,
        string message,
        int milliseconds = 4000
    )
    {
        frozenContext.IfNullThrowArgumentNullException();

        DisplayNotification(frozenContext, message);

        await Task.Delay(milliseconds);
        ReleaseControl(frozenContext);
    }

    public void ReleaseControl(IFrozenContext frozenContext)
    {
        frozenContext.IfNullThrowArgumentNullException();
        frozenContext.App.StatusBar = false;
    }
}
