using System;

namespace QuariDor.Licensing.Services.Time
{
    /// <summary>
    /// Provides access to the current system UTC time.
    /// </summary>
    public interface IDateTimeProvider
    {
        /// <summary>
        /// Gets the current UTC date and time.
        /// </summary>
        DateTime UtcNow { get; }
    }
}
