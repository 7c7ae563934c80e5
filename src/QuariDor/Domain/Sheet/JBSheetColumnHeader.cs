namespace QuariDor.Domain.Sheet
{
    /// <summary>
    /// Locates a header cell on the sheet and the key it is stored under.
    /// </summary>
    public class JBSheetColumnHeader
    {
        /// <summary>
        /// How the header appears in Excel, e.g. "Rate of Savings"
        /// </summary>
        public string Name { get; set; }

        public int ColumnIndex { get; set; }

        public string JBKey { get; set; }

        public int Row { get; set; }
    }
}
