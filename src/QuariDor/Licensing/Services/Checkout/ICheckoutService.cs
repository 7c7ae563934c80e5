using QuariDor.Dtos.Dtos.Json.Checkout;
using System.Linq;
using System.Threading.Tasks;

namespace QuariDor.Licensing.Services.Checkout
{
    /// <summary>
    /// Service responsible to handle checkout requests
    /// </summary>
    public interface ICheckoutService
    {
        /// <summary>
        /// Asynchronously retrieves the checkout URL from the billing service.
        /// </summary>
        /// <returns>
        /// A Task containing a CheckoutResultDto with the operation result.
        /// </returns>
        Task<CheckoutResultDto> GetCheckoutUrl();
    }
}
