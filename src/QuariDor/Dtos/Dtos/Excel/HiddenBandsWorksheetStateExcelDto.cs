/*
 * Immutable pair of a worksheet name and that sheet's hidden-bands state as a JSON string, both
 * set once in the constructor.
 */
namespace QuariDor.Dtos.Dtos.Excel
{
    public sealed class HiddenBandsWorksheetStateExcelDto
    {
        public string WorksheetName { get; }
        public string HiddenBandsStateJson { get; }

        public HiddenBandsWorksheetStateExcelDto(
            string worksheetName,
            string hiddenBandsStateJson)
        {
            WorksheetName = worksheetName;
            HiddenBandsStateJson = hiddenBandsStateJson;
        }
    }
}
