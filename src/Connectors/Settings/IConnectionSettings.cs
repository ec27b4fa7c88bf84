using System.Collections.Generic;

namespace Connectors.Contracts.Settings
{
    /// <summary>
    /// Where and how a connector connects a user session.
    /// </summary>
    public interface IConnectionSettings
    {
        /// <summary>
        /// The connector's parameters, by id.
        /// </summary>
        IReadOnlyDictionary<string, string> Parameters { get; }

        /// <summary>
        /// What the connector connects to.
        /// </summary>
        string Target { get; }

        /// <summary>
        /// Seconds after which the connection is reported ended, when set.
        /// </summary>
        int? SendConnectionEndedAfter { get; }
    }
}
