/*
 * Removes judgements from chosen sheet columns, guarded by the license gate. Execute rejects a
 * null window or header list, lets the base class decide whether the licensed action may run, and
 * then passes the headers to the delete orchestrator before reporting execution.
 */
using QuariDor.Commands.Base;
using QuariDor.Domain.Sheet;
using QuariDor.Licensing;
using QuariDor.Master.Context.Window;
using QuariDor.Orchestrators.Delete;
using QuariDor.Utils.Extensions;
using System.Collections.Generic;

namespace QuariDor.Commands.Delete
{
    public class DeleteJudgementCommand : LicensedBaseCommand, IDeleteJudgementCommand
    {
        private readonly IDeleteOrchestrator _deleteOrchestrator;

        public DeleteJudgementCommand(ILicensingManager licensingManager, IDeleteOrchestrator deleteOrchestrator)
            : base(licensingManager)
        {
            deleteOrchestrator.IfNullThrowArgumentNullException();

            _deleteOrchestrator = deleteOrchestrator;
        }

        /// <summary>
        /// The header list is passed on as given, so an empty list still counts as a licensed run
        /// and yields Executed; no count is checked here.
        /// </summary>
        public CommandExecutionResult Execute(
            IWindowContext windowContext,
            IReadOnlyList<JBSheetColumnHeader> headersToDeleteJudgementFrom
        )
        {
            windowContext.IfNullThrowArgumentNullException();
            headersToDeleteJudgementFrom.IfNullThrowArgumentNullException();

            if (!CanExecuteLicensedAction(windowContext))
            {
                return BlockedByLicense();
            }

            _deleteOrchestrator.DeleteJudgementsFrom(windowContext, headersToDeleteJudgementFrom);

            return Executed();
        }
    }
}
