/*
 * Keeps a per-worksheet record of which bands are hidden, stored as JSON in the active workbook
 * through a ribbon persistence repository. A read turns absent or blank state into an empty set, a
 * store serializes the bands together with the sheet name, and a clear deletes the sheet's entry
 * by name.
 */
using System.Collections.Generic;

using Excel = Microsoft.Office.Interop.Excel;

using QuariDor.Domain.Judgement;
using QuariDor.Dtos.Dtos.Excel;
using QuariDor.Dtos.Mappers.Json;
using QuariDor.Repositories.Persistence.Ribbon;
using QuariDor.Master.Context.Frozen;
using QuariDor.Utils.Extensions;

namespace QuariDor.Services.Persistence.Ribbon;

public partial class RibbonPersistenceService : IRibbonPersistenceService
{
    private readonly IRibbonPersistenceRepository _repository;

    public RibbonPersistenceService(IRibbonPersistenceRepository repository)
    {
        repository.IfNullThrowArgumentNullException();
        _repository = repository;
    }

    public HashSet<Band> GetHiddenBandsForCurrentWorkbookAndSheet(IFrozenContext frozenContext)
    {
        frozenContext.IfNullThrowArgumentNullException();

        Excel.Workbook? workbook = null;
        Excel.Worksheet? worksheet = null;

        workbook = frozenContext.GetActiveWorkbook();
        worksheet = frozenContext.GetActiveWorksheet();

        var dto = _repository.GetHiddenBandsStateForWorksheet(workbook, worksheet);
        // No stored entry and blank JSON both mean that nothing is hidden, so a new empty set is
        // returned without trying to deserialize.
        if (dto == null || string.IsNullOrWhiteSpace(dto.HiddenBandsStateJson))
        {
            return new HashSet<Band>();
        }

        return HiddenBandsWorksheetStateJsonMapper.DeserializeBands(dto.HiddenBandsStateJson);
    }

    public void StoreHiddenBandsForCurrentWorkbookAndSheet(
        IFrozenContext frozenContext,
        IReadOnlyCollection<Band> bands
    )
    {
        frozenContext.IfNullThrowArgumentNullException();

        Excel.Workbook? workbook = null;

        workbook = frozenContext.GetActiveWorkbook();
        var worksheet = frozenContext.GetActiveWorksheet();

        // The bands are serialized together with the sheet name, and the DTO pairs that same name
        // with the JSON, so a later read for this sheet can locate it.
        string json = HiddenBandsWorksheetStateJsonMapper.Serialize(worksheet.Name, bands);

        var dto = new HiddenBandsWorksheetStateExcelDto(worksheet.Name, json);

        _repository.StoreHiddenBandsStateForWorksheet(workbook, dto);
    }

    public void ClearHiddenBandsForCurrentWorkbookAndSheet(IFrozenContext frozenContext)
    {
        frozenContext.IfNullThrowArgumentNullException();

        Excel.Workbook? workbook = null;
        Excel.Worksheet? worksheet = null;

        workbook = frozenContext.GetActiveWorkbook();
        worksheet = frozenContext.GetActiveWorksheet();

        // Clearing works by sheet name alone; the worksheet object is used only for its Name.
        _repository.DeleteHiddenBandsStateForWorksheet(workbook, worksheet.Name);
    }
}
