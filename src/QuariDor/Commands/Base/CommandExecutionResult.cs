/*
 * Immutable outcome of a licensed command, created only through two static factories.
 */
namespace QuariDor.Commands.Base
{
    /// <summary>
    /// The constructor is private, so the only reachable states are executed (true, false) and
    /// blocked by license (false, true); the two flags are never both true or both false.
    /// </summary>
    public sealed class CommandExecutionResult
    {
        public bool WasExecuted { get; }
        public bool WasBlockedByLicense { get; }

        private CommandExecutionResult(bool wasExecuted, bool wasBlockedByLicense)
        {
            WasExecuted = wasExecuted;
            WasBlockedByLicense = wasBlockedByLicense;
        }

        public static CommandExecutionResult Executed()
        {
            return new CommandExecutionResult(
                wasExecuted: true,
                wasBlockedByLicense: false
            );
        }

        public static CommandExecutionResult BlockedByLicense()
        {
            return new CommandExecutionResult(
                wasExecuted: false,
                wasBlockedByLicense: true
            );
        }
    }
}
