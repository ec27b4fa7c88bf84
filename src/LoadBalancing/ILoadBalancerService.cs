using System;
using System.Threading.Tasks;

namespace Launcher.Services.LoadBalancing
{
    /// <summary>
    /// Handles the communication with the LEM server to keep the active session count up to date.
    /// </summary>
    public interface ILoadBalancerService
    {
        /// <summary>
        /// Adds a user session id.
        /// </summary>
        /// <param name="userSessionId">User session id to add.</param>
        Task AddUserSession(Guid userSessionId);

        /// <summary>
        /// Removes a user session id.
        /// </summary>
        /// <param name="userSessionId">User session id to remove.</param>
        Task RemoveUserSession(Guid userSessionId);

        /// <summary>
        /// Updates the number of active sessions in LEM.
        /// </summary>
        Task UpdateActiveSessionsCount();

        /// <summary>
        /// Verify if all session are still running on server
        /// </summary>
        Task VerifyUserSessions();
    }
}
