/*
 * Refreshes all judgements for the current worksheet by forwarding a frozen context to the refresh
 * orchestrator.
 */
using QuariDor.Master.Context.Frozen;
using QuariDor.Orchestrators.Refresh;
using QuariDor.Utils.Extensions;

namespace QuariDor.Commands.Refresh
{
    /// <summary>
    /// This class does not derive from LicensedBaseCommand, so it runs without the license gate and
    /// reports nothing back. A null context is rejected before the orchestrator runs.
    /// </summary>
    public class RefreshCommand : IRefreshCommand
    {
        private readonly IRefreshOrchestrator _refreshOrchestrator;

        public RefreshCommand(IRefreshOrchestrator refreshOrchestrator)
        {
            refreshOrchestrator.IfNullThrowArgumentNullException();

            _refreshOrchestrator = refreshOrchestrator;
        }

        public void Execute(IFrozenContext frozenContext)
        {
            frozenContext.IfNullThrowArgumentNullException();

            _refreshOrchestrator.RefreshAllJudgementsForCurrentWorksheet(frozenContext);
        }
    }
}
