/*
 * Keeps one connection window per user session id and moves focus to each in turn. Add and remove
 * change a shared list under its lock. SwitchFocus takes a snapshot of the list sorted by session
 * id, advances a shared index that wraps back to zero, and passes the chosen window to the focus
 * helper. The index is a position, not a window, so adding or removing windows changes which one
 * comes next.
 */
using Launcher.OS.Interfaces;
using Launcher.Resources;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Launcher.Services.ConnectorFocus
{
    public class ConnectorFocusService : Connectors.Contracts.Connector.IConnectorFocusService
    {
        private readonly ILogger _logger;
        private readonly ISwitchFocusHelper _switchFocusHelper;
        /// <summary>
        /// Also serves as the lock object for every read and write of the window list.
        /// </summary>
        private readonly List<ConnectionWindow> _connectionWindows = new List<ConnectionWindow>();

        /// <summary>
        /// A value of -1 means nothing has been focused yet, so the first SwitchFocus call moves
        /// the index to 0.
        /// </summary>
        private int _lastFocusedIndex = -1;


        public ConnectorFocusService(ILogger<ConnectorFocusService> logger, ISwitchFocusHelper switchFocusHelper)
        {
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));

            if (switchFocusHelper == null)
                throw new ArgumentNullException(nameof(switchFocusHelper));

            _logger = logger;
            _switchFocusHelper = switchFocusHelper;
        }


        public void AddConnectorWindow(ConnectionWindow connectionWindow)
        {
            lock (_connectionWindows)
            {
                _logger.LogInformation(TextResources.ConnectorFocus.AddConnectorWindowForUserSession(connectionWindow.UserSessionId));

                // When a session id is already present, the window added first is kept and the new
                // one is dropped silently after the log line.
                var connectorWindowPresent = _connectionWindows.Exists(w => w.UserSessionId == connectionWindow.UserSessionId);
                if (connectorWindowPresent)
                    return;  // for instance edge window appears twice.

                _connectionWindows.Add(connectionWindow);
            }
        }


        public void RemoveConnectorWindow(Guid userSessionId)
        {
            lock (_connectionWindows)
            {
                _logger.LogInformation(TextResources.ConnectorFocus.RemoveConnectorWindowForUserSession(userSessionId));

                var exists = _connectionWindows.Exists(x => x.UserSessionId == userSessionId);
                if (!exists)
                    return;

                // Add keeps session ids unique, so at most one entry can match here.
                var connectionWindow = _connectionWindows.First(x => x.UserSessionId == userSessionId);
                _connectionWindows.Remove(connectionWindow);
            }
        }


        public void SwitchFocus()
        {
            // An empty list ends the call with a trace log and no focus change.
            var hasConnectionWindows = false;
            lock (_connectionWindows)
            {
                if (_connectionWindows.Count > 0)
                {
                    hasConnectionWindows = true;
                }
            }

            if (!hasConnectionWindows)
            {
                _logger.LogTrace(TextResources.ConnectorFocus.NoActiveConnectionWindows());
                return;
            }

            ConnectionWindow[] connectionWindows;
            lock (_connectionWindows)
            {
                // Copy to array and apply a order by to be sure that the order stays the same. This fixes a bug when there are two Edge windows.
                connectionWindows = _connectionWindows.OrderBy(c => c.UserSessionId).ToArray();
            }

            // The last window may have been removed since the count was checked.
            if (connectionWindows.Length == 0)
                return;

            // With three windows and the index at 2, it becomes 3, reaches the length and wraps to
            // 0. If the list shrank from three windows to two while the index was 1, it becomes 2
            // and also wraps to 0.
            _lastFocusedIndex++;
            if (_lastFocusedIndex >= connectionWindows.Length)
            {
                _lastFocusedIndex = 0;
            }

            _switchFocusHelper.SetFocus(connectionWindows[_lastFocusedIndex]);
            // The count is read from the live list, not from the snapshot, so it can differ from
            // the number of windows just cycled through.
            _logger.LogTrace(TextResources.ConnectorFocus.ConnectionWindowsCountAndLastFocusedIndex(_connectionWindows.Count, _lastFocusedIndex));
        }
    }
}
