using System;
using System.Net.Http;

namespace QuariDor.Licensing.Services.Base
{
    /// <summary>
    /// Base implementation for service that calls a remote backend server
    /// </summary>
    public abstract class BaseUrlService
    {
        #region Protected fields

        protected string _baseUrl;
        protected readonly HttpClient httpClient;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseUrlService"/> class.
        /// </summary>
        /// <param name="baseUrl">The base URL of the remote server.</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="baseUrl"/> is null or empty.</exception>
        protected BaseUrlService(string baseUrl)
        {
            // An empty string is rejected the same way as null, and both throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(baseUrl))
            {
                throw new ArgumentNullException(nameof(baseUrl));
            }

            _baseUrl = baseUrl;
            // Every derived service instance gets its own HttpClient here, even if it uses a
            // different client of its own.
            httpClient = new HttpClient();
        }

        #endregion

    }
}
