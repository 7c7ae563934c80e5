/*
 * Forwards each pane action to an injected service; all five services must be non-null at
 * construction. Apply and Remove look up the current Excel window's context through GlobalUtils on
 * every call rather than keeping one, so a single controller serves whichever window is active.
 * Remove takes one frozen snapshot and passes the delete command only the headers in the selected
 * columns, or an empty list when no range is selected. The licensing and P/E methods return the
 * services' tasks without awaiting them, leaving the caller to choose how to wait. GetTrialText
 * turns the licensing state into the pane's status line.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using QuariDor.Commands.ApplyJudgement;
using QuariDor.Commands.Base;
using QuariDor.Commands.Delete;
using QuariDor.Domain.Judgement.Request;
using QuariDor.Domain.PeVolitility;
using QuariDor.Domain.Sheet;
using QuariDor.Dtos.Dtos.Json.Checkout;
using QuariDor.Dtos.Dtos.Json.RedeemLicense.Response;
using QuariDor.Licensing;
using QuariDor.Services.PeVolitility;
using QuariDor.Services.SheetHeaders;
using QuariDor.Utils;
using QuariDor.Utils.Extensions;

namespace QuariDor.UI.ViewModels.XamlHost
{
    /// <summary>
    /// The judgment pane's actions on the current Excel window; the add-in also hands it out as
    /// its COM automation object.
    /// </summary>
    [ComVisible(true)]
    public class ActionPaneController
    {
        private readonly IApplyJudgementCommand _applyJudgementCommand;
        private readonly IDeleteJudgementCommand _deleteJudgementCommand;
        private readonly ISheetHeaderService _sheetHeaderService;
        private readonly ILicensingManager _licensingManager;
        private readonly IPeVolitilityService _peVolitilityService;

        public ActionPaneController(
            IApplyJudgementCommand applyJudgementCommand,
            IDeleteJudgementCommand deleteJudgementCommand,
            ISheetHeaderService sheetHeaderService,
            ILicensingManager licensingManager,
            IPeVolitilityService peVolitilityService)
        {
            // A null argument throws ArgumentNullException before any field is set.
            applyJudgementCommand.IfNullThrowArgumentNullException();
            deleteJudgementCommand.IfNullThrowArgumentNullException();
            sheetHeaderService.IfNullThrowArgumentNullException();
            licensingManager.IfNullThrowArgumentNullException();
            peVolitilityService.IfNullThrowArgumentNullException();

            _applyJudgementCommand = applyJudgementCommand;
            _deleteJudgementCommand = deleteJudgementCommand;
            _sheetHeaderService = sheetHeaderService;
            _licensingManager = licensingManager;
            _peVolitilityService = peVolitilityService;
        }

        /// <summary>
        /// Applies the request to the selected header columns, from the row below them.
        /// </summary>
        public CommandExecutionResult ApplyJudgement(IJudgementRequest judgementRequest)
        {
            // The window context is looked up at call time, so the command acts on whichever
            // window is current when Apply runs.
            return _applyJudgementCommand.Execute(GlobalUtils.GetWindowContextForCurrentAppWindow(), judgementRequest);
        }

        /// <summary>
        /// Removes the judgements of the headers on the selected row that lie in the selected columns.
        /// </summary>
        public CommandExecutionResult RemoveJudgements()
        {
            var windowContext = GlobalUtils.GetWindowContextForCurrentAppWindow();
            // A single snapshot supplies both the row and the columns, so the filter uses one
            // consistent selection even if the user changes it meanwhile.
            var frozenContext = windowContext.CaptureFrozenContext();

            // Example: a selection of B3:D3 gives row 3 and columns [2, 3, 4]. If row 3 has
            // headers at columns 2 and 5, only the one at column 2 is passed on.
            IReadOnlyList<JBSheetColumnHeader> headers = frozenContext.SelectedSourceRow.HasValue
                ? _sheetHeaderService
                    .GetColumnHeaders(frozenContext, frozenContext.SelectedSourceRow.Value)
                    .Where(header => frozenContext.SelectedHeaderColumns.Contains(header.ColumnIndex))
                    .ToList()
                : new List<JBSheetColumnHeader>();

            return _deleteJudgementCommand.Execute(windowContext, headers);
        }

        /// <summary>
        /// Nothing once activated, the expiry notice after the trial, else the days left.
        /// </summary>
        public string GetTrialText()
        {
            // Activation is checked first, so an activated copy shows nothing even if its trial
            // has expired.
            if (_licensingManager.IsActivated)
                return string.Empty;

            if (_licensingManager.IsTrialExpired())
                return ConstantStrings.STR_TRIAL_EXPIRED;

            // With DaysRemaining 5 this gives "5" followed directly by STR_TRIAL_DAYS_LEFT.
            return _licensingManager.TrialStatus.DaysRemaining + ConstantStrings.STR_TRIAL_DAYS_LEFT;
        }

        public Task<RedeemLicenseResultDto> ActivateLicense(string licenseKey)
        {
            return _licensingManager.ActivateLicense(licenseKey);
        }

        public Task<CheckoutResultDto> OpenCheckout()
        {
            return _licensingManager.OpenCheckoutUrlInExternalBrowser();
        }

        /// <summary>
        /// Takes the date first and the symbol second; both host callers pass them in that order.
        /// </summary>
        public Task<PeVolitilityResult> GetPeVolitility(string date, string stockSymbol)
        {
            return _peVolitilityService.GetPeVolitilityAsync(date, stockSymbol);
        }
    }
}
