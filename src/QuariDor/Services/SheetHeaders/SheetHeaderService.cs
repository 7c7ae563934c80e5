/*
 * Returns the column headers of the active worksheet through a header repository, using either the
 * repository's default header row or an explicit header row index. Both overloads get the
 * worksheet from the frozen context and release that COM reference in a finally block, so it is
 * released even when reading throws.
 */
using System.Collections.Generic;

using QuariDor.Domain.Sheet;
using QuariDor.Repositories.HeaderRepository;
using QuariDor.Master.Context.Frozen;
using QuariDor.Utils;
using QuariDor.Utils.Extensions;

using Excel = Microsoft.Office.Interop.Excel;

namespace QuariDor.Services.SheetHeaders;

public partial class SheetHeaderService : ISheetHeaderService
{
    private readonly IHeaderRepository _headerRepository;

    public SheetHeaderService(IHeaderRepository headerRepository)
    {
        headerRepository.IfNullThrowArgumentNullException();
        _headerRepository = headerRepository;
    }

    public IReadOnlyList<JBSheetColumnHeader> GetColumnHeaders(IFrozenContext frozenContext)
    {
        frozenContext.IfNullThrowArgumentNullException();

        Excel.Worksheet? worksheet = null;
        try
        {
            worksheet = frozenContext.GetActiveWorksheet();
            return _headerRepository.GetColumnHeaders(worksheet);
        }
        finally
        {
            // The return value is computed before the finally block runs, so the worksheet is
            // released only after the repository has read the headers.
            Com.FinalRelease(ref worksheet);
        }
    }

    public IReadOnlyList<JBSheetColumnHeader> GetColumnHeaders(
        IFrozenContext frozenContext,
        int headerRowIndex
    )
    {
        frozenContext.IfNullThrowArgumentNullException();

        Excel.Worksheet? worksheet = null;
        try
        {
            worksheet = frozenContext.GetActiveWorksheet();
            // headerRowIndex is passed through without any check; the repository decides how to
            // handle an out-of-range row.
            return _headerRepository.GetColumnHeaders(worksheet, headerRowIndex);
        }
        finally
        {
            Com.FinalRelease(ref worksheet);
        }
    }
}
