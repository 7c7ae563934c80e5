/*
 * Asks the row hider service to hide the rows of the given bands. The window entry point captures
 * a frozen context, runs the hiding inside speed mode and then posts the number of hidden rows to
 * the status bar. The chain entry point only hides and returns the count, with no speed mode or
 * message, so callers that already manage speed mode can reuse it.
 */
using QuariDor.Domain.Judgement;
using QuariDor.Domain.StatusBar;
using QuariDor.Master.Context.Frozen;
using QuariDor.Master.Context.Window;
using QuariDor.Services.RowHider;
using QuariDor.Services.StatusBarNotification;

using QuariDor.Utils.Extensions;
using System.Collections.Generic;
using QuariDor.Services.SpeedMode;

namespace QuariDor.Orchestrators.HideRows {
	public class HideBandsOrchestrator : IHideBandsOrchestrator
	{
		private readonly IJudgementRowHiderService _rowHiderService;
		private readonly ExcelSpeedModeService _speedService;
		private readonly IStatusBarNotificationService _notificationService;

		public HideBandsOrchestrator(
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

		public void HideBands(IWindowContext windowContext, HashSet<Band> bandsToHide) {
			_ = windowContext.IfNullThrowArgumentNullException();
			IFrozenContext frozenContext = windowContext.CaptureFrozenContext();

			_speedService.Start(frozenContext);
			// Declared outside the try so the count reaches the status message; the zero start
			// satisfies definite assignment.
			int hiddenRows = 0;
			try {
				hiddenRows = HideBandsAsPartOfChain(frozenContext, bandsToHide);
				}
			finally {
				// Runs even if hiding throws; the exception then propagates and the notification
				// is skipped.
				_speedService.Stop();
				}

			_notificationService.DisplayNotificationAndReleaseAfter(frozenContext, StatusBarMessages.FinishedHidingRows(hiddenRows), StatusBarMessages.DEFAULT_RELEASE_MSG_AFTER_MS);
			}
		public int HideBandsAsPartOfChain(IFrozenContext frozenContext, HashSet<Band> bandsToHide) {
			// Only the context is checked; bandsToHide is passed on unchecked.
			_ = frozenContext.IfNullThrowArgumentNullException();

			return _rowHiderService.ApplyHiddenBands(frozenContext, bandsToHide);
			}
		}
	}
