using System;
using System.Diagnostics;

namespace Telvonex.LoggerRegistryConfig
{
    /// <summary>
    /// Writes one line per call, with its level, through System.Diagnostics.Trace.
    /// </summary>
    internal static class Log
    {
        public static void Debug(string message) => Write("DEBUG", message);

        public static void Info(string message) => Write("INFO", message);

        public static void Warn(string message) => Write("WARN", message);

        public static void Error(string message) => Write("ERROR", message);

        /// <summary>
        /// A null exception leaves the message unchanged. Otherwise only the exception's type name
        /// and message are appended, without inner exceptions or stack trace.
        /// </summary>
        public static void Error(string message, Exception exception) => Write("ERROR", exception == null ? message : $"{message}: {exception.GetType().Name}: {exception.Message}");

        private static void Write(string level, string message)
        {
            // Every line starts with the local time to the millisecond, then the level.
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}");
        }
    }
}
