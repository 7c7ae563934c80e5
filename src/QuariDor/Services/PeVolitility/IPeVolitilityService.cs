using System.Threading.Tasks;
using QuariDor.Domain.PeVolitility;

namespace QuariDor.Services.PeVolitility
{
    /// <summary>
    /// provides methods to retrieve PE volitility data.
    /// </summary>
    public interface IPeVolitilityService
    {
        /// <summary>
        /// Retrieves the PE volitility for a given stock and date.
        /// </summary>
        /// <param name="date">The date for which to retrieve the PE volitility.</param>
        /// <param name="stockSymbol">The stock symbol for which to retrieve the PE volitility.</param>
        /// <returns>A task representing the asynchronous operation, with a result of the PE volitility.</returns>
        Task<PeVolitilityResult> GetPeVolitilityAsync(string date, string stockSymbol);
    }
}
