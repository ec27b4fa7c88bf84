using System;
using System.Threading.Tasks;

namespace Launcher.Services
{
    /// <summary>
    /// Queues the jobs that connect user sessions and starts them one by one.
    /// </summary>
    public interface IUserSessionQueue
    {
        /// <summary>
        /// Starts processing the queue; may be called once.
        /// </summary>
        void Start();

        /// <summary>
        /// Adds a connection job to the end of the queue.
        /// </summary>
        /// <param name="connectionTask">The job to start.</param>
        void Enqueue(Func<Task> connectionTask);

        /// <summary>
        /// The number of jobs still waiting.
        /// </summary>
        int QueueSize { get; }
    }
}
