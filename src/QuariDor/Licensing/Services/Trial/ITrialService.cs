using QuariDor.Domain.Trial;

namespace QuariDor.Licensing.Services.Trial
{
    /// <summary>
    /// Defines the contract for managing the application's trial lifecycle.
    /// Responsible for initializing and accessing trial state.
    /// </summary>
    public interface ITrialService
    {
        /// <summary>
        /// Gets the current trial status without initializing
        /// a new trial if one does not already exist.
        /// </summary>
        /// <returns>The current trial status snapshot.</returns>
        TrialStatus GetTrialStatus();

        /// <summary>
        /// Ensures that the current trial is initialized and returns
        /// the trial status evaluated at the current time.
        /// </summary>
        /// <returns>The current trial status snapshot.</returns>
        TrialStatus EnsureTrialInitializedAndGetStatus();

        /// <summary>
        /// Clears all persisted trial state, allowing a new trial
        /// to begin on the next initialization call.
        /// </summary>
        void ClearTrialState();
    }
}
