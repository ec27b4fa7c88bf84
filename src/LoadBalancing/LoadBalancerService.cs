/*
 * Tracks the ids of user sessions active on this launcher and reports their count and the request
 * queue size to the server under the launcher's name. Add and remove change the list under its
 * lock and send statistics only when the list actually changed. VerifyUserSessions asks the server
 * for the state of each tracked session, drops those in a final state, tells the activity view
 * model about them and then sends the count again.
 */
using Launcher.Settings;
using WebProtocol = LoginPi.LoginEnterprise.Client;
using WebContract = LoginPi.LoginEnterprise.Contracts;
using LoginPi.LoginEnterprise.Contracts.Runtime.UserSessions;
using Launcher.Services.ActivityViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Launcher.Services.LoadBalancing
{
    public class LoadBalancerService : ILoadBalancerService
    {
        private readonly LauncherSettings _launcherSettings;
        private readonly WebProtocol.ILauncherProtocolClient _launcherProtocolClient;
        private readonly IActivityViewModel _activityViewModel;
        private readonly WebProtocol.IUserSessionsClient _userSessionsClient;
        private readonly IUserSessionQueue _userSessionQueue;
        /// <summary>
        /// Used as a set. The Contains check in AddUserSession keeps ids unique, and it is the lock
        /// object for all access to the list.
        /// </summary>
        private readonly IList<Guid> _activeUserSessions = new List<Guid>();

        public LoadBalancerService(LauncherSettings launcherSettings, WebProtocol.ILauncherProtocolClient launcherProtocolClient, IActivityViewModel activityViewModel, WebProtocol.IUserSessionsClient userSessionsClient, IUserSessionQueue userSessionQueue)
        {
            _launcherSettings = launcherSettings ?? throw new ArgumentNullException(nameof(launcherSettings));
            _launcherProtocolClient = launcherProtocolClient ?? throw new ArgumentNullException(nameof(launcherProtocolClient));
            _activityViewModel = activityViewModel ?? throw new ArgumentNullException(nameof(activityViewModel));
            _userSessionsClient = userSessionsClient ?? throw new ArgumentNullException(nameof(userSessionsClient));
            _userSessionQueue = userSessionQueue ?? throw new ArgumentNullException(nameof(userSessionQueue));
        }

        /// <summary>
        /// Adding an id that is already tracked returns a completed task and makes no server call.
        /// Otherwise the statistics call starts while the lock is still held, and the caller awaits
        /// it afterward.
        /// </summary>
        public Task AddUserSession(Guid userSessionId)
        {
            lock (_activeUserSessions)
            {
                if (!_activeUserSessions.Contains(userSessionId))
                {
                    _activeUserSessions.Add(userSessionId);
                    return UpdateActiveSessionsCountInternal(_activeUserSessions.Count);
                }
            }

            return Task.CompletedTask;
        }

        public Task RemoveUserSession(Guid userSessionId)
        {
            lock (_activeUserSessions)
            {
                // Remove returns false for an unknown id, so no update is sent.
                if (_activeUserSessions.Remove(userSessionId))
                {
                    return UpdateActiveSessionsCountInternal(_activeUserSessions.Count);
                }
            }

            return Task.CompletedTask;
        }

        public async Task VerifyUserSessions()
        {
            Guid[] ids;
            lock (_activeUserSessions)
            {
                ids = _activeUserSessions.ToArray();
            }

            // One request is sent per snapshot id, and all of them run at once. If any request
            // fails, awaiting WhenAll throws, so nothing is removed and no count is sent.
            var tasks = from guid in ids select _userSessionsClient.GetUserSessionByIdAsync(guid);
            var results = await Task.WhenAll(tasks);
            // This query is lazy. It is first enumerated inside RemoveUserSessionsFromRegistry
            // under the lock, but it only filters results that have already arrived, so no network
            // call runs under the lock.
            var finalSessions = from completed in results where completed.SessionState.IsFinal() select completed.UserSessionId;
            
            // update registry
            RemoveUserSessionsFromRegistry(finalSessions);

            // update launcher statistics
            await UpdateActiveSessionsCount();
        }

        public Task UpdateActiveSessionsCount()
        {
            int number;
            lock (_activeUserSessions)
            {
                number = _activeUserSessions.Count();
            }

            return UpdateActiveSessionsCountInternal(number);
        }

        /// <summary>
        /// Each given id is passed to UserSessionEnded whether or not it is still in the list.
        /// </summary>
        private int RemoveUserSessionsFromRegistry(IEnumerable<Guid> userSessionIds)
        {
            int count;
            lock (_activeUserSessions)
            {
                foreach (var userSessionId in userSessionIds)
                {
                    _activityViewModel.UserSessionEnded(userSessionId);
                    _activeUserSessions.Remove(userSessionId);
                }
                count = _activeUserSessions.Count;
            }
            return count;
        }
        
        /// <summary>
        /// The number is a list count, so it is never negative and the cast to uint keeps its
        /// value.
        /// </summary>
        private Task UpdateActiveSessionsCountInternal(int number)
        {
            var launcherStatisticUpdate = new WebContract.Runtime.Launcher.LauncherStatisticUpdate
                            {
                                ActiveSessionsCount = (uint)number,
                                RequestQueueSize = (uint)_userSessionQueue.QueueSize
                            };
            return _launcherProtocolClient.SetLauncherStatisticsAsync(_launcherSettings.LauncherName, launcherStatisticUpdate);
        }
    }
}
