using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace Launcher.Tests
{
    /// <summary>
    /// Keeps each log line, so a test can read what a service logged.
    /// </summary>
    public class ListLogger<T> : ILogger<T>
    {
        public List<string> Lines { get; } = new List<string>();

        public IDisposable BeginScope<TState>(TState state)
        {
            return null;
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return true;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            Lines.Add(formatter(state, exception));
        }
    }
}
