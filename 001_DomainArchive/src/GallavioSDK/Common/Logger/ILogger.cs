/*
 * Declares logging of exceptions with an optional message, and of debug values of any type.
 */
namespace Gallavio.Common.Logger
{
    using System;

    public interface ILogger
    {
        void Error(Exception ex, string message = "");

        void Debug<T>(T value);
    }
}
