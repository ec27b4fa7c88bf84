/*
 * Runs the launcher as a console process. It parses user session ids from the arguments, reads
 * launcher.json and server.json from the program folder and wires every service to one in-memory
 * server object. It then registers, starts the queue and enqueues one job per id; each job fetches
 * the session's settings and, when the session is found, marks it started, adds it to load
 * balancing and adds its window to the focus rotation. Ctrl+C aborts and removes each started
 * session, flushes the log and terminates. An exception thrown by Main's own steps is logged,
 * calls Shutdown and returns exit code 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Launcher.OS;
using Launcher.OS.Interfaces;
using Launcher.Services;
using Launcher.Services.ActivityViewModel;
using Launcher.Services.ConnectorFocus;
using Launcher.Services.LoadBalancing;
using Launcher.Services.Session;
using Launcher.Services.Shutdown;
using Launcher.Settings;
using Launcher.Stubs;
using Microsoft.Extensions.Logging;

namespace Launcher
{
    /// <summary>
    /// Starts the launcher: registers it with the server, starts the user sessions named on the
    /// command line and keeps the server and the focus up to date until Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var userSessionIds = new List<Guid>();
            foreach (var arg in args)
            {
                // Every argument must be a Guid. A single bad one, such as "abc", prints the usage
                // and returns 1 before any service or logger exists. No arguments at all is valid
                // and starts no session.
                if (!Guid.TryParse(arg, out var userSessionId))
                {
                    Console.Error.WriteLine("Usage: Launcher [userSessionId ...]");
                    return 1;
                }

                userSessionIds.Add(userSessionId);
            }

            // The singleton is set before the try, so the catch has an instance to call Shutdown
            // on even when reading launcher.json fails.
            ShutdownService.Instance = new ShutdownService();
            var loggerFactory = LoggerFactory.Create(builder => builder.AddSimpleConsole(options => options.SingleLine = true));
            var logger = loggerFactory.CreateLogger(typeof(Program));
            try
            {
                // A missing or unreadable launcher.json throws here, so the run ends through the
                // catch with exit code 1.
                var launcherSettings = JsonSerializer.Deserialize<LauncherSettings>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "launcher.json")));
                ShutdownService.Instance.RestartMachineOnError = launcherSettings.RestartMachineOnError;
                var activityViewModel = new ActivityViewModel(loggerFactory.CreateLogger<ActivityViewModel>());
                ShutdownService.Instance.Initialize(loggerFactory.CreateLogger<IShutdownService>(), activityViewModel);

                // This one object fills every server client role below, so all services read and
                // change the same in-memory state.
                var server = new InMemoryServer(ServerData.Load(Path.Combine(AppContext.BaseDirectory, "server.json")), loggerFactory.CreateLogger<InMemoryServer>());

                var userSessionQueue = new UserSessionQueue(loggerFactory.CreateLogger<UserSessionQueue>());
                var loadBalancerService = new LoadBalancerService(launcherSettings, server, activityViewModel, server, userSessionQueue);
                var sessionService = new SessionService(server, server, server, server, server, server);
                var registrationService = new RegistrationService(server, launcherSettings, activityViewModel, loggerFactory.CreateLogger<RegistrationService>());
                var serverVersionService = new ServerVersionService(activityViewModel, launcherSettings, server, new LauncherServerVersion(), loggerFactory.CreateLogger<ServerVersionService>());
                var connectorFocusService = new ConnectorFocusService(loggerFactory.CreateLogger<ConnectorFocusService>(), new SwitchFocusHelper(loggerFactory.CreateLogger<SwitchFocusHelper>()));

                // Registration and the server version complete before the queue starts and before
                // any job is enqueued.
                await registrationService.RegisterLauncher();
                await serverVersionService.UpdateServerUrlAndVersion();
                userSessionQueue.Start();

                var startedUserSessions = new List<Guid>();
                foreach (var userSessionId in userSessionIds)
                {
                    // foreach declares a fresh variable each iteration, so every job keeps its own
                    // id even though it runs later.
                    userSessionQueue.Enqueue(async () =>
                    {
                        var sessionSettings = await sessionService.GetSessionSettings(userSessionId);
                        // An unknown session gives null settings. The job then warns and returns
                        // without marking the session started, so Ctrl+C sends it no abort.
                        if (sessionSettings == null)
                        {
                            logger.LogWarning("User session {UserSessionId} not found", userSessionId);
                            return;
                        }

                        logger.LogInformation("User session {UserSessionId}: connector {ConnectorType}, environment {Environment}, target {Target}, user {Username}", userSessionId, sessionSettings.ConnectorType, sessionSettings.Environment, sessionSettings.ConnectionSettings.Target, sessionSettings.Credentials.Username);
                        // The list is shared with the Ctrl+C handler, which runs on another
                        // thread, so both sides lock the list itself.
                        lock (startedUserSessions)
                        {
                            // The session is marked before AddUserSession runs, so Ctrl+C aborts
                            // it even if adding it to load balancing throws.
                            startedUserSessions.Add(userSessionId);
                        }

                        await loadBalancerService.AddUserSession(userSessionId);
                        // The window the connector would open for this session.
                        connectorFocusService.AddConnectorWindow(new ConnectionWindow(userSessionId));
                    });
                }

                // The event handler is synchronous, so it blocks on each async call with Wait. For
                // each started session it posts the abort, removes the window and then removes the
                // session from load balancing, in that order, while holding the lock.
                Console.CancelKeyPress += (sender, e) =>
                {
                    lock (startedUserSessions)
                    {
                        foreach (var userSessionId in startedUserSessions)
                        {
                            sessionService.PostAbortRequested(userSessionId).Wait();
                            connectorFocusService.RemoveConnectorWindow(userSessionId);
                            loadBalancerService.RemoveUserSession(userSessionId).Wait();
                        }
                    }

                    // Writes out the log lines still queued before the process exits.
                    loggerFactory.Dispose();
                    ShutdownService.Instance.Terminate();
                };

                // After each 5-second wait, the loop rotates the focus, checks the sessions and
                // re-checks the registration. It has no exit, so Main returns only through the
                // usage error or the catch.
                while (true)
                {
                    await Task.Delay(5000);
                    connectorFocusService.SwitchFocus();
                    await loadBalancerService.VerifyUserSessions();
                    await registrationService.EnsureRegistration();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "The launcher failed: {Message}", ex.Message);
                ShutdownService.Instance.Shutdown();
                return 1;
            }
        }
    }
}
