using QuariDor.Orchestrators.Refresh;
using QuariDor.Domain.Sheet;
using QuariDor.Domain.StatusBar;
using QuariDor.Master.Context.Frozen;
using QuariDor.Master.Context.Window;
using QuariDor.Orchestrators.ShowAllRows;
using QuariDor.Services.Judgement;
using QuariDor.Services.Persistence;
using QuariDor.Services.StatusBarNotification;
using QuariDor.Utils.Extensions;
using System;
using System.Collections.Generic;

using QuariDor.Services.SpeedMode;
using QuariDor.Domain.Judgement;

namespace QuariDor.Orchestrators.Delete {

	/// <summary>
	/// Contains procedures for deleting Judgements.
	/// </summary>
	public class DeleteOrchestrator : IDeleteOrchestrator
	{
		private readonly IJudgementService _judgementService;
		private readonly ExcelSpeedModeService _speedService;
		private readonly IRefreshOrchestrator _refreshOrchestrator;
		private readonly IPersistenceService _persistenceService;
		private readonly IShowAllRowsOrchestrator _showAllOrchestrator;
		private readonly IStatusBarNotificationService _notificationService;


		public DeleteOrchestrator(
			IRefreshOrchestrator refreshOrchestrator,
			IShowAllRowsOrchestrator showAllOrchestrator,
			IJudgementService judgementService,
			IPersistenceService persistenceService,
			ExcelSpeedModeService speedService,
			IStatusBarNotificationService notificationService
			) {
			_ = refreshOrchestrator.IfNullThrowArgumentNullException();
			_ = showAllOrchestrator.IfNullThrowArgumentNullException();
			_ = judgementService.IfNullThrowArgumentNullException();
			_ = persistenceService.IfNullThrowArgumentNullException();
			_ = speedService.IfNullThrowArgumentNullException();
			_ = notificationService.IfNullThrowArgumentNullException();

			_refreshOrchestrator = refreshOrchestrator;
			_showAllOrchestrator = showAllOrchestrator;
			_judgementService = judgementService;
			_persistenceService = persistenceService;
			_speedService = speedService;
			_notificationService = notificationService;
			}

		/// <summary>
		/// Deletes the Judgement from each of the given column headers.
		/// </summary>
		/// <param name="windowContext"></param>
		/// <param name="colHeaders"></param>
		/// <exception cref="ArgumentNullException"></exception>
		public void DeleteJudgementsFrom(IWindowContext windowContext, IReadOnlyList<JBSheetColumnHeader> colHeaders) {
			_ = windowContext.IfNullThrowArgumentNullException();
			_ = colHeaders.IfNullThrowArgumentNullException();
			IFrozenContext frozenContext = windowContext.CaptureFrozenContext();

			// Column headers expose their row as Row, so the selectors map it onto the shared
			// core.
			ExecuteCore(windowContext, frozenContext, colHeaders, x => x.ColumnIndex, x => x.Row);
			}

		/// <summary>
		/// Deletes ALL Judgements from the current Worksheet.
		/// </summary>
		/// <param name="windowContext"></param>
		public void DeleteAllJudgementsFromCurrentWorksheet(IWindowContext windowContext) {
			_ = windowContext.IfNullThrowArgumentNullException();
			IFrozenContext frozenContext = windowContext.CaptureFrozenContext();

			// Fetch all Judgements for this Workbook & Worksheet from the DB.
			var judgementsForSheet = _persistenceService.GetAllJudgementsForCurrentWorkbookAndSheet(frozenContext);
			// Nothing stored for this sheet means there is nothing to delete, refresh or unhide,
			// and no message is shown.
			if (judgementsForSheet == null || judgementsForSheet.Count == 0) {
				return;
				}
			// Deletion, the single refresh and the applied event all happen inside this call
			// before rows are shown.
			ExecuteAsPartOfChainRJ(windowContext, frozenContext, judgementsForSheet);

			// Show hidden Rows (in Case some of them are judgement rows!)
			_showAllOrchestrator.ShowAllRowsAsPartOfChain(frozenContext);

			_notificationService.DisplayNotificationAndReleaseAfter(frozenContext, StatusBarMessages.FinishedRemovingAllQuariDorFromCurrentWorksheet, StatusBarMessages.DEFAULT_RELEASE_MSG_AFTER_MS);
			}

		/// <summary>
		/// Deletes the Judgement for the given column (can be many).
		/// </summary>
		/// <param name="windowContext"></param>
		/// <param name="frozenContext"></param>
		/// <param name="headersToDeleteJudgementFrom"></param>
		/// <exception cref="ArgumentNullException"></exception>
		public void ExecuteAsPartOfChainJB(IWindowContext windowContext, IFrozenContext frozenContext, IReadOnlyList<JBSheetColumnHeader> headersToDeleteJudgementFrom) {
			// Unlike DeleteJudgementsFrom, no frozen context is captured here; the caller's
			// context is used as given.
			ExecuteCore(windowContext, frozenContext, headersToDeleteJudgementFrom, x => x.ColumnIndex, x => x.Row);
			}

		/// <summary>
		/// Deletes the given retrieved Judgements.
		/// </summary>
		/// <param name="windowContext"></param>
		public void ExecuteAsPartOfChainRJ(IWindowContext windowContext, IFrozenContext frozenContext, IReadOnlyList<RetrievedJudgementAtColumn> judgementsToDelete) {
			// Retrieved judgements name their row RowIndex, so this selector differs from the
			// header overload.
			ExecuteCore(windowContext, frozenContext, judgementsToDelete, x => x.ColumnIndex, x => x.RowIndex);
			}

		#region Infrastructure
		/// <summary>
		/// Shared deletion path for any item shape; selectors supply the column and row indices for
		/// each item.
		/// </summary>
		private void ExecuteCore<T>(IWindowContext windowContext, IFrozenContext frozenContext, IReadOnlyList<T> items, Func<T, int> getColumnIndex, Func<T, int> getRowIndex) {
			_ = windowContext.IfNullThrowArgumentNullException();
			_ = frozenContext.IfNullThrowArgumentNullException();
			_ = items.IfNullThrowArgumentNullException();
			_ = getColumnIndex.IfNullThrowArgumentNullException();
			_ = getRowIndex.IfNullThrowArgumentNullException();


			// An empty list returns before speed mode starts, so no refresh runs and no event
			// fires.
			if (items.Count == 0) {
				return;
				}

			_speedService.Start(frozenContext);
			try {
				// We don't know the shape of the data we're receiving, so we let the callers decide how to obtain the column and row indices.
				foreach (T curr in items) {
					_judgementService.RemoveJudgementFromColumn(frozenContext, getColumnIndex(curr), getRowIndex(curr));
					}

				// One Refresh Command At The End ... to keep the banding updated.
				_refreshOrchestrator.RefreshAllJudgementsForCurrentWorksheetAsPartOfChain(frozenContext);
				}
			finally {
				_speedService.Stop();
				}

			// Raised only after speed mode stops and only if deletion and refresh succeeded; the
			// event name is shared with applying.
			windowContext.FireJudgementAppliedToColumns();
			}
		#endregion
		}
	}
