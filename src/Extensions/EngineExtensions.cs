/*
 * Sends messages to the setup engine at a chosen level; each helper does nothing when the engine
 * is null. LogSeverity writes only when the engine's current log level could be read and equals
 * expectedLevel. It then either hands an exception to HandleException or maps the level onto the
 * engine's LogLevel.
 */
using InstallerAPI.Common;
using SeverityLevel = InstallerAPI.Enumeration.SeverityLevel;

namespace InstallerAPI.Extensions
{
    public static class EngineExtensions
    {
        public static void LogVerbose(this IEngineWrapper engine, string message)
        {
            engine?.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, message);
        }

        public static void LogError(this IEngineWrapper engine, string message)
        {
            engine?.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error, message);
        }

        public static void LogDebug(this IEngineWrapper engine, string message)
        {
            engine?.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Debug, message);
        }

        public static void LogInfo(this IEngineWrapper engine, string message)
        {
            engine?.Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Standard, message);
        }

        public static void LogSeverity
        (
            this IEngineWrapper engine,
            string message,
            System.Exception error = null,
            SeverityLevel expectedLevel = SeverityLevel.Trace)
        {
            // This is an exact match, not a threshold: with the engine at Trace, a call with
            // expectedLevel Error writes nothing.
            if (!ExceptionExtensions.GetEngineLogLevel(out var level, engine) || level != expectedLevel)
                return;

            if (error != null)
            {
                // An exception takes precedence, so the message goes out only with it and the
                // switch is skipped.
                error.HandleException(engine, message);

                return;
            }

            // Warning maps to Debug and Information to Standard; Error and Fatal both go to Error.
            switch (expectedLevel)
            {
                case SeverityLevel.Trace:
                    engine.LogVerbose(message);
                    break;
                case SeverityLevel.Information:
                    engine.LogInfo(message);
                    break;
                case SeverityLevel.Warning:
                    engine.LogDebug(message);
                    break;
                case SeverityLevel.Error:
                case SeverityLevel.Fatal:
                    engine.LogError(message);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(expectedLevel), expectedLevel, null);
            }
        }
    }
}
