/*
 * Clears every judgement from the current worksheet by handing the window to the delete
 * orchestrator and reporting the command as executed.
 */
using QuariDor.Commands.Base;
using QuariDor.Licensing;
using QuariDor.Master.Context.Window;
using QuariDor.Orchestrators.Delete;
using QuariDor.Utils.Extensions;

namespace QuariDor.Commands.Delete.All
{
    public class DeleteAllJudgementsCommand : LicensedBaseCommand, IDeleteAllJudgementsCommand
    {
        private readonly IDeleteOrchestrator _deleteOrchestrator;

        public DeleteAllJudgementsCommand(ILicensingManager licensingManager, IDeleteOrchestrator deleteOrchestrator)
            : base(licensingManager)
        {
            deleteOrchestrator.IfNullThrowArgumentNullException();

            _deleteOrchestrator = deleteOrchestrator;
        }

        /// <summary>
        /// windowContext goes straight to the orchestrator. The result is Executed once that call
        /// returns, and an exception from the orchestrator propagates out with no result.
        /// </summary>
        public CommandExecutionResult Execute(IWindowContext windowContext)
        {
            _deleteOrchestrator.DeleteAllJudgementsFromCurrentWorksheet(windowContext);
            return Executed();
        }
    }
}
