/*
 * Forwards errors and debug values to an NLog logger named after T's full name. The static field
 * gives each closed generic type one shared logger.
 */
using System;

namespace Gallavio.Common.Logger
{
    public class Logger<T> : ILogger
    {
        private static NLog.Logger _logger = NLog.LogManager.GetLogger(typeof(T).FullName);

        public void Error(Exception ex, string message = "")
        {
            _logger.Error(ex, message);
        }

        public void Debug<TValue>(TValue value)
        {
            _logger.Debug(value);
        }

    }
}
