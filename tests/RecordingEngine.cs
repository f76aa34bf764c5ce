/*
 * The engine that the tests export, as a bootstrapper application exports its wrapper of Burn's
 * engine: it records each line with its level. The test program stays the entry assembly, so Mef
 * reads its folder and the assembly itself, and must still find the engine once.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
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
            var engine = (RecordingEngine)Mef.GetService<IEngineWrapper>();
            engine.Lines.Clear();
            engine.LogLevel = level;

            return engine;
        }
    }
}
