/*
 * Severity of a message, from the most detailed to the most severe; LogSeverity compares it with
 * the engine's current level.
 */
namespace InstallerAPI.Enumeration
{
    public enum SeverityLevel
    {
        Trace,
        Information,
        Warning,
        Error,
        Fatal
    }
}
