using System.Threading.Tasks;
using QuariDor.Master.Context.Frozen;

namespace QuariDor.Services.StatusBarNotification
{
    /// <summary>
    /// Provides methods for displaying status bar notifications in Excel.
    /// </summary>
    public interface IStatusBarNotificationService
    {
        /// <summary>
        /// Displays a notification in the status bar for a specified duration.
        /// </summary>
        /// <param name="frozenContext">The frozen window context containing the workbook and sheet information.</param>
        /// <param name="message">The message to display in the status bar.</param>
        void DisplayNotification(IFrozenContext frozenContext, string message);

        /// <summary>
        /// Displays a notification in the status bar and releases control after a specified duration.
        /// </summary>
        /// <param name="frozenContext">The frozen window context containing the workbook and sheet information.</param>
        /// <param name="message">The message to display in the status bar.</param>
        /// <param name="releaseAfter">The duration after which to release control of the status bar notification.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        Task DisplayNotificationAndReleaseAfter(IFrozenContext frozenContext, string message, int releaseAfter);

        /// <summary>
        /// Releases control of the status bar notification, allowing it to be disposed of properly.
        /// </summary>
        /// <param name="frozenContext">The frozen window context containing the workbook and sheet information.</param>
        void ReleaseControl(IFrozenContext frozenContext);
    }
}
