/*
 * Contract for refreshing judgements from a frozen context, with no result returned.
 */
using QuariDor.Master.Context.Frozen;

namespace QuariDor.Commands.Refresh
{
    public interface IRefreshCommand
    {
        void Execute(IFrozenContext frozenContext);
    }
}
