using System;

namespace Launcher.OS.Interfaces
{
    /// <summary>
    /// The window a connector opened for one user session.
    /// </summary>
    public class ConnectionWindow
    {
        public ConnectionWindow(Guid userSessionId)
        {
            UserSessionId = userSessionId;
        }

        public Guid UserSessionId { get; }
    }
}
