/*
 * Contract for removing judgements, either from chosen column headers or from every stored
 * judgement on the current worksheet.
 */
using QuariDor.Domain.Judgement;
using QuariDor.Domain.Sheet;
using QuariDor.Master.Context.Frozen;
using QuariDor.Master.Context.Window;
using System.Collections.Generic;

namespace QuariDor.Orchestrators.Delete {
	public interface IDeleteOrchestrator {
		void DeleteJudgementsFrom(IWindowContext windowContext, IReadOnlyList<JBSheetColumnHeader> colHeaders);
		void DeleteAllJudgementsFromCurrentWorksheet(IWindowContext windowContext);

		/// <summary>
		/// Chain variants take a frozen context the caller already captured, so the whole larger
		/// operation works on one snapshot instead of capturing its own.
		/// </summary>
		void ExecuteAsPartOfChainJB(IWindowContext windowContext, IFrozenContext frozenContext, IReadOnlyList<JBSheetColumnHeader> headersToDeleteJudgementFrom);
		void ExecuteAsPartOfChainRJ(IWindowContext windowContext, IFrozenContext frozenContext, IReadOnlyList<RetrievedJudgementAtColumn> judgementsToDelete);
		}
	}
