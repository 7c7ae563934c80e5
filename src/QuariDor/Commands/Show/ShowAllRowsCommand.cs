/*
 * Shows every row of the window again once the license gate allows it, handing the work to the
 * show-all-rows orchestrator.
 */
using QuariDor.Commands.Base;
using QuariDor.Licensing;
using QuariDor.Master.Context.Window;
using QuariDor.Orchestrators.ShowAllRows;
using QuariDor.Utils.Extensions;

namespace QuariDor.Commands.Show
{
    public class ShowAllRowsCommand : LicensedBaseCommand, IShowAllRowsCommand
    {
        private readonly IShowAllRowsOrchestrator _allRowsOrch;

        public ShowAllRowsCommand(ILicensingManager licensingManager, IShowAllRowsOrchestrator allRowsOrch)
            : base(licensingManager)
        {
            allRowsOrch.IfNullThrowArgumentNullException();

            _allRowsOrch = allRowsOrch;
        }

        /// <summary>
        /// The null check comes before the gate, so a missing window fails at once. A blocked run
        /// returns without touching the orchestrator, after the base class has asked for license
        /// registration.
        /// </summary>
        public CommandExecutionResult Execute(IWindowContext windowContext)
        {
            windowContext.IfNullThrowArgumentNullException();

            if (!CanExecuteLicensedAction(windowContext))
            {
                return BlockedByLicense();
            }

            _allRowsOrch.ShowAllRows(windowContext);

            return Executed();
        }
    }
}
