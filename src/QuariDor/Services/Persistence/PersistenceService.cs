/*
 * Reads and writes judgement rules kept in the active Excel workbook through a persistence
 * repository, keyed by worksheet and column. Each method takes the active workbook, and usually
 * the active worksheet, from the frozen context and then delegates to the repository. Rules are
 * stored as an Excel DTO holding JSON, and reads deserialize that JSON back into judgement
 * requests. Missing data comes back as an empty list or null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Excel = Microsoft.Office.Interop.Excel;

using QuariDor.Domain.Judgement;
using QuariDor.Domain.Judgement.Request;
using QuariDor.Dtos.Dtos.Excel;
using QuariDor.Dtos.Mappers.Json;
using QuariDor.Dtos.Mappers.Excel;
using QuariDor.Repositories.Persistence;
using QuariDor.Master.Context.Frozen;
using QuariDor.Utils.Extensions;

namespace QuariDor.Services.Persistence;

public partial class PersistenceService : IPersistenceService
{
    private readonly ExcelDtoMapper _mapper;
    private readonly IPersistenceRepository _repository;

    public PersistenceService(ExcelDtoMapper mapper, IPersistenceRepository repository)
    {
        mapper.IfNullThrowArgumentNullException();
        repository.IfNullThrowArgumentNullException();

        _mapper = mapper;
        _repository = repository;
    }

    /// <summary>
    /// Records a rule for one column. The request, the active sheet's name and the column and row
    /// indexes are mapped into one Excel DTO, which the repository writes into the workbook. Only
    /// the sheet's name is taken, so the stored rule refers to the sheet by name.
    /// </summary>
    public void StoreColumnJudgementRule(
        IFrozenContext frozenContext,
        IJudgementRequest req,
        int columnIndex,
        int rowIndex
    )
    {
        frozenContext.IfNullThrowArgumentNullException();
        req.IfNullThrowArgumentNullException();

        Excel.Workbook? workbook = null;

        workbook = frozenContext.GetActiveWorkbook();
        var worksheetName = frozenContext.GetActiveWorksheet().Name;

        JudgementRequestExcelDto dto = _mapper.MapTo(req, worksheetName, columnIndex, rowIndex);

        _repository.StoreJudgementIntoExcel(workbook, dto);
    }

    public void RemoveJudgementFromColumn(IFrozenContext frozenContext, int columnIndex)
    {
        frozenContext.IfNullThrowArgumentNullException();

        Excel.Workbook? workbook = null;
        Excel.Worksheet? worksheet = null;

        workbook = frozenContext.GetActiveWorkbook();
        worksheet = frozenContext.GetActiveWorksheet();

        _repository.DeleteAtColumn(workbook, worksheet, columnIndex);
    }

    public IReadOnlyList<RetrievedJudgementAtColumn> GetAllJudgementsForCurrentWorkbookAndSheet(
        IFrozenContext frozenContext
    )
    {
        frozenContext.IfNullThrowArgumentNullException();

        Excel.Workbook? workbook = null;
        Excel.Worksheet? worksheet = null;

        workbook = frozenContext.GetActiveWorkbook();
        worksheet = frozenContext.GetActiveWorksheet();

        var results = _repository.GetAllForWorksheet(workbook, worksheet);

        // A null repository result becomes an empty array, so callers can loop over the result
        // without a null check.
        if (results == null)
        {
            return Array.Empty<RetrievedJudgementAtColumn>();
        }

        // Each entry keeps its column and row indexes, and its JSON becomes a request. ToList runs
        // the projection now, so a deserialization failure is thrown here rather than later while
        // a caller is iterating.
        return results
            .Select(x => new RetrievedJudgementAtColumn(
                x.ColumnIndex,
                x.RowIndex,
                JudgementRequestJsonMapper.DeserializeJudgementRequest(x.JudgementRequestJson)
            ))
            .ToList();
    }

    public IJudgementRequest? TryGetJudgementAtColumn(IFrozenContext frozenContext, int columnIndex)
    {
        frozenContext.IfNullThrowArgumentNullException();

        Excel.Workbook? workbook = null;
        Excel.Worksheet? worksheet = null;

        workbook = frozenContext.GetActiveWorkbook();
        worksheet = frozenContext.GetActiveWorksheet();

        var jDto = _repository.GetAtColumn(workbook, worksheet, columnIndex);

        // When no rule is stored at that column the result is null, which is the answer the Try
        // prefix announces.
        if (jDto == null)
        {
            return null;
        }

        return JudgementRequestJsonMapper.DeserializeJudgementRequest(jDto.JudgementRequestJson);
    }

    public void RefreshIndicators(IFrozenContext frozenContext)
    {
        frozenContext.IfNullThrowArgumentNullException();

        Excel.Workbook? workbook = null;

        workbook = frozenContext.GetActiveWorkbook();

        // Unlike the per-sheet reads, this asks the repository for every rule in the workbook and
        // only writes each rule's name key and its current sheet!column location to the console;
        // nothing in Excel is changed.
        var results = _repository.GetAll(workbook);

        foreach (var result in results)
        {
            Console.WriteLine($"Rule {result.NameKey} is now at {result.WorksheetName}!{result.ColumnIndex}");
        }
    }

    /// <summary>
    /// Orphan cleanup is left entirely to the repository for the active workbook; which columns
    /// count as orphaned is decided there.
    /// </summary>
    public void CleanOrphanedColumns(IFrozenContext frozenContext)
    {
        frozenContext.IfNullThrowArgumentNullException();

        Excel.Workbook? workbook = null;

        workbook = frozenContext.GetActiveWorkbook();

        //use the existing repository to clean up!
        _repository.CleanOrphanedColumns(workbook);
    }
}
