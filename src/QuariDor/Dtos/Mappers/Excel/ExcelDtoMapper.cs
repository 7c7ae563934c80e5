/*
 * Turns a judgement request into a worksheet-bound Excel record, serializing it through
 * JudgementRequestJsonMapper and tagging it with a fresh guid and a fixed rule name.
 */
using System;
using QuariDor.Domain.Judgement.Request;
using QuariDor.Dtos.Dtos.Excel;
using QuariDor.Dtos.Mappers.Json;

namespace QuariDor.Dtos.Mappers.Excel
{
    public class ExcelDtoMapper
    {
        public JudgementRequestExcelDto MapTo(
            IJudgementRequest req,
            string worksheetName,
            int columnIndex,
            int rowIndex)
        {
            // Format "N" yields 32 hex digits without hyphens, so each call produces a new
            // NameKey.
            var id = Guid.NewGuid().ToString("N");

            var json = JudgementRequestJsonMapper.SerializeJudgementRequest(req);

            return new JudgementRequestExcelDto(
                guid: id,
                ruleName: "JudgementRequest",
                judgementRequestJson: json,
                worksheetName: worksheetName,
                columnIndex: columnIndex,
                rowIndex: rowIndex);
        }
    }
}
