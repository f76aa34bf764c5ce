/*
 * Logging to the engine: the plain helpers and LogSeverity's exact level match.
 */
using System;
using InstallerAPI.Common;
using InstallerAPI.Enumeration;
using InstallerAPI.Extensions;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace InstallerAPI.Tests
{
    public class EngineExtensionsTests
    {
        [Fact]
        public void EachHelperWritesAtItsEngineLevel()
        {
            // A new instance is enough here: these helpers take the engine as an argument and make
            // no lookup.
            var engine = new RecordingEngine();

            engine.LogVerbose(@"v");
            engine.LogError(@"e");
            engine.LogDebug(@"d");
            engine.LogInfo(@"i");

            // LogInfo maps to Burn's Standard level; the other three helpers keep their own level
            // names.
            Assert.Equal(new[] { (LogLevel.Verbose, @"v"), (LogLevel.Error, @"e"), (LogLevel.Debug, @"d"), (LogLevel.Standard, @"i") },
                         engine.Lines);
        }

        [Fact]
        public void WithoutAnEngineNothingIsWritten()
        {
            IEngineWrapper engine = null;

            // Extension calls on a null reference still reach the method, so this test passes only
            // if both calls return without throwing.
            engine.LogInfo(@"nothing");
            engine.LogSeverity(@"nothing", expectedLevel: SeverityLevel.Trace);
        }

        /// <summary>
        /// LogSeverity maps SeverityLevel onto Burn's levels: Warning goes to Debug, and Error and
        /// Fatal share Error.
        /// </summary>
        [Theory]
        [InlineData(SeverityLevel.Trace, LogLevel.Verbose)]
        [InlineData(SeverityLevel.Information, LogLevel.Standard)]
        [InlineData(SeverityLevel.Warning, LogLevel.Debug)]
        [InlineData(SeverityLevel.Error, LogLevel.Error)]
        [InlineData(SeverityLevel.Fatal, LogLevel.Error)]
        public void LogSeverityMapsTheMatchingLevel(SeverityLevel severity, LogLevel expected)
        {
            var engine = new RecordingEngine { LogLevel = severity };

            // The engine's level equals the expected level, the case in which LogSeverity writes.
            engine.LogSeverity(@"message", expectedLevel: severity);

            Assert.Equal(new[] { (expected, @"message") }, engine.Lines);
        }

        [Fact]
        public void LogSeverityWritesNothingAtAnotherLevel()
        {
            var engine = new RecordingEngine { LogLevel = SeverityLevel.Trace };

            // Trace is the most detailed level, yet a Trace engine still drops an Error message,
            // so the match is exact rather than a threshold.
            engine.LogSeverity(@"message", expectedLevel: SeverityLevel.Error);

            Assert.Empty(engine.Lines);
        }

        [Fact]
        public void LogSeverityHandsAnExceptionOn()
        {
            var engine = new RecordingEngine { LogLevel = SeverityLevel.Warning };

            // With an exception the line goes out at Error, not at Debug where Warning maps, as
            // message, colon and exception message, the same form HandleException builds when not
            // verbose.
            engine.LogSeverity(@"message", new InvalidOperationException(@"failed"), SeverityLevel.Warning);

            Assert.Equal(new[] { (LogLevel.Error, @"message: failed") }, engine.Lines);
        }
    }
}
