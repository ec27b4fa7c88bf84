/*
 * Holds a connector's parameters and target, both fixed by the constructor as passed, plus
 * SendConnectionEndedAfter, which stays null unless someone assigns it.
 */
using System.Collections.Generic;

namespace Connectors.Contracts.Settings
{
    public class ConnectionSettings : IConnectionSettings
    {
        public ConnectionSettings(IReadOnlyDictionary<string, string> parameters, string target)
        {
            Parameters = parameters;
            Target = target;
        }

        public IReadOnlyDictionary<string, string> Parameters { get; }

        public string Target { get; }

        public int? SendConnectionEndedAfter { get; set; }
    }
}
