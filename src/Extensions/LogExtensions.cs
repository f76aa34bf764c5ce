/*
 * Writes to an InternalDebugLog and ignores null logs; errors append a newline and the exception's
 * ToString text.
 */
using System;

namespace InstallerAPI.Extensions
{
    public static class LogExtensions
    {
        public static void LogInfo(this InternalDebugLog log, string message)
        {
            log?.WriteLine($@"{message}");
        }

        public static void LogError(this InternalDebugLog log, string message, Exception exception)
        {
            log?.WriteLine($@"{message}{Environment.NewLine}{exception}");
        }
    }
}
