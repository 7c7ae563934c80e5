/*
 * Declares how judgement records are kept inside an Excel workbook: storing a request DTO, reading
 * resolved DTOs for the whole workbook, one worksheet or one column, and deleting by guid string
 * or by column position.
 */
using Microsoft.Office.Interop.Excel;
using QuariDor.Dtos.Dtos.Excel;
using QuariDor.Utils;
using System.Collections.Generic;

namespace QuariDor.Repositories.Persistence {
    public interface IPersistenceRepository {
        void StoreJudgementIntoExcel(Workbook workbook, JudgementRequestExcelDto column);
        IEnumerable<JudgementResolvedExcelDto> GetAll(Workbook workbook);
        IEnumerable<JudgementResolvedExcelDto> GetAllForWorksheet(Workbook workbook, Worksheet worksheet);
        JudgementResolvedExcelDto GetAtColumn(Workbook workbook, Worksheet worksheet, int columnIndex);
        void Delete(Workbook workbook, string guid);
        void DeleteAtColumn(Workbook workbook, Worksheet worksheet, int columnIndex);
        void CleanOrphanedColumns(Workbook workbook);
    }
}
