/*
 * The engine that the tests export, as a bootstrapper application exports its wrapper of Burn's
 * engine: it records each line with its level. Find clears the entry assembly first, as under
 * Burn, which starts a bootstrapper application from native code.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using InstallerAPI.Common;
using InstallerAPI.Enumeration;
using InstallerAPI.MefImpl;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace InstallerAPI.Tests
{
    [Export(typeof(IEngineWrapper))]
    public sealed class RecordingEngine : IEngineWrapper
    {
        public List<(LogLevel Level, string Message)> Lines { get; } = new List<(LogLevel, string)>();

        public SeverityLevel LogLevel { get; set; }

        public void Log(LogLevel level, string message)
        {
            Lines.Add((level, message));
        }

        public static RecordingEngine Find(SeverityLevel level = SeverityLevel.Information)
        {
            Assembly.SetEntryAssembly(null);
            var engine = (RecordingEngine)Mef.GetService<IEngineWrapper>();
            engine.Lines.Clear();
            engine.LogLevel = level;

            return engine;
        }
    }
}
