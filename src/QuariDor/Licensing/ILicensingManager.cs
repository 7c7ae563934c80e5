using QuariDor.Domain.Trial;
using QuariDor.Dtos.Dtos.Json.Checkout;
using QuariDor.Dtos.Dtos.Json.RedeemLicense.Response;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace QuariDor.Licensing
{
    /// <summary>
    /// Manages current application licensing state.
    /// </summary>
    public interface ILicensingManager
    {
        /// <summary>
        /// Triggered when the activation status changes
        /// </summary>
        event EventHandler<bool> ActivationStatusChanged;

        /// <summary>
        /// Gets the current trial status.
        /// </summary>
        TrialStatus TrialStatus { get; }

        /// <summary>
        /// Gets a value indicating whether the app is activated.
        /// </summary>
        bool IsActivated { get; }

        /// <summary>
        /// Determines whether the trial has expired.
        /// Determines whether the actions defined in the water matrix screen 
        /// should be disabled based on trial status.
        /// </summary>
        /// <returns>
        /// <c>false</c> if the app is activated or the trial is still valid;
        /// otherwise, <c>true</c>.
        /// </returns>
        bool IsTrialExpired();

        /// <summary>
        /// Retrieves the checkout URL, launching the external browser
        /// on success
        /// </summary>
        /// <returns>
        /// A <see cref="Task{TResult}"/> containing the <see cref="CheckoutResultDto"/>.
        /// </returns>
        Task<CheckoutResultDto> OpenCheckoutUrlInExternalBrowser();

        /// <summary>
        /// Activates the software with the provided license key
        /// </summary>
        /// <param name="licenseKey">The license key from the LemonSqueezy website associated with the user</param>
        Task<RedeemLicenseResultDto> ActivateLicense(string licenseKey);
    }
}
