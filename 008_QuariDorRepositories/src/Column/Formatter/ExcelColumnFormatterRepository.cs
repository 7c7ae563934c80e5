using QuariDor.Utils;
using Microsoft.Office.Interop.Excel;

namespace QuariDor.Repositories.Column.Formatter
{
    /// <summary>
    /// Implements IExcelColumnFormatterRepository with a parameterless constructor and no members.
    /// </summary>
    public sealed class ExcelColumnFormatterRepository : IExcelColumnFormatterRepository {

        public ExcelColumnFormatterRepository()
        {
        }
            
    }
}
