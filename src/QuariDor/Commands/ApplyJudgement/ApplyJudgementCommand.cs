/*
 * Runs a judgement application only when the license gate allows it. Execute rejects null inputs,
 * asks the base class whether the window may run a licensed action, and then either returns a
 * blocked result or hands the request to the apply orchestrator and reports execution.
 */
using QuariDor.Commands.Base;
using QuariDor.Domain.Judgement.Request;
using QuariDor.Licensing;
using QuariDor.Master.Context.Window;
using QuariDor.Orchestrators.ApplyJudgement;
using QuariDor.Utils.Extensions;

namespace QuariDor.Commands.ApplyJudgement
{
    public class ApplyJudgementCommand : LicensedBaseCommand, IApplyJudgementCommand
    {
        private readonly IApplyJudgementOrchestrator _applyOrchestrator;

        public ApplyJudgementCommand(ILicensingManager licensingManager, IApplyJudgementOrchestrator applyOrchestrator)
            : base(licensingManager)
        {
            applyOrchestrator.IfNullThrowArgumentNullException();

            _applyOrchestrator = applyOrchestrator;
        }

        public CommandExecutionResult Execute(IWindowContext windowContext, IJudgementRequest judgementRequest)
        {
            windowContext.IfNullThrowArgumentNullException();
            judgementRequest.IfNullThrowArgumentNullException();

            // When this is false, the base class has already raised the license registration
            // request on the window, so returning the blocked result here is all that is left to
            // do.
            if (!CanExecuteLicensedAction(windowContext))
            {
                return BlockedByLicense();
            }

            _applyOrchestrator.ApplyJudgement(windowContext, judgementRequest);

            return Executed();
        }
    }
}
