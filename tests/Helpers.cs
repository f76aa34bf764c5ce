/*
 * Test helpers: reading the default InstallerAPI file logs, and catching what native code (the
 * user32 MessageBox stand-in) writes to standard error. Test runs go one at a time, since they
 * share the exported engine and the process's standard error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace InstallerAPI.Tests
{
    internal static class DefaultLog
    {
        /// <summary>
        /// Machine-wide application data folder where the default logs go; Paths returns an empty
        /// array when it is missing, so Files and Clear work before any log exists.
        /// </summary>
        public static string Folder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                         @"LanteVan", @"InstallerData", @"UnhandledExceptionEventHandler");

        public static IEnumerable<string> Files() => Paths().Select(File.ReadAllText);

        public static void Clear()
        {
            foreach (var path in Paths())
                File.Delete(path);
        }

        private static string[] Paths() =>
            Directory.Exists(Folder) ? Directory.GetFiles(Folder, @"*.InstallerAPI.*.log") : new string[0];
    }

    internal static class NativeStandardError
    {
        /// <summary>
        /// Descriptor 2 is standard error at the process level, which native writes use directly
        /// and Console.SetError would not reach.
        /// </summary>
        private const int StandardError = 2;

        private const int WriteCreateTruncate = 0x1 | 0x40 | 0x200;

        /// <summary>
        /// Runs action with descriptor 2 pointing at a temp file and returns what was written
        /// there.
        /// </summary>
        public static string Capture(Action action)
        {
            var path = Path.GetTempFileName();
            // Keeps a copy of the current standard error so it can be put back afterwards.
            var saved = dup(StandardError);
            // The mode string is read in base 8, giving owner read-write and read-only for
            // everyone else.
            var file = open(path, WriteCreateTruncate, Convert.ToInt32(@"644", 8));
            dup2(file, StandardError);
            try
            {
                action();
            }
            finally
            {
                // Restored in finally so a failing action, including a failed Assert, does not
                // leave standard error pointing at the file; both extra descriptors are then
                // closed.
                dup2(saved, StandardError);
                close(file);
                close(saved);
            }

            // Read only once standard error is back and the file descriptor is closed; the temp
            // file is then removed.
            var text = File.ReadAllText(path);
            File.Delete(path);

            return text;
        }

        [DllImport(@"libc")]
        private static extern int dup(int fd);

        [DllImport(@"libc")]
        private static extern int dup2(int fd, int target);

        [DllImport(@"libc")]
        private static extern int open(string path, int flags, int mode);

        [DllImport(@"libc")]
        private static extern int close(int fd);
    }
}
