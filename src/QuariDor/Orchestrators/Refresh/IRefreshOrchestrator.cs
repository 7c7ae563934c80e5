/*
 * Contract for refreshing band state for all judgements on the current worksheet, standalone or
 * chained.
 */
using QuariDor.Master.Context.Frozen;

namespace QuariDor.Orchestrators.Refresh {
	public interface IRefreshOrchestrator {
		void RefreshAllJudgementsForCurrentWorksheet(IFrozenContext frozenContext);
		void RefreshAllJudgementsForCurrentWorksheetAsPartOfChain(IFrozenContext frozenContext);
		}
	}
