/*
 * Turns a user session id into the settings a connector needs to start that session: credentials,
 * connection parameters, connector id and environment name. GetSessionSettings loads the session,
 * picks one of three sources by test type to find the environment, its connector parameters and
 * its properties, then fetches the account's login credentials; CreateSessionSettings combines
 * these into a SessionSettings object. PostAbortRequested separately records an abort-request
 * event for a session. SessionSettings is the immutable result and rejects missing or blank parts
 * when it is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Connectors.Contracts.Settings;
using LoginPi.Environments.Clients.Environments;
using LoginPi.Environments.Clients.TestRuns;
using LoginPi.Environments.Connectors;
using LoginPi.LoadTests.Contract;
using LoginPi.LoginEnterprise.Client;
using LoginPi.LoginEnterprise.Contracts.Runtime;
using LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions;
using MideZa.Core.Exceptions;
using LoginPi.Environments.TestRuns;

namespace Launcher.Services.Session
{
    public class SessionService : ISessionService
    {
        private readonly IUserSessionsClient _userSessionsClient;
        private readonly ILauncherProtocolClient _launcherProtocolClient;
        private readonly IEnvironmentsClient _environmentsClient;
        private readonly ITestRunsClient _appTestRunsClient;
        private readonly ITestRunService _testRunService;
        private readonly IEnvironmentPropertiesClient _environmentPropertiesClient;

        /// <summary>
        /// Every client is required; any null argument throws ArgumentNullException.
        /// </summary>
        public SessionService(IUserSessionsClient userSessionsClient, ILauncherProtocolClient launcherProtocolClient, IEnvironmentsClient environmentsClient, ITestRunsClient appTestRunsClient, ITestRunService testRunService, IEnvironmentPropertiesClient environmentPropertiesClient)
        {
            _userSessionsClient = userSessionsClient ?? throw new ArgumentNullException(nameof(userSessionsClient));
            _launcherProtocolClient = launcherProtocolClient ?? throw new ArgumentNullException(nameof(launcherProtocolClient));
            _environmentsClient = environmentsClient ?? throw new ArgumentNullException(nameof(environmentsClient));
            _appTestRunsClient = appTestRunsClient ?? throw new ArgumentNullException(nameof(appTestRunsClient));
            _testRunService = testRunService ?? throw new ArgumentNullException(nameof(testRunService));
            _environmentPropertiesClient = environmentPropertiesClient ?? throw new ArgumentNullException(nameof(environmentPropertiesClient));
        }

        /// <summary>
        /// Returns null when the session itself is unknown, but throws NotFoundException when its
        /// environment or test run is missing, and ArgumentException for any test type other than
        /// the three handled.
        /// </summary>
        public async Task<ISessionSettings> GetSessionSettings(Guid userSessionId)
        {
            var userSession = await _userSessionsClient.GetUserSessionByIdAsync(userSessionId).ConfigureAwait(false);

            if (userSession == null)
                return null;

            Dictionary<string, string> connectorParameters;
            string connectorId;
            string environmentName;
            LoginPi.Environments.Environments.Properties.EnvironmentProperty[] environmentProperties;
            switch (userSession.TestType)
            {
                case TestTypes.LoadTest:
                    {
                        // For load tests the session's TestRunId is used directly as the
                        // environment id.
                        var environment = await _environmentsClient.GetById(userSession.TestRunId).ConfigureAwait(false);

                        if (environment == null)
                            throw new NotFoundException("environment");

                        connectorId = environment.Connector.ConnectorId;
                        environmentName = environment.Name;
                        // Only BasicConnectorParameterValue entries are kept, keyed by
                        // ParameterId; any other kind of value is dropped, and two entries with
                        // the same id would make ToDictionary throw.
                        connectorParameters = environment.ConnectorParameterValues.Where(v => v is BasicConnectorParameterValue).ToDictionary(
                            cpv => cpv.ParameterId, cpv => ((BasicConnectorParameterValue)cpv).Value);
                        environmentProperties = environment.Properties;
                        break;
                    }

                case TestTypes.EasyTest:
                    {
                        // Easy tests are loaded with all include options; their connector
                        // parameter values are already key/value pairs, so they are copied without
                        // filtering.
                        var testRun = await _testRunService.Get(userSession.TestRunId, LoginPi.LoadTests.Contract.TestRunIncludeOptions.All, CancellationToken.None).ConfigureAwait(false);

                        if (testRun == null)
                            throw new NotFoundException("testRun");

                        connectorId = testRun.Environment.ConnectorId;
                        environmentName = testRun.Environment.Name;
                        connectorParameters = testRun.Environment.ConnectorParameterValues
                            .ToDictionary(cpv => cpv.Key, cpv => cpv.Value);
                        // Unlike load tests, whose properties come with the environment, easy and
                        // app tests fetch the environment's properties with a second call.
                        environmentProperties = await _environmentPropertiesClient.GetByEnvironment(testRun.Environment.Id).ConfigureAwait(false);
                        break;
                    }

                case TestTypes.AppTest:
                    {
                        // App tests need only the environment included, and filter parameters the
                        // same way as load tests, by BasicConnectorParameterValue and ParameterId.
                        var testRun = await _appTestRunsClient.GetTestRunById(userSession.TestRunId, LoginPi.Environments.TestRuns.TestRunIncludeOptions.IncludeEnvironment).ConfigureAwait(false);

                        if (testRun == null)
                            throw new NotFoundException("testRun");

                        connectorId = testRun.Environment.Connector.ConnectorId;
                        environmentName = testRun.Environment.Name;
                        connectorParameters = testRun.Environment.ConnectorParameterValues.Where(v => v is BasicConnectorParameterValue).ToDictionary(
                            cpv => cpv.ParameterId, cpv => ((BasicConnectorParameterValue)cpv).Value);
                        environmentProperties = await _environmentPropertiesClient.GetByEnvironment(testRun.Environment.EnvironmentId).ConfigureAwait(false);
                        break;
                    }

                default:
                    throw new ArgumentException("Not supported test type");
            }

            // A session without an AccountId asks for the credentials of the default value of that
            // type instead of failing here.
            var loginCredentials = await _launcherProtocolClient.GetLoginCredentialsByAccountAsync(userSession.AccountId.GetValueOrDefault());
            return CreateSessionSettings(loginCredentials, connectorParameters, environmentProperties, connectorId, userSession.Target, environmentName);
        }

        /// <summary>
        /// Records that an abort was requested, tagged with the text "Launcher shutdown"; any
        /// failure of the call is swallowed, so callers are never told whether the event was
        /// stored.
        /// </summary>
        public async Task PostAbortRequested(Guid userSessionId)
        {
            var newSessionAbortedRequestEvent = new NewUserSessionEvent
            {
                Event = UserSessionEvents.AbortRequestReceived,
                ExtraInformation = "Launcher shutdown"
            };

            try
            {
                await _userSessionsClient.AddUserSessionEventAsync(userSessionId, newSessionAbortedRequestEvent);
            }
            catch (Exception)
            {
                // Expected if session already ended,
            }
        }

        /// <summary>
        /// The connector id is passed on as the ConnectorType of SessionSettings, and the session's
        /// Target goes into ConnectionSettings alongside the parameters.
        /// </summary>
        private static ISessionSettings CreateSessionSettings(LoginPi.LoginEnterprise.Contracts.Management.Account.LoginCredentials loginCredentials, IReadOnlyDictionary<string, string> parameters, LoginPi.Environments.Environments.Properties.EnvironmentProperty[] environmentProperties, string connectorId, string target, string environmentName)
        {
            var connectionSettings = new ConnectionSettings(parameters, target)
            {
                SendConnectionEndedAfter = environmentProperties.Where(prop => prop.EnvironmentPropertyId == "send-connection-ended-after").Select(prop =>
                {
                    if (int.TryParse(prop.Value, out var value))
                    {
                        return value;
                    }

                    return (int?)null;

                }).FirstOrDefault()
            };

            // Each account field is copied by name and value into a new list, keeping the order of
            // loginCredentials.Fields.
            var accountCustomFields = new List<AccountCustomField>();
            foreach (var field in loginCredentials.Fields)
            {
                var customField = new AccountCustomField
                {
                    Name = field.Name,
                    Value = field.Value
                };

                accountCustomFields.Add(customField);
            }

            var credentials = new Connectors.Contracts.Settings.Credentials(loginCredentials.Username, loginCredentials.Password, loginCredentials.DomainId, loginCredentials.Email, accountCustomFields);
            return new SessionSettings(credentials, connectionSettings, connectorId, environmentName);
        }
    }

    /// <summary>
    /// Holds the settings built by SessionService; all four values are fixed at construction.
    /// </summary>
    public class SessionSettings : ISessionSettings
    {
        public Connectors.Contracts.Settings.ICredentials Credentials { get; }

        public IConnectionSettings ConnectionSettings { get; }

        public string ConnectorType { get; }

        public string Environment { get; }

        /// <summary>
        /// Null credentials or connection settings throw ArgumentNullException; a null, empty or
        /// whitespace connector type or environment throws ArgumentException whose message is the
        /// parameter name.
        /// </summary>
        public SessionSettings(Connectors.Contracts.Settings.ICredentials credentials, IConnectionSettings connectionSettings, string connectorType, string environment)
        {
            if (credentials == null)
                throw new ArgumentNullException(nameof(credentials));
            if (connectionSettings == null)
                throw new ArgumentNullException(nameof(connectionSettings));
            if (string.IsNullOrWhiteSpace(connectorType))
                throw new ArgumentException(nameof(connectorType));
            if (string.IsNullOrWhiteSpace(environment))
                throw new ArgumentException(nameof(environment));

            Credentials = credentials;
            ConnectionSettings = connectionSettings;
            ConnectorType = connectorType;
            Environment = environment;
        }
    }
}
