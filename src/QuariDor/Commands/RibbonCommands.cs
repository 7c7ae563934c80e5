/*
 * Gives the ribbon one object to call for each button action. The constructor resolves the command
 * objects from DIServiceProvider, and the constructor runs when Instance is first used, so the
 * provider must be configured before then. Each action gets the context for Excel's active window
 * and runs its command. Hide, show-all and delete-all results go through
 * ShowPaneIfBlockedByLicense and come back unchanged, so callers can still read WasExecuted.
 */
using QuariDor.Commands.Base;
using QuariDor.Commands.Delete.All;
using QuariDor.Commands.Hide;
using QuariDor.Commands.Refresh;
using QuariDor.Commands.Show;
using QuariDor.Master.Context.Window;
using QuariDor.Services.DI;
using QuariDor.Services;
using QuariDor.Utils.Extensions;
using System.Collections.Generic;

namespace QuariDor.Commands
{
    public sealed class RibbonCommands
    {
        /// <summary>
        /// The static initializer creates the instance, and with it the constructor's service
        /// lookups, when the type is first touched.
        /// </summary>
        public static RibbonCommands Instance { get; } = new RibbonCommands();

        private readonly TaskPaneService _taskPaneService;
        private readonly IRefreshCommand _refreshCommand;
        private readonly IHideBandsCommand _hideBandsCommand;
        private readonly IShowAllRowsCommand _showAllRowsCommand;
        private readonly IDeleteAllJudgementsCommand _deleteAllJudgementsCommand;
        /// <summary>
        /// Each command is resolved and then null-checked here, at construction, so a missing
        /// registration shows up when Instance is created and not on a later click.
        /// </summary>
        public RibbonCommands()
        {
            _taskPaneService = new TaskPaneService();
            _refreshCommand = DIServiceProvider.GetService<IRefreshCommand>();
            _hideBandsCommand = DIServiceProvider.GetService<IHideBandsCommand>();
            _showAllRowsCommand = DIServiceProvider.GetService<IShowAllRowsCommand>();
            _deleteAllJudgementsCommand = DIServiceProvider.GetService<IDeleteAllJudgementsCommand>();

            _refreshCommand.IfNullThrowArgumentNullException();
            _hideBandsCommand.IfNullThrowArgumentNullException();
            _showAllRowsCommand.IfNullThrowArgumentNullException();
            _deleteAllJudgementsCommand.IfNullThrowArgumentNullException();
        }

        public void OpenJudgementPanel()
        {
            _taskPaneService.ToggleJudgmentPane();
        }

        public void RefreshBands()
        {
            IWindowContext windowContext = GlobalUtils.GetWindowContextForCurrentAppWindow();

            // Refresh gets a snapshot from CaptureFrozenContext, not the live context. Its result
            // is not passed through the license check, so a blocked refresh never opens the pane.
            _refreshCommand.Execute(windowContext.CaptureFrozenContext());
        }

        public CommandExecutionResult HideBands(HashSet<Domain.Judgement.Band> bandsToHide)
        {
            IWindowContext windowContext = GlobalUtils.GetWindowContextForCurrentAppWindow();

            CommandExecutionResult result = _hideBandsCommand.Execute(windowContext, bandsToHide);
            return ShowPaneIfBlockedByLicense(result);
        }

        public CommandExecutionResult ShowAllRows()
        {
            IWindowContext windowContext = GlobalUtils.GetWindowContextForCurrentAppWindow();

            CommandExecutionResult result = _showAllRowsCommand.Execute(windowContext);
            return ShowPaneIfBlockedByLicense(result);
        }

        public CommandExecutionResult DeleteAllJudgementsFromCurrentWorkbookWorksheet()
        {
            IWindowContext windowContext = GlobalUtils.GetWindowContextForCurrentAppWindow();

            CommandExecutionResult result = _deleteAllJudgementsCommand.Execute(windowContext);
            return ShowPaneIfBlockedByLicense(result);
        }
        /// <summary>
        /// A blocked command calls the show-if-hidden method instead of the toggle that
        /// OpenJudgementPanel uses, so a pane that is already open is not closed by the block.
        /// </summary>
        private CommandExecutionResult ShowPaneIfBlockedByLicense(CommandExecutionResult result)
        {
            if (result.WasBlockedByLicense)
            {
                _taskPaneService.ShowJudgmentPaneIfHidden();
            }

            return result;
        }
    }
}
