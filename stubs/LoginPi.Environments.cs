// Stand-in for the server's client package LoginPi.Environments, which is not served here: the
// clients and data types the launcher uses, with the members it calls. InMemoryServer answers them.
using System;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using LoginPi.Environments.Connectors;
using LoginPi.Environments.Environments;
using LoginPi.Environments.Environments.Properties;
using LoginPi.Environments.TestRuns;

namespace LoginPi.Environments.Clients.Environments
{
    /// <summary>
    /// The server's calls for environments.
    /// </summary>
    public interface IEnvironmentsClient
    {
        Task<TestEnvironment> GetById(Guid environmentId);
    }

    /// <summary>
    /// The server's calls for the properties of environments.
    /// </summary>
    public interface IEnvironmentPropertiesClient
    {
        Task<EnvironmentProperty[]> GetByEnvironment(Guid environmentId);
    }
}

namespace LoginPi.Environments.Clients.TestRuns
{
    /// <summary>
    /// The server's calls for app test runs.
    /// </summary>
    public interface ITestRunsClient
    {
        Task<AppTestRun> GetTestRunById(Guid testRunId, TestRunIncludeOptions includeOptions);
    }
}

namespace LoginPi.Environments.Environments
{
    public class TestEnvironment
    {
        public Guid EnvironmentId { get; set; }

        public string Name { get; set; }

        public Connector Connector { get; set; }

        public ConnectorParameterValue[] ConnectorParameterValues { get; set; }

        public EnvironmentProperty[] Properties { get; set; }
    }
}

namespace LoginPi.Environments.Environments.Properties
{
    public class EnvironmentProperty
    {
        public string EnvironmentPropertyId { get; set; }

        public string Value { get; set; }
    }
}

namespace LoginPi.Environments.Connectors
{
    public class Connector
    {
        public string ConnectorId { get; set; }
    }

    /// <summary>
    /// The value of a connector parameter of a kind other than basic; in JSON, "$type": "basic"
    /// makes it a BasicConnectorParameterValue.
    /// </summary>
    [JsonDerivedType(typeof(BasicConnectorParameterValue), "basic")]
    public class ConnectorParameterValue
    {
        public string ParameterId { get; set; }
    }

    public class BasicConnectorParameterValue : ConnectorParameterValue
    {
        public string Value { get; set; }
    }
}

namespace LoginPi.Environments.TestRuns
{
    public enum TestRunIncludeOptions
    {
        IncludeEnvironment
    }

    public class AppTestRun
    {
        public Guid TestRunId { get; set; }

        public Guid EnvironmentId { get; set; }

        public TestEnvironment Environment { get; set; }
    }
}
