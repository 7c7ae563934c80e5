using QuariDor.Orchestrators.HideRows;
using QuariDor.Domain.Judgement.Request;
using QuariDor.Domain.StatusBar;
using QuariDor.Master.Context.Frozen;
using QuariDor.Master.Context.Window;
using QuariDor.Services.Judgement;
using QuariDor.Services.StatusBarNotification;
using QuariDor.Utils.Extensions;
using System;
using QuariDor.Services.SpeedMode;

namespace QuariDor.Orchestrators.ApplyJudgement {

	/// <summary>
	/// Contains procedures for applying Judgements.
	/// </summary>
	public class ApplyJudgementOrchestrator : IApplyJudgementOrchestrator
	{
		private readonly IJudgementService _judgementService;
		private readonly IStatusBarNotificationService _notificationSvc;
		private readonly ExcelSpeedModeService _speedService;
		private readonly IHideBandsOrchestrator _hideOrchestrator;


		/// <summary>
		/// Constructs an instance of <see cref="ApplyJudgementOrchestrator"/>
		/// </summary>
		/// <param name="hideOrchestrator"></param>
		/// <param name="judgementService"></param>
		/// <param name="notificationSvc"></param>
		/// <param name="speedService"></param>
		/// <exception cref="ArgumentNullException"></exception>
		public ApplyJudgementOrchestrator(
			IHideBandsOrchestrator hideOrchestrator,
			IJudgementService judgementService,
			IStatusBarNotificationService notificationSvc,
			ExcelSpeedModeService speedService
			) {
			_ = hideOrchestrator.IfNullThrowArgumentNullException();
			_ = judgementService.IfNullThrowArgumentNullException();
			_ = notificationSvc.IfNullThrowArgumentNullException();
			_ = speedService.IfNullThrowArgumentNullException();

			_hideOrchestrator = hideOrchestrator;
			_judgementService = judgementService;
			_notificationSvc = notificationSvc;
			_speedService = speedService;
			}

		/// <summary>
		/// Applies the given <see cref="IJudgementRequest"/> to the headers on the <see cref="IWindowContext"/>
		/// </summary>
		/// <param name="judgementRequest"></param>
		/// <param name="windowContext"></param>
		/// <exception cref="ArgumentNullException"></exception>
		public void ApplyJudgement(IWindowContext windowContext, IJudgementRequest judgementRequest) {
			_ = windowContext.IfNullThrowArgumentNullException();
			_ = judgementRequest.IfNullThrowArgumentNullException();
			IFrozenContext frozenContext = windowContext.CaptureFrozenContext();

			// Without a selected source row there is no row to place judgements on, so nothing is
			// applied and no message is shown.
			if (!frozenContext.SelectedSourceRow.HasValue) {
				return;
				}

			// Applying, hiding and the event are all covered by one speed mode session.
			_speedService.Start(frozenContext);
			try {
				// Then Apply the new Judgements
				_judgementService.ApplyJudgementToColumn(frozenContext, judgementRequest, frozenContext.SelectedHeaderColumns, frozenContext.SelectedSourceRow.Value + 1);

				// We need to take whatever is in the Ribbon now and reflect it straight away (because a Judgement has been changed)

				// If there are Bands to Hide after Applying Judgements...
				if (frozenContext.HiddenRibbonState.GetBandsToHide().Count > 0) {
					_hideOrchestrator.HideBandsAsPartOfChain(frozenContext, frozenContext.HiddenRibbonState.GetBandsToHide());
					}

				// Fired inside speed mode, unlike DeleteOrchestrator which fires after stopping
				// it.
				windowContext.FireJudgementAppliedToColumns();
				}
			finally {
				_speedService.Stop();
				}

			// Null-conditional: if no header columns are selected, a null count is passed to the
			// message builder.
			var displayMsg = StatusBarMessages.AppliedJudgementTo(frozenContext.SelectedHeaderColumns?.Count);
			_notificationSvc.DisplayNotificationAndReleaseAfter(frozenContext, displayMsg, StatusBarMessages.DEFAULT_RELEASE_MSG_AFTER_MS);
			}
		}
	}
