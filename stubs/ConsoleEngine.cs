/*
 * Stand-in for Burn's engine as a bootstrapper application wraps it, since Burn does not run
 * here: the exported IEngineWrapper that writes each line with its level to standard output. Its
 * LogLevel is set by the program, as Burn's own log level would set it.
 */
using System;
using System.ComponentModel.Composition;
using InstallerAPI.Common;
using InstallerAPI.Enumeration;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace InstallerAPI.Stubs
{
    [Export(typeof(IEngineWrapper))]
    public sealed class ConsoleEngine : IEngineWrapper
    {
        public SeverityLevel LogLevel { get; set; }

        public void Log(LogLevel level, string message)
        {
            Console.WriteLine($@"[engine {level}] {message}");
        }
    }
}
