/*
 * Declares an asynchronous fetch of a PeVolitilityResultDto for a date string and stock symbol.
 */
using QuariDor.Dtos.Dtos.Json.PeVolitility;
using System.Threading.Tasks;

namespace QuariDor.Repositories.PeVolitility {
    public interface IPeVolitilityRepository {
        Task<PeVolitilityResultDto> GetPeVolitilityAsync(string date, string stockSymbol);
    }
}
