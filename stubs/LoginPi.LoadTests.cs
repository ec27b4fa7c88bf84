// Stand-in for the server's client package LoginPi.LoadTests.Contract, which is not served here:
// the client and data types the launcher uses, with the members it calls. InMemoryServer answers it.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LoginPi.LoadTests.Contract
{
    /// <summary>
    /// The server's calls for load test runs.
    /// </summary>
    public interface ITestRunService
    {
        Task<LoadTestRun> Get(Guid testRunId, TestRunIncludeOptions includeOptions, CancellationToken cancellationToken);
    }

    public enum TestRunIncludeOptions
    {
        All
    }

    public class LoadTestRun
    {
        public Guid Id { get; set; }

        public LoadTestEnvironment Environment { get; set; }
    }

    public class LoadTestEnvironment
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string ConnectorId { get; set; }

        public Dictionary<string, string> ConnectorParameterValues { get; set; }
    }
}
