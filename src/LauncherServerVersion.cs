namespace Launcher.Services
{
    /// <summary>
    /// The launcher and server versions, shared by everything that shows them.
    /// </summary>
    public class LauncherServerVersion
    {
        public string Value { get; set; }
    }
}
