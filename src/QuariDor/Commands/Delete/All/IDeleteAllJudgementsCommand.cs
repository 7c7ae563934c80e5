/*
 * Removes every judgement from the window's current worksheet and returns the execution result.
 */
using QuariDor.Commands.Base;
using QuariDor.Master.Context.Window;

namespace QuariDor.Commands.Delete.All
{
    public interface IDeleteAllJudgementsCommand
    {
        CommandExecutionResult Execute(IWindowContext windowContext);
    }
}
