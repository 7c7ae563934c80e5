using QuariDor.Master.Context.Frozen;

namespace QuariDor.Services.Refresh
{
    /// <summary>
    /// Provides functionality to apply dynamic color bands to numeric cells based on user-defined thresholds.
    /// </summary>
    public interface IRefreshBandsService
    {
        /// <summary>
        /// Applies color bands to numeric cells based on judgement rules.
        /// </summary>
        /// <param name="frozenContext">The frozen window context containing the worksheet information.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="frozenContext"/> is null.</exception>
        void RefreshBands(IFrozenContext frozenContext);
    }
}
