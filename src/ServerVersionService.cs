/*
 * Fetches the server's system configuration and publishes the server host and version to the
 * activity view model, the shared LauncherServerVersion holder and the log.
 */
using System.Threading.Tasks;
using Launcher.Resources;
using Launcher.Services.ActivityViewModel;
using Launcher.Settings;
using LoginPi.SystemConfiguration;
using LoginPi.SystemConfiguration.Clients.SystemConfiguration;
using Microsoft.Extensions.Logging;

namespace Launcher.Services
{
    public class ServerVersionService : IServerVersionService
    {
        private readonly IActivityViewModel _activityViewModel;
        private readonly LauncherSettings _launcherSettings;
        private readonly ISystemConfigurationClient _systemConfigurationClient;
        private readonly LauncherServerVersion _version;
        private readonly ILogger _logger;

        public ServerVersionService(IActivityViewModel activityViewModel, LauncherSettings launcherSettings, ISystemConfigurationClient systemConfigurationClient, LauncherServerVersion version, ILogger<ServerVersionService> logger)
        {
            _activityViewModel = activityViewModel;
            _launcherSettings = launcherSettings;
            _systemConfigurationClient = systemConfigurationClient;
            _version = version;
            _logger = logger;
        }

        /// <summary>
        /// Each call fetches the configuration afresh; if Get throws, nothing below is updated.
        /// </summary>
        public async Task UpdateServerUrlAndVersion()
        {
            Configuration systemConfiguration = await _systemConfigurationClient.Get();
            string serverHost = _launcherSettings.ServerUrl.Host;
            // The port is appended only when it differs from the scheme's default, so an https URL
            // on port 443 shows just the host name, while port 8443 gives host:8443.
            if (!_launcherSettings.ServerUrl.IsDefaultPort)
                serverHost += $":{_launcherSettings.ServerUrl.Port}";
            _activityViewModel.ServerVersion = systemConfiguration.VersionNumber;
            _activityViewModel.ServerHost = serverHost;
            var launcherVersion = TextResources.Bootstrapping.LoginPiLauncherVersion(_launcherSettings.LauncherVersion);
            var serverVersion = TextResources.Bootstrapping.LoginPiServerVersion(systemConfiguration.VersionNumber);
            // The two localized lines are joined with CRLF into one value, launcher version first,
            // while each is logged on its own.
            _version.Value = $"{launcherVersion}\r\n{serverVersion}";
            _logger.LogInformation(launcherVersion);
            _logger.LogInformation(serverVersion);
        }
    }
}
