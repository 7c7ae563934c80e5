/*
 * Immutable record of one judgement request bound to a worksheet cell, holding its serialized
 * JSON, rule name and the cell's column and row indexes.
 */
namespace QuariDor.Dtos.Dtos.Excel
{
    public class JudgementRequestExcelDto
    {
        public JudgementRequestExcelDto(
            string guid,
            string ruleName,
            string judgementRequestJson,
            string worksheetName,
            int columnIndex,
            int rowIndex)
        {
            Guid = guid;
            RuleName = ruleName;
            JudgementRequestJson = judgementRequestJson;
            WorksheetName = worksheetName;
            ColumnIndex = columnIndex;
            RowIndex = rowIndex;

            // Built after RuleName and Guid are assigned; e.g. rule "JudgementRequest" with guid
            // "ab12" gives "JBands_JudgementRequest_ab12".
            NameKey = "JBands_" + RuleName + "_" + Guid;
        }

        public string Guid { get; }
        public string RuleName { get; }
        public string NameKey { get; }

        public string JudgementRequestJson { get; }

        public string WorksheetName { get; }
        public int ColumnIndex { get; }
        public int RowIndex { get; }
    }
}
