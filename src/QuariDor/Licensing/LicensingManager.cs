using QuariDor.Dtos.Dtos.Json.Checkout;
using QuariDor.Dtos.Dtos.Json.RedeemLicense.Response;
using QuariDor.Domain.Trial;
using QuariDor.Licensing.Services.Checkout;
using QuariDor.Licensing.Services.Licensing;
using QuariDor.Licensing.Services.Trial;
using QuariDor.Repositories.Trial;
using QuariDor.Utils.Browser;
using QuariDor.Utils.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace QuariDor.Licensing
{
    /// <summary>
    /// Manages current application licensing state.
    /// </summary>
    public class LicensingManager : ILicensingManager
    {
        /// <summary>
        /// Each dependency is checked for null before any field is assigned, so a half-built
        /// manager is never left behind.
        /// </summary>
        private readonly ITrialService _trialService;
        private readonly ICheckoutService _checkoutService;
        private readonly ILicensingService _licensingService;
        private readonly IWindowsRegistryRepository _windowsRegistryRepository;
        private readonly IBrowserLauncher _browserLauncher;

        /// <summary>
        /// Triggered when the activation status changes
        /// </summary>
        public event EventHandler<bool> ActivationStatusChanged;

        /// <summary>
        /// Gets the current trial status.
        /// </summary>
        public TrialStatus TrialStatus { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the app is activated.
        /// </summary>
        public bool IsActivated { get; private set; }


        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LicensingManager"/> class.
        /// </summary>
        /// <param name="trialService">The trial service</param>
        /// <param name="windowsRegistryRepository">The windows registry repository</param>
        /// <param name="licensingService">The licensing service</param>
        /// <param name="checkoutService">The checkout service</param>
        /// <param name="browserLauncher">The browser launcher</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if <paramref name="trialService"/>,
        /// <paramref name="windowsRegistryRepository"/>, <paramref name="licensingService"/>,
        /// <paramref name="checkoutService"/> or <paramref name="browserLauncher"/> is null.
        /// </exception>
        public LicensingManager(
            ITrialService trialService,
            IWindowsRegistryRepository windowsRegistryRepository,
            ILicensingService licensingService,
            ICheckoutService checkoutService,
            IBrowserLauncher browserLauncher)
        {
            trialService.IfNullThrowArgumentNullException();
            windowsRegistryRepository.IfNullThrowArgumentNullException();
            licensingService.IfNullThrowArgumentNullException();
            checkoutService.IfNullThrowArgumentNullException();
            browserLauncher.IfNullThrowArgumentNullException();

            _trialService = trialService;
            _windowsRegistryRepository = windowsRegistryRepository;
            _licensingService = licensingService;
            _checkoutService = checkoutService;
            _browserLauncher = browserLauncher;

            // The constructor starts the trial on first run. Building this manager writes a trial
            // start time to storage if none exists yet.
            TrialStatus = trialService.EnsureTrialInitializedAndGetStatus();

            // Activation is read once here and is not re-read afterwards. Later changes come only
            // through ActivateLicense in this instance.
            IsActivated = _windowsRegistryRepository.IsActivated();
        }

        #endregion



        #region Public Methods

        /// <summary>
        /// Determines whether the trial has expired.
        /// Determines whether the actions defined in the water matrix screen 
        /// should be disabled based on trial status.
        /// </summary>
        /// <returns>
        /// <c>false</c> if the app is activated or the trial is still valid;
        /// otherwise, <c>true</c>.
        /// </returns>
        public bool IsTrialExpired()
        {
            // The status was captured when this manager was built, so a trial that runs out while
            // the app stays open still reads as not expired. Activation always overrides expiry.
            return TrialStatus.IsExpired && !IsActivated;
        }

        /// <summary>
        /// Retrieves the checkout URL, launching the external browser
        /// on success
        /// </summary>
        /// <returns>
        /// A <see cref="Task{TResult}"/> containing the <see cref="CheckoutResultDto"/>.
        /// </returns>
        public async Task<CheckoutResultDto> OpenCheckoutUrlInExternalBrowser()
        {
            // All failures come back inside the result object, so the browser is launched only
            // when Success is true.
            CheckoutResultDto resultDto = await _checkoutService.GetCheckoutUrl();

            if (resultDto.Success)
            {
                // Data.CheckoutUrl is only dereferenced on success, where CheckoutService has
                // already rejected a null dto or a blank URL.
                _browserLauncher.OpenExternalBrowser(resultDto.Data.CheckoutUrl);
            }

            // The same result is returned whether or not the browser opened, so the caller can
            // show ErrorMessage on failure.
            return resultDto;
        }

        /// <summary>
        /// Activates the software with the provided license key
        /// </summary>
        /// <param name="licenseKey">The license key from the LemonSqueezy website associated with the user</param>
        public async Task<RedeemLicenseResultDto> ActivateLicense(string licenseKey)
        {
            // The instance name sent to the server is always the fixed literal "registrationId",
            // whatever the machine or user.
            RedeemLicenseResultDto resultDto = await _licensingService.RedeemLicenseKeyAsync(licenseKey, "registrationId");

            if (resultDto.IsSuccess)
            {
                // The in-memory flag, the stored flag and the event change together and only on
                // success. A failed redeem leaves the previous activation state untouched.
                IsActivated = true;
                _windowsRegistryRepository.SaveActivated();
                // The event is raised on whatever thread resumed after the await. Subscribers that
                // touch UI may need to marshal.
                this.ActivationStatusChanged?.Invoke(this, true);
            }
            
            return resultDto;
        }
        #endregion
    }
}
