/*
 * Records what the launcher reports for display by logging each change, since no window draws it.
 * Every property setter passes its new value through Show, which writes one information line of
 * the property name and value and then hands the value back to be stored. Getters return the last
 * value set; strings start as null and flags as false until a setter runs. UserSessionEnded only
 * logs the id and keeps no state.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Launcher.Services.ActivityViewModel
{
    /// <summary>
    /// Holds what the activity window shows. That window is not part of this code, so each change,
    /// and each ended user session, is written as one line to the log instead.
    /// </summary>
    public class ActivityViewModel : IActivityViewModel
    {
        private readonly ILogger _logger;
        private string _launcherName;
        private bool _launcherIsDisabled;
        private string _serverVersion;
        private string _serverHost;
        private bool _isShuttingDown;

        public ActivityViewModel(ILogger<ActivityViewModel> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public string LauncherName
        {
            get { return _launcherName; }
            set { _launcherName = Show(nameof(LauncherName), value); }
        }

        public bool LauncherIsDisabled
        {
            get { return _launcherIsDisabled; }
            set { _launcherIsDisabled = Show(nameof(LauncherIsDisabled), value); }
        }

        public string ServerVersion
        {
            get { return _serverVersion; }
            set { _serverVersion = Show(nameof(ServerVersion), value); }
        }

        public string ServerHost
        {
            get { return _serverHost; }
            set { _serverHost = Show(nameof(ServerHost), value); }
        }

        public bool IsShuttingDown
        {
            get { return _isShuttingDown; }
            set { _isShuttingDown = Show(nameof(IsShuttingDown), value); }
        }

        public void UserSessionEnded(Guid userSessionId)
        {
            _logger.LogInformation("User session {UserSessionId} ended", userSessionId);
        }

        /// <summary>
        /// Logs first and then returns the value unchanged, so a setter can log and store in one
        /// expression. There is no equality check, so setting the same value twice logs two lines.
        /// For example, setting ServerHost to "h:8080" logs "ServerHost: h:8080".
        /// </summary>
        private T Show<T>(string name, T value)
        {
            _logger.LogInformation("{Name}: {Value}", name, value);
            return value;
        }
    }
}
