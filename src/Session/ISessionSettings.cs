/*
 * Read-only view of a session's credentials, connection settings, connector type and environment.
 */
using System;
using Connectors.Contracts.Settings;

namespace Launcher.Services.Session
{
    public interface ISessionSettings
    {
        ICredentials Credentials { get; }
        IConnectionSettings ConnectionSettings { get; }
        string ConnectorType { get; }
        string Environment { get; }
    }
}
