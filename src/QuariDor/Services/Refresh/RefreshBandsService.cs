/*
 * Reapplies every judgement rule stored for the active sheet. It reads the rules through the
 * persistence service and hands each one back to the judgement service with the rule's own column
 * and starting row.
 */
using System.Collections.Generic;

using QuariDor.Services.Judgement;
using QuariDor.Services.Persistence;
using QuariDor.Master.Context.Frozen;
using QuariDor.Utils.Extensions;

namespace QuariDor.Services.Refresh;

public class RefreshBandsService : IRefreshBandsService
{
    private readonly IJudgementService _judgementService;
    private readonly IPersistenceService _persistenceService;

    public RefreshBandsService(IJudgementService judgementService, IPersistenceService persistenceService)
    {
        judgementService.IfNullThrowArgumentNullException();
        persistenceService.IfNullThrowArgumentNullException();

        _judgementService = judgementService;
        _persistenceService = persistenceService;
    }

    public void RefreshBands(IFrozenContext frozenContext)
    {
        frozenContext.IfNullThrowArgumentNullException();

        var rules = _persistenceService.GetAllJudgementsForCurrentWorkbookAndSheet(frozenContext);

        // A null or empty list leaves the sheet untouched. Each rule is applied in its own call
        // with a one-element column list, so rules for different columns are never merged. Rules
        // are applied in the order the persistence service returns them.
        if (rules != null && rules.Count > 0)
        {
            foreach (var rule in rules)
            {
                _judgementService.ApplyJudgementToColumn(
                    frozenContext,
                    rule.JudgementRequest,
                    new List<int> { rule.ColumnIndex },
                    rule.RowIndex
                );
            }
        }
    }
}
