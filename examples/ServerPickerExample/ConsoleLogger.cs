/*
 * Writes every log entry to standard output as its level in brackets followed by the formatter's
 * text; every level is enabled and no scope is kept.
 */
using System;
using Microsoft.Extensions.Logging;

namespace ServerPickerExample
{
    /// <summary>
    /// Writes the library's log lines to the console.
    /// </summary>
    internal class ConsoleLogger : ILogger
    {
        public IDisposable BeginScope<TState>(TState state) => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            Console.WriteLine($"[{logLevel}] {formatter(state, exception)}");
        }
    }
}
