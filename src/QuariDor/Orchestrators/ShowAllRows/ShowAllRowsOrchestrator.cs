/*
 * Asks the row hider service to show all rows, wrapped in speed mode. The window entry point
 * captures a frozen context, delegates to the chain entry point and then posts a finished message
 * on the status bar. Speed mode lives inside the chain method, so chained callers such as the
 * delete-all flow get it too.
 */
using QuariDor.Services.RowHider;
using QuariDor.Master.Context.Frozen;
using QuariDor.Master.Context.Window;
using QuariDor.Utils.Extensions;
using QuariDor.Services.StatusBarNotification;
using QuariDor.Domain.StatusBar;

using QuariDor.Services.SpeedMode;

namespace QuariDor.Orchestrators.ShowAllRows {
	public class ShowAllRowsOrchestrator : IShowAllRowsOrchestrator
	{
		private readonly IJudgementRowHiderService _rowHiderService;
		private readonly IStatusBarNotificationService _notificationService;
		private readonly ExcelSpeedModeService _speedService;

		public ShowAllRowsOrchestrator(
			IJudgementRowHiderService rowHiderService,
			ExcelSpeedModeService speedService,
			IStatusBarNotificationService notificationService
			) {
			_ = rowHiderService.IfNullThrowArgumentNullException();
			_ = speedService.IfNullThrowArgumentNullException();
			_ = notificationService.IfNullThrowArgumentNullException();

			_rowHiderService = rowHiderService;
			_speedService = speedService;
			_notificationService = notificationService;
			}

		public void ShowAllRows(IWindowContext windowContext) {
			_ = windowContext.IfNullThrowArgumentNullException();
			IFrozenContext frozenContext = windowContext.CaptureFrozenContext();

			// Speed mode is started and stopped inside this call, so it is already off when the
			// status message is shown.
			ShowAllRowsAsPartOfChain(frozenContext);

			_notificationService.DisplayNotificationAndReleaseAfter(frozenContext, StatusBarMessages.FinishedShowingAllRows, StatusBarMessages.DEFAULT_RELEASE_MSG_AFTER_MS);
			}

		public void ShowAllRowsAsPartOfChain(IFrozenContext frozenContext) {
			_ = frozenContext.IfNullThrowArgumentNullException();
			// The finally block stops speed mode even if showing rows throws.
			_speedService.Start(frozenContext);
			try {
				_rowHiderService.ShowAllRows(frozenContext);
				}
			finally {
				_speedService.Stop();
				}
			}
		}
	}
