/*
 * JSON shape for one worksheet's hidden bands, kept as band names in strings.
 */
using System.Collections.Generic;

namespace QuariDor.Dtos.Dtos.Json
{
    public sealed class HiddenBandsWorksheetStateJsonDto
    {
        public string WorksheetName { get; set; }

        public List<string> HiddenBands { get; set; }
    }
}
