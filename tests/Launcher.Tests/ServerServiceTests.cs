/*
 * Drives the launcher's server-facing services against InMemoryServer, built from the shipped
 * server.json, which answers every client interface they take. xUnit builds a new instance per
 * test, so changes to _data or _settings stay within one test. Results are checked by reading back
 * what the server now holds, such as launcher properties, statistics and session events, or what
 * ActivityViewModel shows and logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Launcher.Services;
using Launcher.Services.ActivityViewModel;
using Launcher.Services.LoadBalancing;
using Launcher.Services.Session;
using Launcher.Settings;
using Launcher.Stubs;
using LoginPi.LoginEnterprise.Contracts.Runtime;
using LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions;
using MideZa.Core.Exceptions;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Launcher.Tests
{
    /// <summary>
    /// The services that talk to the server, with the server stand-in and its shipped data as their
    /// every client.
    /// </summary>
    public class ServerServiceTests
    {
        /// <summary>
        /// The tests expect these ids in server.json as a load test, an easy test and an app test
        /// that has already ended; the last is refused events and dropped by verification.
        /// </summary>
        private static readonly Guid LoadTestSession = Guid.Parse("10000000-0000-0000-0000-000000000001");
        private static readonly Guid EasyTestSession = Guid.Parse("10000000-0000-0000-0000-000000000002");
        private static readonly Guid FinishedAppTestSession = Guid.Parse("10000000-0000-0000-0000-000000000003");

        private readonly ServerData _data = ServerData.Load(Path.Combine(AppContext.BaseDirectory, "server.json"));
        private readonly InMemoryServer _server;
        /// <summary>
        /// Keeps formatted log lines so the load-balancing test can find the line saying a session
        /// ended.
        /// </summary>
        private readonly ListLogger<ActivityViewModel> _activityLog = new ListLogger<ActivityViewModel>();
        private readonly ActivityViewModel _activityViewModel;
        private readonly LauncherSettings _settings = new LauncherSettings { LauncherName = "launcher-01", ServerUrl = new Uri("https://localhost:8443/") };
        private readonly SessionService _sessionService;

        public ServerServiceTests()
        {
            _server = new InMemoryServer(_data, NullLogger<InMemoryServer>.Instance);
            _activityViewModel = new ActivityViewModel(_activityLog);
            // The one server object is passed for all six client parameters.
            _sessionService = new SessionService(_server, _server, _server, _server, _server, _server);
        }

        private Task RegisterLauncher()
        {
            return new RegistrationService(_server, _settings, _activityViewModel, NullLogger<RegistrationService>.Instance).RegisterLauncher();
        }

        [Fact]
        public async Task RegisterLauncherSendsTheMachineDetailsAndShowsWhetherTheServerDisabledIt()
        {
            // The test expects the server data to mark this name disabled, so LauncherIsDisabled
            // must come back true.
            _settings.LauncherName = "retired-launcher";
            // Whitespace-only is expected to be sent as "Unknown", as the next asserts show.
            _settings.OSVersion = " ";

            await RegisterLauncher();

            var launcher = await _server.GetLauncherByNameAsync("retired-launcher");
            // Checks ids and values in order, so a reordering of the properties sent fails the
            // test.
            Assert.Equal(new[] { "MachineName", "fqdn", "OSVersion", "LauncherVersion", "RunId" }, launcher.Properties.Select(p => p.PropertyId));
            Assert.Equal(new[] { _settings.MachineName, _settings.Fqdn, "Unknown", _settings.LauncherVersion, _settings.RunId.ToString() }, launcher.Properties.Select(p => p.Value));
            Assert.Equal("retired-launcher", _activityViewModel.LauncherName);
            Assert.True(_activityViewModel.LauncherIsDisabled);
        }

        /// <summary>
        /// Port 8443 is kept in the shown host; the default https port 443 is dropped.
        /// </summary>
        [Theory]
        [InlineData("https://localhost:8443/", "localhost:8443")]
        [InlineData("https://localhost/", "localhost")]
        public async Task UpdateServerUrlAndVersionShowsTheHostWithAPortOnlyWhenNotTheDefault(string serverUrl, string serverHost)
        {
            _settings.ServerUrl = new Uri(serverUrl);
            var version = new LauncherServerVersion();

            await new ServerVersionService(_activityViewModel, _settings, _server, version, NullLogger<ServerVersionService>.Instance).UpdateServerUrlAndVersion();

            Assert.Equal(serverHost, _activityViewModel.ServerHost);
            Assert.Equal("5.2.1", _activityViewModel.ServerVersion);
            // The version text joins its two lines with \r\n whatever platform runs the test.
            Assert.Equal($"Launcher version {_settings.LauncherVersion}\r\nServer version 5.2.1", version.Value);
        }

        [Fact]
        public async Task LoadBalancerSendsEachChangeAndVerificationDropsEndedSessions()
        {
            // Registration comes first so the launcher exists on the server and has statistics to
            // update.
            await RegisterLauncher();
            var launcher = await _server.GetLauncherByNameAsync("launcher-01");
            var queue = new UserSessionQueue(NullLogger<UserSessionQueue>.Instance);
            var service = new LoadBalancerService(_settings, _server, _activityViewModel, _server, queue);

            await service.AddUserSession(LoadTestSession);
            await service.AddUserSession(FinishedAppTestSession);
            Assert.Equal(2u, launcher.Statistics.ActiveSessionsCount);

            // From here on any update sent carries a queue size of 1.
            queue.Enqueue(() => Task.CompletedTask);
            // Re-adding a known session and removing an unknown one are expected to send no
            // update, so the queue size stays 0 even though the queue now holds a job.
            await service.AddUserSession(LoadTestSession);
            await service.RemoveUserSession(Guid.NewGuid());
            Assert.Equal(0u, launcher.Statistics.RequestQueueSize);

            // Verification finds FinishedAppTestSession ended, so the count drops from 2 to 1 and
            // this update carries queue size 1.
            await service.VerifyUserSessions();
            Assert.Equal(1u, launcher.Statistics.ActiveSessionsCount);
            Assert.Equal(1u, launcher.Statistics.RequestQueueSize);
            Assert.Contains($"User session {FinishedAppTestSession} ended", _activityLog.Lines);

            // Removing the last known session sends an update with count 0.
            await service.RemoveUserSession(LoadTestSession);
            Assert.Equal(0u, launcher.Statistics.ActiveSessionsCount);
        }

        [Fact]
        public async Task GetSessionSettingsGathersEachTestTypesConnectorEnvironmentAndAccount()
        {
            // Each test type is expected to yield its own connector, environment and target.
            var load = await _sessionService.GetSessionSettings(LoadTestSession);
            var easy = await _sessionService.GetSessionSettings(EasyTestSession);
            var app = await _sessionService.GetSessionSettings(FinishedAppTestSession);

            // Tuples compare several fields in one assert; the int? cast makes the tuple type
            // match the nullable property.
            Assert.Equal(("rdp", "Desktops", "desktop01.lab.test", (int?)30), (load.ConnectorType, load.Environment, load.ConnectionSettings.Target, load.ConnectionSettings.SendConnectionEndedAfter));
            Assert.Equal(KeyValuePair.Create("host", "desktop01.lab.test"), Assert.Single(load.ConnectionSettings.Parameters));
            Assert.Equal(("citrix", "Desktops", "farm01", (int?)30), (easy.ConnectorType, easy.Environment, easy.ConnectionSettings.Target, easy.ConnectionSettings.SendConnectionEndedAfter));
            Assert.Equal(KeyValuePair.Create("store", "farm01"), Assert.Single(easy.ConnectionSettings.Parameters));
            // The app test gets no SendConnectionEndedAfter, unlike the two desktop test types,
            // which get 30.
            Assert.Equal(("browser", "Web apps", "https://app.lab.test/", (int?)null), (app.ConnectorType, app.Environment, app.ConnectionSettings.Target, app.ConnectionSettings.SendConnectionEndedAfter));
            Assert.Equal(KeyValuePair.Create("url", "https://app.lab.test/"), Assert.Single(app.ConnectionSettings.Parameters));

            // Credentials and custom fields are expected to come from the account tied to the
            // session.
            Assert.Equal(("tester01", "secret01", "lab", "tester01@lab.test"), (load.Credentials.Username, load.Credentials.Password, load.Credentials.DomainId, load.Credentials.Email));
            var field = Assert.Single(load.Credentials.CustomFields);
            Assert.Equal(("Department", "QA"), (field.Name, field.Value));
        }

        [Fact]
        public async Task GetSessionSettingsGivesNullForAnUnknownSessionAndThrowsForAMissingRunOrAnUnsupportedType()
        {
            // An app test whose TestRunId matches no run, and a TestTypes value outside the enum;
            // both go straight into _data, which the server reads.
            var missingTestRun = new UserSession { UserSessionId = Guid.NewGuid(), TestType = TestTypes.AppTest, TestRunId = Guid.NewGuid() };
            var unsupportedType = new UserSession { UserSessionId = Guid.NewGuid(), TestType = (TestTypes)99 };
            _data.UserSessions.AddRange(new[] { missingTestRun, unsupportedType });

            // An unknown session gives null rather than an exception; the two added ones throw
            // NotFoundException and ArgumentException in turn.
            Assert.Null(await _sessionService.GetSessionSettings(Guid.NewGuid()));
            await Assert.ThrowsAsync<NotFoundException>(() => _sessionService.GetSessionSettings(missingTestRun.UserSessionId));
            await Assert.ThrowsAsync<ArgumentException>(() => _sessionService.GetSessionSettings(unsupportedType.UserSessionId));
        }

        [Fact]
        public async Task PostAbortRequestedTellsTheServerAndSwallowsItsRefusal()
        {
            await _sessionService.PostAbortRequested(LoadTestSession);
            // The server refuses events for a finished session.
            await _sessionService.PostAbortRequested(FinishedAppTestSession);

            // The accepted abort is stored as one event whose extra information is "Launcher
            // shutdown".
            var abort = Assert.Single((await _server.GetUserSessionByIdAsync(LoadTestSession)).Events);
            Assert.Equal((UserSessionEvents.AbortRequestReceived, "Launcher shutdown"), (abort.Event, abort.ExtraInformation));
            // No exception escaped the refused call above, and no event was stored for that
            // session.
            Assert.Empty((await _server.GetUserSessionByIdAsync(FinishedAppTestSession)).Events);
        }
    }
}
