/*
 * Hides judgement bands on the window, guarded by the license gate, by passing the requested band
 * set to the hide orchestrator and reporting the outcome.
 */
using QuariDor.Commands.Base;
using QuariDor.Domain.Judgement;
using QuariDor.Licensing;
using QuariDor.Master.Context.Window;
using QuariDor.Orchestrators.HideRows;
using QuariDor.Utils.Extensions;
using System.Collections.Generic;

namespace QuariDor.Commands.Hide
{
    public class HideBandsCommand : LicensedBaseCommand, IHideBandsCommand
    {
        private readonly IHideBandsOrchestrator _hideOrchestrator;

        public HideBandsCommand(ILicensingManager licensingManager, IHideBandsOrchestrator hideOrchestrator)
            : base(licensingManager)
        {
            hideOrchestrator.IfNullThrowArgumentNullException();

            _hideOrchestrator = hideOrchestrator;
        }

        public CommandExecutionResult Execute(IWindowContext windowContext, HashSet<Band> bandsToHide)
        {
            // windowContext has no check of its own here, but CanExecuteLicensedAction rejects a
            // null one before anything else, so a null window never reaches the orchestrator.
            if (!CanExecuteLicensedAction(windowContext))
            {
                return BlockedByLicense();
            }

            _hideOrchestrator.HideBands(windowContext, bandsToHide);

            return Executed();
        }
    }
}
