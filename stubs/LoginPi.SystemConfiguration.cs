// Stand-in for the server's client package LoginPi.SystemConfiguration, which is not served here:
// the client and data type the launcher uses, with the members it calls. InMemoryServer answers it.
using System.Threading.Tasks;

namespace LoginPi.SystemConfiguration
{
    public class Configuration
    {
        public string VersionNumber { get; set; }
    }
}

namespace LoginPi.SystemConfiguration.Clients.SystemConfiguration
{
    /// <summary>
    /// The server's call for its configuration.
    /// </summary>
    public interface ISystemConfigurationClient
    {
        Task<Configuration> Get();
    }
}
