/*
 * Builds the fixed English texts that the launcher's services log, grouped in nested static
 * classes by area. Each method only formats its arguments into a new string and keeps no state.
 */
using System;

namespace Launcher.Resources
{
    /// <summary>
    /// The log lines of the launcher's services, built from their arguments.
    /// </summary>
    public static class TextResources
    {
        public static class ConnectorFocus
        {
            public static string AddConnectorWindowForUserSession(Guid userSessionId)
            {
                // A Guid is interpolated with its default format of hyphen-separated hex digits,
                // in both this and the removal text.
                return $"Adding the connection window for user session {userSessionId}";
            }

            public static string RemoveConnectorWindowForUserSession(Guid userSessionId)
            {
                return $"Removing the connection window for user session {userSessionId}";
            }

            public static string NoActiveConnectionWindows()
            {
                return "No active connection windows";
            }

            /// <summary>
            /// For example, (3, 1) gives "3 connection windows, focused index 1". The index is
            /// printed as passed, with no range check against the count.
            /// </summary>
            public static string ConnectionWindowsCountAndLastFocusedIndex(int count, int lastFocusedIndex)
            {
                return $"{count} connection windows, focused index {lastFocusedIndex}";
            }
        }

        public static class Launcher
        {
            public static string ConnectingToServer()
            {
                return "Connecting to the server";
            }

            public static string ConnectedToServer(string launcherName)
            {
                return $"Connected to the server as launcher {launcherName}";
            }

            public static string LauncherNeedsUpdate()
            {
                return "The server has disabled this launcher: it needs an update";
            }
        }

        public static class Shutdown
        {
            public static string AlreadyRestarting()
            {
                return "The launcher is already restarting";
            }

            public static string RestartingMachine()
            {
                return "Restarting machine";
            }

            public static string RestartingLauncher()
            {
                return "Restarting launcher";
            }

            /// <summary>
            /// Wraps any action text. For example, (RestartingMachine(), 30) gives "Restarting
            /// machine in 30 seconds".
            /// </summary>
            public static string ActionInSeconds(string action, int seconds)
            {
                return $"{action} in {seconds} seconds";
            }

            public static string RestartFailed(string message)
            {
                // Interpolation renders a null message as empty, so RestartFailed(null) gives "The
                // restart failed: ".
                return $"The restart failed: {message}";
            }
        }

        public static class Bootstrapping
        {
            /// <summary>
            /// Only prefixes the version as given. A null version leaves just "Launcher version ",
            /// and the same holds for the server version below.
            /// </summary>
            public static string LoginPiLauncherVersion(string version)
            {
                return $"Launcher version {version}";
            }

            public static string LoginPiServerVersion(string version)
            {
                return $"Server version {version}";
            }
        }
    }
}
