/*
 * The setup engine as the library sees it: a sink for log lines and the engine's current log
 * level. The bootstrapper application that holds Burn's engine implements and exports it.
 */
using SeverityLevel = InstallerAPI.Enumeration.SeverityLevel;

namespace InstallerAPI.Common
{
    public interface IEngineWrapper
    {
        SeverityLevel LogLevel { get; }

        void Log(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel level, string message);
    }
}
