/*
 * Restarts the launcher process, or reboots the machine when RestartMachineOnError is set, after a
 * logged countdown. A lock-guarded flag lets only one Shutdown proceed and is cleared again if the
 * restart throws. Initialize is optional: without it, messages go to the console and the view
 * model is not told about the shutdown.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Launcher.Resources;
using Launcher.Services.ActivityViewModel;
using Microsoft.Extensions.Logging;

namespace Launcher.Services.Shutdown
{
    public class ShutdownService : IShutdownService
    {
        private readonly object _shutdownLock = new object();
        private bool _isShuttingDown;
        private ILogger _logger;
        private IActivityViewModel _activityViewModel;

        /// <summary>
        /// Read under the same lock that Shutdown uses to set and clear the flag.
        /// </summary>
        public bool IsShuttingDown
        {
            get
            {
                lock (_shutdownLock)
                {
                    return _isShuttingDown;
                }
            }
        }

        public bool RestartMachineOnError { get; set; }

        public static IShutdownService Instance { get; set; }

        public void Initialize(ILogger<IShutdownService> logger, IActivityViewModel activityViewModel)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _activityViewModel = activityViewModel ?? throw new ArgumentNullException(nameof(activityViewModel));
        }

        public void Shutdown()
        {
            if (_activityViewModel != null)
                _activityViewModel.IsShuttingDown = true;

            lock (_shutdownLock)
            {
                // A second call while a shutdown is in progress logs and then blocks its thread
                // indefinitely, so it never reaches the restart.
                if (_isShuttingDown)
                {
                    Log(TextResources.Shutdown.AlreadyRestarting(), LogLevel.Information);
                    Thread.Sleep(Timeout.Infinite);
                }

                _isShuttingDown = true;
            }

            try
            {
                if (RestartMachineOnError)
                {
                    // The machine path counts down about 119 seconds before rebooting; the
                    // launcher path counts down about 9.
                    Wait(120, TextResources.Shutdown.RestartingMachine());
                    Reboot();
                }
                else
                {
                    Wait(10, TextResources.Shutdown.RestartingLauncher());
                    Restart();
                }
            }
            catch (Exception ex)
            {
                // Logs the failure and clears the flag, so a later Shutdown can try again.
                Log(TextResources.Shutdown.RestartFailed(ex.Message), LogLevel.Error);
                lock (_shutdownLock)
                {
                    _isShuttingDown = false;
                }
            }
        }

        public void Terminate()
        {
            Environment.Exit(-1);
        }

        private static void Restart()
        {
            // The new instance is started from the entry assembly path with .dll replaced by .exe,
            // and this process exits with -1 five seconds later.
            Process.Start(Assembly.GetEntryAssembly().Location.Replace(".dll", ".exe"));
            Thread.Sleep(5000);
            Environment.Exit(-1);
        }

        private static void Reboot()
        {
            // Runs the Windows shutdown command with /r /t 1, a restart after one second,
            // following a five-second pause.
            var startInfo = new ProcessStartInfo("shutdown", "/r /t 1") { CreateNoWindow = true };
            Thread.Sleep(5000);
            Process.Start(startInfo);
        }

        private void Wait(int seconds, string action)
        {
            // The post-decrement logs one message per second from seconds - 1 down to 1: Wait(10,
            // ...) logs 9, 8, ... 1 and takes about 9 seconds.
            while (seconds-- > 1)
            {
                var actionMessage = TextResources.Shutdown.ActionInSeconds(action, seconds);
                Log(actionMessage, LogLevel.Warning);
                Thread.Sleep(1000);
            }
        }
        private void Log(string message, LogLevel level)
        {
            if (_logger == null)
            {
                Console.WriteLine(message);
                return;
            }

            _logger.Log(level, message);
        }
    }
}
