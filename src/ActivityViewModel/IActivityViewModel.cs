using System;

namespace Launcher.Services.ActivityViewModel
{
    /// <summary>
    /// What the launcher's activity window shows.
    /// </summary>
    public interface IActivityViewModel
    {
        /// <summary>
        /// The name this launcher registered under.
        /// </summary>
        string LauncherName { get; set; }

        /// <summary>
        /// True when the server has disabled this launcher.
        /// </summary>
        bool LauncherIsDisabled { get; set; }

        /// <summary>
        /// The server's version.
        /// </summary>
        string ServerVersion { get; set; }

        /// <summary>
        /// The server's host, with its port when that is not the default.
        /// </summary>
        string ServerHost { get; set; }

        /// <summary>
        /// True once the launcher is restarting or rebooting the machine.
        /// </summary>
        bool IsShuttingDown { get; set; }

        /// <summary>
        /// Shows that a user session has ended.
        /// </summary>
        /// <param name="userSessionId">The id of the ended user session.</param>
        void UserSessionEnded(Guid userSessionId);
    }
}
