// Stand-in for the desktop's focus helper: the real one brings the window to the front through
// Windows, which these machines lack. This one remembers the window and logs its user session.
using System;
using Launcher.OS.Interfaces;
using Microsoft.Extensions.Logging;

namespace Launcher.OS
{
    public class SwitchFocusHelper : ISwitchFocusHelper
    {
        private readonly ILogger _logger;

        public SwitchFocusHelper(ILogger<SwitchFocusHelper> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public ConnectionWindow FocusedWindow { get; private set; }

        public void SetFocus(ConnectionWindow connectionWindow)
        {
            FocusedWindow = connectionWindow;
            _logger.LogInformation("Focus on the window of user session {UserSessionId}", connectionWindow.UserSessionId);
        }
    }
}
