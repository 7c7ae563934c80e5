/*
 * Holds a judgement request's guid, name key and JSON together with the worksheet and cell
 * position it belongs to.
 */
namespace QuariDor.Dtos.Dtos.Excel
{
    public class JudgementResolvedExcelDto
    {
        public JudgementResolvedExcelDto(string guid, string nameKey, int columnIndex,
            int rowIndex, string worksheetName, string judgementRequestJson)
        {
            Guid = guid;
            NameKey = nameKey;
            ColumnIndex = columnIndex;
            RowIndex = rowIndex;
            WorksheetName = worksheetName;
            JudgementRequestJson = judgementRequestJson;
        }

        public string Guid { get; }
        public string NameKey { get; }
        /// <summary>
        /// Unlike Guid, NameKey and the JSON, the cell position and worksheet name are settable, so
        /// they can change after construction.
        /// </summary>
        public int ColumnIndex { get; set; }
        public int RowIndex { get; set; }
        public string WorksheetName { get; set; }

        public string JudgementRequestJson { get; }
    }
}
