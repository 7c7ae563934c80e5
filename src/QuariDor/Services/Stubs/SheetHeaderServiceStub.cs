/*
 * Supplies a fixed list of five column headers without touching Excel, so code that depends on
 * ISheetHeaderService can run without a workbook. The context and header row index are ignored.
 * Every call returns the same names, column indexes 1 to 5 and keys.
 */
using System.Collections.Generic;

using QuariDor.Domain.Sheet;
using QuariDor.Services.SheetHeaders;
using QuariDor.Master.Context.Frozen;

namespace QuariDor.Services.Stubs;

public class SheetHeaderServiceStub : ISheetHeaderService
{
    public IReadOnlyList<JBSheetColumnHeader> GetColumnHeaders(IFrozenContext frozenContext)
    {
        // Delegate to the overload below with the default header row.
        return GetColumnHeaders(frozenContext, 1);
    }

    public IReadOnlyList<JBSheetColumnHeader> GetColumnHeaders(IFrozenContext frozenContext, int headerRowIndex)
    {
        // A new list is built on each call, so the results of separate calls are independent
        // objects.
        return new List<JBSheetColumnHeader>
        {
            new() { Name = "StockSymbol", ColumnIndex = 1, JBKey = "stock_symbol" },
            new() { Name = "P/E", ColumnIndex = 2, JBKey = "pe_ratio" },
            new() { Name = "Quartile", ColumnIndex = 3, JBKey = "quartile" },
            new() { Name = "RevenueToIncome", ColumnIndex = 4, JBKey = "revenue_to_income" },
            new() { Name = "Altmann", ColumnIndex = 5, JBKey = "altmann_zscore" }
        };
    }
}
