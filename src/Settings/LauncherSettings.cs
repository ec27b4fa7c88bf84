using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace Launcher.Settings
{
    /// <summary>
    /// The launcher's name and server from launcher.json, and the details of this machine and run
    /// that the launcher registers with.
    /// </summary>
    public class LauncherSettings
    {
        public string LauncherName { get; set; }

        public Uri ServerUrl { get; set; }

        public bool RestartMachineOnError { get; set; }

        public string MachineName { get; set; } = Environment.MachineName;

        public string Fqdn { get; set; } = GetFqdn();

        public string OSVersion { get; set; } = RuntimeInformation.OSDescription;

        public string LauncherVersion { get; set; } = typeof(LauncherSettings).Assembly.GetName().Version.ToString();

        public Guid RunId { get; } = Guid.NewGuid();

        private static string GetFqdn()
        {
            // A machine outside any domain has an empty domain name: its host name stands alone.
            var domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            return string.IsNullOrEmpty(domainName) ? Environment.MachineName : $"{Environment.MachineName}.{domainName}";
        }
    }
}
