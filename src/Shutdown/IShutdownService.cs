using Launcher.Services.ActivityViewModel;
using Microsoft.Extensions.Logging;

namespace Launcher.Services.Shutdown
{
    /// <summary>
    /// This interface defines the services responsible for shutting down the program. 
    /// </summary>
    public interface IShutdownService
    {
        /// <summary>
        /// True once a shutdown or terminate has started, so callers can stop starting new work.
        /// </summary>
        bool IsShuttingDown { get; }

        /// <summary>
        /// Flag that states if the machine should restart on an error. 
        /// </summary>
        bool RestartMachineOnError { get; set; }

        /// <summary>
        /// Initialize ShutdownService.
        /// </summary>
        /// <param name="logger"> An instance of ILogger. </param>
        /// <param name="activityViewModel"> An instance of the activityViewModel. </param>
        void Initialize(ILogger<IShutdownService> logger, IActivityViewModel activityViewModel);

        /// <summary>
        /// Executes the shutdown process. 
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Executes the quasi-emergency shutdown process
        /// </summary>
        void Terminate();
    }
}
