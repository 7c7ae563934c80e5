/*
 * Contract for showing all rows in a window, reporting whether the command ran or was blocked by
 * the license.
 */
using QuariDor.Commands.Base;
using QuariDor.Master.Context.Window;

namespace QuariDor.Commands.Show
{
    public interface IShowAllRowsCommand
    {
        CommandExecutionResult Execute(IWindowContext windowContext);
    }
}
