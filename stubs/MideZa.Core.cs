// Stand-in for the maker's core library MideZa.Core, which is not served here: the two members the
// launcher calls.
using System;
using System.Threading.Tasks;

namespace MideZa.Core.Extensions.Tasks
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets the task run without waiting for it, and hands its exception to onException.
        /// </summary>
        public static async void SafeFireAndForget(this Task task, bool continueOnCapturedContext, Action<Exception> onException)
        {
            try
            {
                await task.ConfigureAwait(continueOnCapturedContext);
            }
            catch (Exception ex)
            {
                onException?.Invoke(ex);
            }
        }
    }
}

namespace MideZa.Core.Exceptions
{
    public class NotFoundException : Exception
    {
        public NotFoundException(string name)
            : base($"{name} not found")
        {
        }
    }
}
