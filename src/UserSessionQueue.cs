/*
 * Starts queued connection tasks in FIFO order, at most one per second, without waiting for each
 * to finish. Enqueue adds work under a lock, and Start launches a single background loop that
 * dequeues and starts tasks, so anything enqueued before Start waits until it is called. Failures
 * of the loop and of each task are handed to the two logging handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using MideZa.Core.Extensions.Tasks;
using Microsoft.Extensions.Logging;

namespace Launcher.Services
{
    public class UserSessionQueue : IUserSessionQueue
    {
        private bool _started;
        private readonly ILogger _logger;
        private readonly Queue<Func<Task>> _connectionTasks = new Queue<Func<Task>>();

        public UserSessionQueue(ILogger<UserSessionQueue> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Start may be called only once; a second call throws InvalidOperationException, and the
        /// flag is set inside the same lock so two concurrent calls cannot both start a loop.
        /// </summary>
        public void Start()
        {
            lock (this)
            {
                if (_started)
                    throw new InvalidOperationException("Queue is already started");

                ProcessTaskQueue().SafeFireAndForget(false, HandleTaskProcessException);

                _started = true;
            }
        }

        public void Enqueue(Func<Task> connectionTask)
        {
            if (connectionTask == null)
                throw new ArgumentNullException(nameof(connectionTask));

            lock (_connectionTasks)
            {
                _connectionTasks.Enqueue(connectionTask);
            }

        }

        public int QueueSize
        {
            get
            {
                lock (_connectionTasks)
                {
                    return _connectionTasks.Count;
                }
            }
        }

        private async Task ProcessTaskQueue()
        {
            while (true)
            {
                Func<Task> next;
                lock (_connectionTasks)
                {
                    // An empty queue yields null, so the loop simply waits another second.
                    next = _connectionTasks.Count > 0 ? _connectionTasks.Dequeue() : null;
                }

                if (next != null)
                {
                    _logger.LogInformation("Processing next connection task");
                    // The task is started but not awaited, so a slow connection does not hold back
                    // the next one and several may run at once.
                    next().SafeFireAndForget(false, OnConnectException);
                }

                await Task.Delay(1000);
            }
        }

        private void HandleTaskProcessException(Exception ex)
        {
            // We don't expect an exception to happen, but such an exception must not crash the launcher!
            _logger.LogError(ex, "An error occurred in the result processing task: " + ex.Message);
        }

        private void OnConnectException(Exception ex)
        {
            // We don't expect an exception to happen, but such an exception must not crash the launcher!
            _logger.LogWarning(ex, "An error occurred while execution a connection request: " + ex.Message);
        }
    }
}
