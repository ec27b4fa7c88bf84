/*
 * Registers the launcher with the server under its configured name and reports the result to the
 * activity view model. RegisterLauncher is the full path: it sends a registration request built by
 * Create, then reads the launcher back by name to learn whether it is enabled. EnsureRegistration
 * repeats only the registration request and leaves the enabled state and the view model untouched.
 * Both read the name and machine details from the shared LauncherSettings instance on every call.
 */
using System;
using System.Threading.Tasks;
using LoginPi.LoginEnterprise.Client;
using Launcher.Resources;
using Launcher.Services.ActivityViewModel;
using Launcher.Settings;
using LoginPi.LoginEnterprise.Contracts.Runtime.Launcher;
using Microsoft.Extensions.Logging;

namespace Launcher.Services
{
    public class RegistrationService : IRegistrationService
    {
        private readonly IActivityViewModel _activityViewModel;
        private readonly ILauncherProtocolClient _launcherProtocolClient;
        private readonly LauncherSettings _launcherSettings;
        private readonly ILogger _logger;

        /// <summary>
        /// Each dependency is required; a null argument throws ArgumentNullException naming it
        /// before any field is set.
        /// </summary>
        public RegistrationService(ILauncherProtocolClient launcherProtocolClient, LauncherSettings launcherSettings, IActivityViewModel activityViewModel, ILogger<RegistrationService> logger)
        {
            if (launcherProtocolClient == null)
                throw new ArgumentNullException(nameof(launcherProtocolClient));

            if (launcherSettings == null)
                throw new ArgumentNullException(nameof(launcherSettings));

            if (activityViewModel == null)
                throw new ArgumentNullException(nameof(activityViewModel));

            if (logger == null)
                throw new ArgumentNullException(nameof(logger));

            _launcherProtocolClient = launcherProtocolClient;
            _launcherSettings = launcherSettings;
            _activityViewModel = activityViewModel;
            _logger = logger;
        }

        public async Task RegisterLauncher()
        {
            _logger.LogInformation(TextResources.Launcher.ConnectingToServer());

            var launcherName = _launcherSettings.LauncherName;
            _activityViewModel.LauncherName = launcherName;

            // The lookup below queries the same name that this call has just registered.
            await Create(launcherName);

            var launcher = await _launcherProtocolClient.GetLauncherByNameAsync(launcherName);
            // The view model flag is the inverse of Enabled, so a disabled launcher both sets
            // LauncherIsDisabled and logs the update warning.
            _activityViewModel.LauncherIsDisabled = !launcher.Enabled;
            if (!launcher.Enabled)
                _logger.LogWarning(TextResources.Launcher.LauncherNeedsUpdate());

            _logger.LogInformation(TextResources.Launcher.ConnectedToServer(launcherName));
        }

        public async Task EnsureRegistration()
        {
            var launcherName = _launcherSettings.LauncherName;

            await Create(launcherName);
        }

        /// <summary>
        /// Every call sends the same five properties in a fixed order; OSVersion becomes "Unknown"
        /// when the setting is null, empty or whitespace, and RunId is sent as its string form.
        /// </summary>
        private async Task Create(string launcherName)
        {
            var machineName = CreateLauncherProperty("MachineName", _launcherSettings.MachineName);
            var fqdn = CreateLauncherProperty("fqdn", _launcherSettings.Fqdn);
            var osVersion = CreateLauncherProperty("OSVersion", !string.IsNullOrWhiteSpace(_launcherSettings.OSVersion) ? _launcherSettings.OSVersion : "Unknown");
            var version = CreateLauncherProperty("LauncherVersion", _launcherSettings.LauncherVersion);
            var runId = CreateLauncherProperty("RunId", _launcherSettings.RunId.ToString());

            var request = new LegacyLauncherCreationRequest
            {
                LauncherName = launcherName,
                Properties = new[] { machineName, fqdn, osVersion, version, runId },
            };

            await _launcherProtocolClient.RegisterLauncherAsync(request);
        }

        private static LegacyLauncherProperty CreateLauncherProperty(string propertyId, string value)
        {
            return new LegacyLauncherProperty
            {
                PropertyId = propertyId,
                Value = value
            };
        }
    }
}
