/*
 * Checks two services that need no server: the queue that runs enqueued jobs one after another in
 * the background, and the focus service that rotates window focus over user sessions. The queue
 * test completes a TaskCompletionSource from its last job, so it can await the background run
 * instead of sleeping. The focus test reads each choice back from FocusedWindow, which the
 * helper's SetFocus stores.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Launcher.OS;
using Launcher.OS.Interfaces;
using Launcher.Services;
using Launcher.Services.ConnectorFocus;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Launcher.Tests
{
    /// <summary>
    /// The services that work on this machine alone: the connection queue and the focus rotation.
    /// </summary>
    public class LocalServiceTests
    {
        [Fact]
        public async Task QueueRunsJobsInOrderPastAFailingOneAndStartsOnce()
        {
            // All three jobs are enqueued before Start, so the test expects the queue to hold them
            // until it is started.
            var queue = new UserSessionQueue(NullLogger<UserSessionQueue>.Instance);
            var ran = new List<int>();
            // Only the third job completes this, so once the await returns the queue has already
            // got past the faulted second job.
            var lastJobRan = new TaskCompletionSource<bool>();
            queue.Enqueue(() =>
            {
                ran.Add(1);
                return Task.CompletedTask;
            });
            // A faulted job must not stop the ones after it; it adds nothing to ran, so the
            // expected list is 1 then 3.
            queue.Enqueue(() => Task.FromException(new InvalidOperationException("connection failed")));
            queue.Enqueue(() =>
            {
                ran.Add(3);
                lastJobRan.SetResult(true);
                return Task.CompletedTask;
            });

            queue.Start();

            // The ten-second limit turns a stuck queue into a TimeoutException rather than a hung
            // test run.
            await lastJobRan.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal(new[] { 1, 3 }, ran);
            Assert.Throws<InvalidOperationException>(() => queue.Start());
        }

        [Fact]
        public void SwitchFocusRotatesOverOneWindowPerSessionInUserSessionIdOrder()
        {
            var switchFocusHelper = new SwitchFocusHelper(NullLogger<SwitchFocusHelper>.Instance);
            var service = new ConnectorFocusService(NullLogger<ConnectorFocusService>.Instance, switchFocusHelper);
            // The ids differ only in the last digit, so first sorts before second; adding second
            // first shows the rotation follows the id, not the order of adding.
            var first = new ConnectionWindow(Guid.Parse("00000000-0000-0000-0000-000000000001"));
            var second = new ConnectionWindow(Guid.Parse("00000000-0000-0000-0000-000000000002"));
            service.AddConnectorWindow(second);
            service.AddConnectorWindow(first);
            // A second window for a session that already has one adds no extra stop, so three
            // switches give first, second, first.
            service.AddConnectorWindow(new ConnectionWindow(first.UserSessionId));

            var focused = new List<ConnectionWindow>();
            for (var i = 0; i < 3; i++)
            {
                service.SwitchFocus();
                focused.Add(switchFocusHelper.FocusedWindow);
            }

            Assert.Equal(new[] { first, second, first }, focused);
            // Removing by session id leaves only second, so the next switch must land on it.
            service.RemoveConnectorWindow(first.UserSessionId);
            service.SwitchFocus();
            Assert.Same(second, switchFocusHelper.FocusedWindow);
        }
    }
}
