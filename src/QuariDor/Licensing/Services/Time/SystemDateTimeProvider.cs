using System;
using System.Linq;

namespace QuariDor.Licensing.Services.Time
{
    /// <summary>
    /// Provides access to the real system UTC time.
    /// </summary>
    public sealed class SystemDateTimeProvider : IDateTimeProvider
    {
        /// <summary>
        /// Gets the current UTC date and time from the system.
        /// </summary>
        public DateTime UtcNow => DateTime.UtcNow;
    }
}
