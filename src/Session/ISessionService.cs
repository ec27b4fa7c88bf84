/*
 * Contract for fetching a user session's settings and reporting an abort request for that session.
 */
using System;
using System.Threading.Tasks;

namespace Launcher.Services.Session
{
    public interface ISessionService
    {
        Task<ISessionSettings> GetSessionSettings(Guid userSessionId);
        Task PostAbortRequested(Guid userSessionId);
    }
}
