/*
 * Applies one judgement request to the window's worksheet and reports whether it ran or licensing
 * blocked it.
 */
using QuariDor.Commands.Base;
using QuariDor.Domain.Judgement.Request;
using QuariDor.Master.Context.Window;

namespace QuariDor.Commands.ApplyJudgement
{
    public interface IApplyJudgementCommand
    {
        CommandExecutionResult Execute(
            IWindowContext windowContext,
            IJudgementRequest judgementRequest
        );
    }
}
