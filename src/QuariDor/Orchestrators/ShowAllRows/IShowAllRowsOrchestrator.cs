/*
 * Contract for showing all rows, either from a window or within a chain.
 */
using QuariDor.Master.Context.Frozen;
using QuariDor.Master.Context.Window;

namespace QuariDor.Orchestrators.ShowAllRows {
	public interface IShowAllRowsOrchestrator {
		void ShowAllRows(IWindowContext windowContext);
		void ShowAllRowsAsPartOfChain(IFrozenContext frozenContext);
		}
	}
