using QuariDor.Orchestrators.HideRows;
using QuariDor.Master.Context.Frozen;
using QuariDor.Utils.Extensions;
using QuariDor.Services.Refresh;
using QuariDor.Services.StatusBarNotification;
using QuariDor.Domain.StatusBar;
using System;
using QuariDor.Services.SpeedMode;

namespace QuariDor.Orchestrators.Refresh {

	/// <summary>
	/// Invokes the procedures needed to refresh all QuariDor.
	/// </summary>
	public class RefreshOrchestrator : IRefreshOrchestrator
	{
		private readonly IHideBandsOrchestrator _hideOrchestrator;
		private readonly IRefreshBandsService _refreshBandsService;
		private readonly IStatusBarNotificationService _notificationService;
		private readonly ExcelSpeedModeService _speedService;

		/// <summary>
		/// Constructs an instance of <see cref="RefreshOrchestrator"/>
		/// </summary>
		/// <param name="hideOrchestrator"></param>
		/// <param name="refreshBandsService"></param>
		/// <param name="notificationService"></param>
		/// <param name="speedService"></param>
		/// <exception cref="ArgumentNullException"></exception>
		public RefreshOrchestrator(
			IHideBandsOrchestrator hideOrchestrator,
			IRefreshBandsService refreshBandsService,
			IStatusBarNotificationService notificationService,
			ExcelSpeedModeService speedService
			) {
			_ = hideOrchestrator.IfNullThrowArgumentNullException();
			_ = refreshBandsService.IfNullThrowArgumentNullException();
			_ = notificationService.IfNullThrowArgumentNullException();
			_ = speedService.IfNullThrowArgumentNullException();

			_hideOrchestrator = hideOrchestrator;
			_refreshBandsService = refreshBandsService;
			_notificationService = notificationService;
			_speedService = speedService;
			}

		/// <summary>
		/// Refreshes the Bands for all Judgements on the current Worksheet.
		/// </summary>
		/// <param name="frozenContext"></param>
		/// <exception cref="ArgumentNullException"></exception>
		public void RefreshAllJudgementsForCurrentWorksheet(IFrozenContext frozenContext) {
			_ = frozenContext.IfNullThrowArgumentNullException();

			// Speed mode wraps only the chained refresh, so the notification below runs after the
			// spreadsheet is back to normal.
			_speedService.Start(frozenContext);
			try {
				RefreshAllJudgementsForCurrentWorksheetAsPartOfChain(frozenContext);
				}
			finally {
				// Runs even when the refresh throws; in that case no notification is shown because
				// the exception propagates.
				_speedService.Stop();
				}

			_notificationService.DisplayNotificationAndReleaseAfter(frozenContext, StatusBarMessages.FinishedRefreshingQuariDor, StatusBarMessages.DEFAULT_RELEASE_MSG_AFTER_MS);
			}

		/// <summary>
		/// Refreshes the Bands for all Judgements on the current Worksheet.
		/// </summary>
		/// <param name="frozenContext"></param>
		/// <exception cref="ArgumentNullException"></exception>
		public void RefreshAllJudgementsForCurrentWorksheetAsPartOfChain(IFrozenContext frozenContext) {
			_ = frozenContext.IfNullThrowArgumentNullException();

			// Bands must be rebuilt before hiding, because the hide step works on the rows the
			// refreshed bands occupy.
			_refreshBandsService.RefreshBands(frozenContext);

			// Just in case Judgements were removed while a Band was not collapsed, these ones need to be hidden again.
			_hideOrchestrator.HideBandsAsPartOfChain(frozenContext, frozenContext.HiddenRibbonState.GetBandsToHide());
			}
		}
	}
