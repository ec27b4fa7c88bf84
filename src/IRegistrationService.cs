namespace Launcher.Services
{
    /// <summary>
    /// Registers this launcher to LEM if not yet registered.
    /// </summary>
    public interface IRegistrationService
    {
        /// <summary>
        /// Register this launcher to LEM.
        /// </summary>
        /// <returns>A task.</returns>
        System.Threading.Tasks.Task RegisterLauncher();

        /// <summary>
        /// Ensures this launcher has been registered to LEM
        /// </summary>
        System.Threading.Tasks.Task EnsureRegistration();
    }
}
