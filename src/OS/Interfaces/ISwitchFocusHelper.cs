namespace Launcher.OS.Interfaces
{
    /// <summary>
    /// Brings a connection window to the front of the desktop.
    /// </summary>
    public interface ISwitchFocusHelper
    {
        /// <summary>
        /// Gives the window the focus.
        /// </summary>
        /// <param name="connectionWindow">The window to focus.</param>
        void SetFocus(ConnectionWindow connectionWindow);
    }
}
