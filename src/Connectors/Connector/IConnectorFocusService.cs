using System;
using Launcher.OS.Interfaces;

namespace Connectors.Contracts.Connector
{
    /// <summary>
    /// Keeps the connection windows of the running user sessions and rotates the focus between them.
    /// </summary>
    public interface IConnectorFocusService
    {
        /// <summary>
        /// Adds the window of a user session.
        /// </summary>
        /// <param name="connectionWindow">The window to add.</param>
        void AddConnectorWindow(ConnectionWindow connectionWindow);

        /// <summary>
        /// Removes the window of a user session.
        /// </summary>
        /// <param name="userSessionId">The id of the user session.</param>
        void RemoveConnectorWindow(Guid userSessionId);

        /// <summary>
        /// Moves the focus to the next window.
        /// </summary>
        void SwitchFocus();
    }
}
