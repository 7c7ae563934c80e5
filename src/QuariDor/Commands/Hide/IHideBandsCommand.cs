/*
 * Contract for hiding a set of bands, returning whether the command ran or was blocked by the
 * license.
 */
using QuariDor.Commands.Base;
using QuariDor.Domain.Judgement;
using QuariDor.Master.Context.Window;
using System.Collections.Generic;

namespace QuariDor.Commands.Hide
{
    public interface IHideBandsCommand
    {
        CommandExecutionResult Execute(IWindowContext windowContext, HashSet<Band> bandsToHide);
    }
}
