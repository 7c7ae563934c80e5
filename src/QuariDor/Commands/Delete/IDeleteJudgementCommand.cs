/*
 * Removes judgements only from the listed column headers of the window's worksheet, reporting
 * whether it ran or licensing blocked it.
 */
using QuariDor.Commands.Base;
using QuariDor.Domain.Sheet;
using QuariDor.Master.Context.Window;
using System.Collections.Generic;

namespace QuariDor.Commands.Delete
{
    public interface IDeleteJudgementCommand
    {
        CommandExecutionResult Execute(
            IWindowContext windowContext,
            IReadOnlyList<JBSheetColumnHeader> headersToDeleteJudgementFrom
        );
    }
}
