/*
 * Base for commands that pass a license gate. Subclasses call CanExecuteLicensedAction first and
 * then return Executed or BlockedByLicense, which wrap the CommandExecutionResult factories so
 * subclasses never build results themselves.
 */
using QuariDor.Licensing;
using QuariDor.Master.Context.Window;
using QuariDor.Utils.Extensions;

namespace QuariDor.Commands.Base
{
    public abstract class LicensedBaseCommand
    {
        private readonly ILicensingManager _licensingManager;

        protected LicensedBaseCommand(ILicensingManager licensingManager)
        {
            licensingManager.IfNullThrowArgumentNullException();

            _licensingManager = licensingManager;
        }

        /// <summary>
        /// Activation is checked before trial expiry, so an activated product never reaches
        /// IsTrialExpired. Only the case that is not activated and has an expired trial fires the
        /// registration request and returns false.
        /// </summary>
        protected bool CanExecuteLicensedAction(IWindowContext windowContext)
        {
            windowContext.IfNullThrowArgumentNullException();

            // Commands stay agnostic:
            // - product ok / trial ok -> run
            // - trial expired         -> request license registration

            if (_licensingManager.IsActivated)
            {
                return true;
            }

            if (!_licensingManager.IsTrialExpired())
            {
                return true;
            }

            // The request is raised before returning false, so a caller only has to return the
            // blocked result.
            windowContext.FireLicenseRegisterRequested();
            return false;
        }

        protected CommandExecutionResult BlockedByLicense()
        {
            return CommandExecutionResult.BlockedByLicense();
        }

        protected CommandExecutionResult Executed()
        {
            return CommandExecutionResult.Executed();
        }
    }
}
