namespace Launcher.Services
{
    /// <summary>
    /// Fetches the LEM server url and version.
    /// </summary>
    public interface IServerVersionService
    {
        /// <summary>
        /// Fetch the LEM server url and version
        /// </summary>
        /// <returns>A task.</returns>
        System.Threading.Tasks.Task UpdateServerUrlAndVersion();
    }
}
