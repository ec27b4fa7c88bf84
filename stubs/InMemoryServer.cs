// Stand-in for the test server, which commands launchers and is not rebuilt here: one object that
// answers, in memory, every server client the launcher uses, from the data of server.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using LoginPi.Environments.Clients.Environments;
using LoginPi.Environments.Clients.TestRuns;
using LoginPi.Environments.Environments;
using LoginPi.Environments.Environments.Properties;
using LoginPi.Environments.TestRuns;
using LoginPi.LoadTests.Contract;
using LoginPi.LoginEnterprise.Client;
using LoginPi.LoginEnterprise.Contracts.Management.Account;
using LoginPi.LoginEnterprise.Contracts.Runtime.Launcher;
using LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions;
using LoginPi.SystemConfiguration;
using LoginPi.SystemConfiguration.Clients.SystemConfiguration;
using MideZa.Core.Exceptions;
using Microsoft.Extensions.Logging;

namespace Launcher.Stubs
{
    /// <summary>
    /// The server's data, as server.json holds it.
    /// </summary>
    public class ServerData
    {
        public string VersionNumber { get; set; }

        public List<string> DisabledLaunchers { get; set; }

        public Dictionary<Guid, LoginCredentials> Accounts { get; set; }

        public List<TestEnvironment> Environments { get; set; }

        public List<AppTestRun> AppTestRuns { get; set; }

        public List<LoadTestRun> LoadTestRuns { get; set; }

        public List<UserSession> UserSessions { get; set; }

        public static ServerData Load(string path)
        {
            var options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
            return JsonSerializer.Deserialize<ServerData>(File.ReadAllText(path), options);
        }
    }

    public class InMemoryServer : ILauncherProtocolClient, IUserSessionsClient, IEnvironmentsClient, IEnvironmentPropertiesClient, ITestRunsClient, ITestRunService, ISystemConfigurationClient
    {
        private readonly ServerData _data;
        private readonly ILogger _logger;
        private readonly Dictionary<string, LauncherDetails> _launchers = new Dictionary<string, LauncherDetails>();

        public InMemoryServer(ServerData data, ILogger<InMemoryServer> logger)
        {
            _data = data ?? throw new ArgumentNullException(nameof(data));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task RegisterLauncherAsync(LegacyLauncherCreationRequest request)
        {
            lock (_data)
            {
                if (!_launchers.TryGetValue(request.LauncherName, out var launcher))
                {
                    launcher = new LauncherDetails { Name = request.LauncherName, Enabled = !_data.DisabledLaunchers.Contains(request.LauncherName) };
                    _launchers.Add(request.LauncherName, launcher);
                }

                launcher.Properties = request.Properties;
            }

            _logger.LogInformation("Launcher {LauncherName} registered: {Properties}", request.LauncherName, string.Join(", ", request.Properties.Select(p => $"{p.PropertyId}={p.Value}")));
            return Task.CompletedTask;
        }

        public Task<LauncherDetails> GetLauncherByNameAsync(string launcherName)
        {
            return Task.FromResult(FindLauncher(launcherName));
        }

        public Task SetLauncherStatisticsAsync(string launcherName, LauncherStatisticUpdate update)
        {
            FindLauncher(launcherName).Statistics = update;
            _logger.LogInformation("Launcher {LauncherName} statistics: {ActiveSessionsCount} active sessions, {RequestQueueSize} queued", launcherName, update.ActiveSessionsCount, update.RequestQueueSize);
            return Task.CompletedTask;
        }

        public Task<LoginCredentials> GetLoginCredentialsByAccountAsync(Guid accountId)
        {
            lock (_data)
            {
                if (!_data.Accounts.TryGetValue(accountId, out var loginCredentials))
                    throw new NotFoundException("account");

                return Task.FromResult(loginCredentials);
            }
        }

        public Task<UserSession> GetUserSessionByIdAsync(Guid userSessionId)
        {
            lock (_data)
            {
                return Task.FromResult(_data.UserSessions.Find(s => s.UserSessionId == userSessionId));
            }
        }

        public Task AddUserSessionEventAsync(Guid userSessionId, NewUserSessionEvent userSessionEvent)
        {
            lock (_data)
            {
                var userSession = _data.UserSessions.Find(s => s.UserSessionId == userSessionId) ?? throw new NotFoundException("userSession");
                if (userSession.SessionState.IsFinal())
                    throw new InvalidOperationException($"User session {userSessionId} has ended");

                userSession.Events.Add(userSessionEvent);
            }

            _logger.LogInformation("User session {UserSessionId} event {Event}: {ExtraInformation}", userSessionId, userSessionEvent.Event, userSessionEvent.ExtraInformation);
            return Task.CompletedTask;
        }

        public Task<TestEnvironment> GetById(Guid environmentId)
        {
            return Task.FromResult(FindEnvironment(environmentId));
        }

        public Task<EnvironmentProperty[]> GetByEnvironment(Guid environmentId)
        {
            return Task.FromResult(FindEnvironment(environmentId)?.Properties);
        }

        public Task<AppTestRun> GetTestRunById(Guid testRunId, LoginPi.Environments.TestRuns.TestRunIncludeOptions includeOptions)
        {
            lock (_data)
            {
                var testRun = _data.AppTestRuns.Find(r => r.TestRunId == testRunId);
                if (testRun != null)
                    testRun.Environment = FindEnvironment(testRun.EnvironmentId);

                return Task.FromResult(testRun);
            }
        }

        public Task<LoadTestRun> Get(Guid testRunId, LoginPi.LoadTests.Contract.TestRunIncludeOptions includeOptions, CancellationToken cancellationToken)
        {
            lock (_data)
            {
                return Task.FromResult(_data.LoadTestRuns.Find(r => r.Id == testRunId));
            }
        }

        public Task<Configuration> Get()
        {
            return Task.FromResult(new Configuration { VersionNumber = _data.VersionNumber });
        }

        private LauncherDetails FindLauncher(string launcherName)
        {
            lock (_data)
            {
                if (!_launchers.TryGetValue(launcherName, out var launcher))
                    throw new NotFoundException("launcher");

                return launcher;
            }
        }

        private TestEnvironment FindEnvironment(Guid environmentId)
        {
            lock (_data)
            {
                return _data.Environments.Find(e => e.EnvironmentId == environmentId);
            }
        }
    }
}
