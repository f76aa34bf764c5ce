/*
 * The diagnostic file log: its lines, one instance per name and folder, and creation failures.
 */
using System;
using System.IO;
using InstallerAPI.Extensions;
using Xunit;

namespace InstallerAPI.Tests
{
    public class DebugLogTests
    {
        /// <summary>
        /// A fresh folder per test keeps each test's file search and cached log instances apart
        /// from the others.
        /// </summary>
        private static string NewFolder() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        [Fact]
        public void TheLogWritesItsLinesToOneFile()
        {
            var folder = NewFolder();
            var log = InternalDebugLog.GetLog(@"Jobs", folder);

            log.WriteLine(@"stamped");
            log.WriteWithoutDataLine(@"plain");
            log.LogInfo(@"info");
            log.LogError(@"error", new InvalidOperationException(@"failed"));

            var lines = File.ReadAllLines(Assert.Single(Directory.GetFiles(folder, @"*.Jobs.*.log")));
            // WriteLine prefixes a timestamp: a four-digit year, dots inside the date and the
            // time, and an underscore between them; WriteWithoutDataLine writes the text alone.
            Assert.Matches(@"^\d{4}\.\d\d\.\d\d_\d\d\.\d\d\.\d\d: stamped$", lines[0]);
            Assert.Equal(@"plain", lines[1]);
            Assert.EndsWith(@": info", lines[2]);
            // LogError writes the message line, then the exception on the next line, whose
            // ToString starts with its type name and message.
            Assert.EndsWith(@": error", lines[3]);
            Assert.StartsWith(@"System.InvalidOperationException: failed", lines[4]);
        }

        [Fact]
        public void GetLogKeepsTheFirstInstanceForANameAndFolder()
        {
            var folder = NewFolder();

            // Instances are cached per name and folder: the same pair returns the same object,
            // another name a new one.
            Assert.Same(InternalDebugLog.GetLog(@"Same", folder), InternalDebugLog.GetLog(@"Same", folder));
            Assert.NotSame(InternalDebugLog.GetLog(@"Same", folder), InternalDebugLog.GetLog(@"Other", folder));
        }

        [Fact]
        public void AFolderThatCannotBeMadeGivesNoLogAndIsReportedToTheDefaultLog()
        {
            var file = Path.GetTempFileName();
            // Old default log files are removed and the default log opened, so the report searched
            // for below comes from this run.
            DefaultLog.Clear();
            InternalDebugLog.GetLog(@"InstallerAPI");

            // A folder beneath an existing file cannot be created, so GetLog returns null and
            // reports the failure, with the log name and the parent path, to the InstallerAPI log.
            Assert.Null(InternalDebugLog.GetLog(@"Broken", Path.Combine(file, @"logs")));
            Assert.Contains(DefaultLog.Files(), text => text.Contains(@"[CreateLog] failed for Broken in " + file));
        }
    }
}
