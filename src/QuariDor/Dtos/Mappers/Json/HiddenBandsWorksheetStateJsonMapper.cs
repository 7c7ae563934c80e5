using System;
using System.Collections.Generic;
using System.Linq;
using QuariDor.Domain.Judgement;
using QuariDor.Dtos.Dtos.Json;
using Newtonsoft.Json;

namespace QuariDor.Dtos.Mappers.Json
{
    /// <summary>
    /// Converts a worksheet's hidden-band set to and from the JSON kept in the sheet.
    /// </summary>
    public static class HiddenBandsWorksheetStateJsonMapper
    {
        public static string Serialize(
            string worksheetName,
            IReadOnlyCollection<Band> bands)
        {
            // None is never stored and duplicates are dropped. A null collection gives an empty
            // list, so the JSON always has an array.
            var dto = new HiddenBandsWorksheetStateJsonDto
            {
                WorksheetName = worksheetName,
                HiddenBands = bands?
                    .Where(x => x != Band.None)
                    .Distinct()
                    .Select(x => x.ToString())
                    .ToList() ?? new List<string>()
            };

            return JsonConvert.SerializeObject(dto, Formatting.None);
        }

        /// <summary>
        /// Returns an empty set for blank JSON, a null DTO or a missing or empty list, so callers
        /// never get null.
        /// </summary>
        public static HashSet<Band> DeserializeBands(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new HashSet<Band>();
            }

            var dto = JsonConvert.DeserializeObject<HiddenBandsWorksheetStateJsonDto>(json);

            if (dto?.HiddenBands == null || dto.HiddenBands.Count == 0)
            {
                return new HashSet<Band>();
            }

            var results = new HashSet<Band>();

            foreach (var value in dto.HiddenBands)
            {
                // Case-insensitive parse. Unknown names and None are skipped silently, so stale
                // or edited state does not throw.
                if (Enum.TryParse(value, true, out Band parsed) && parsed != Band.None)
                {
                    results.Add(parsed);
                }
            }

            return results;
        }
    }
}
