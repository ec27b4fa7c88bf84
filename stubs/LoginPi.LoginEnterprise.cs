// Stand-in for the server's client package LoginPi.LoginEnterprise, which is not served here: the
// clients and data types the launcher uses, with the members it calls. InMemoryServer answers them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LoginPi.LoginEnterprise.Contracts.Management.Account;
using LoginPi.LoginEnterprise.Contracts.Runtime.Launcher;
using LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions;

namespace LoginPi.LoginEnterprise.Client
{
    /// <summary>
    /// The server's calls for launchers.
    /// </summary>
    public interface ILauncherProtocolClient
    {
        Task RegisterLauncherAsync(LegacyLauncherCreationRequest request);

        Task<LauncherDetails> GetLauncherByNameAsync(string launcherName);

        Task SetLauncherStatisticsAsync(string launcherName, LauncherStatisticUpdate update);

        Task<LoginCredentials> GetLoginCredentialsByAccountAsync(Guid accountId);
    }

    /// <summary>
    /// The server's calls for user sessions.
    /// </summary>
    public interface IUserSessionsClient
    {
        Task<UserSession> GetUserSessionByIdAsync(Guid userSessionId);

        Task AddUserSessionEventAsync(Guid userSessionId, NewUserSessionEvent userSessionEvent);
    }
}

namespace LoginPi.LoginEnterprise.Contracts.Runtime
{
    public enum TestTypes
    {
        LoadTest,
        EasyTest,
        AppTest
    }
}

namespace LoginPi.LoginEnterprise.Contracts.Runtime.Launcher
{
    public class LegacyLauncherCreationRequest
    {
        public string LauncherName { get; set; }

        public LegacyLauncherProperty[] Properties { get; set; }
    }

    public class LegacyLauncherProperty
    {
        public string PropertyId { get; set; }

        public string Value { get; set; }
    }

    public class LauncherStatisticUpdate
    {
        public uint ActiveSessionsCount { get; set; }

        public uint RequestQueueSize { get; set; }
    }

    public class LauncherDetails
    {
        public string Name { get; set; }

        public bool Enabled { get; set; }

        public LegacyLauncherProperty[] Properties { get; set; }

        public LauncherStatisticUpdate Statistics { get; set; }
    }
}

namespace LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions
{
    public class UserSession
    {
        public Guid UserSessionId { get; set; }

        public TestTypes TestType { get; set; }

        public Guid TestRunId { get; set; }

        public Guid? AccountId { get; set; }

        public string Target { get; set; }

        public UserSessionState SessionState { get; set; }

        public List<NewUserSessionEvent> Events { get; set; } = new List<NewUserSessionEvent>();
    }

    public enum UserSessionState
    {
        Waiting,
        Running,
        Finished,
        Aborted
    }

    public static class UserSessionStateExtensions
    {
        public static bool IsFinal(this UserSessionState state)
        {
            return state == UserSessionState.Finished || state == UserSessionState.Aborted;
        }
    }

    public enum UserSessionEvents
    {
        AbortRequestReceived
    }

    public class NewUserSessionEvent
    {
        public UserSessionEvents Event { get; set; }

        public string ExtraInformation { get; set; }
    }
}

namespace LoginPi.LoginEnterprise.Contracts.Management.Account
{
    public class LoginCredentials
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string DomainId { get; set; }

        public string Email { get; set; }

        public LoginCredentialField[] Fields { get; set; }
    }

    public class LoginCredentialField
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
