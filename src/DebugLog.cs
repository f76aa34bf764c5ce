/*
 * Writes diagnostic lines to per-name log files and keeps one instance per name-and-folder pair in
 * a static map. GetLog builds an instance whose file name joins the app domain's friendly name,
 * the given name and a creation timestamp, then creates its folder and registers it. Each write
 * reopens the file in append mode through TextFileLog, writes, flushes and closes it under one
 * process-wide lock. Failures while creating a log go to the default InstallerAPI log, but only if
 * that log is already registered.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using InstallerAPI.Extensions;
using IO = System.IO;

namespace InstallerAPI
{
    public sealed class InternalDebugLog
    {
        /// <summary>
        /// Keyed by BuildLogId. GetOrAdd keeps the first instance for a key, so later calls get
        /// that instance and its original file name.
        /// </summary>
        private static readonly ConcurrentDictionary<string, InternalDebugLog> DebugLogs =
            new ConcurrentDictionary<string, InternalDebugLog>();

        /// <summary>
        /// Shared by all instances, so writes to different files also run one at a time.
        /// </summary>
        private static readonly object SyncObject = new object();

        private readonly string _fileName;

        private readonly string _logPath;

        private InternalDebugLog(string logName, string directory)
        {
            _logPath = directory;
            // The invariant G pattern contains slashes and colons, which are not allowed in
            // Windows file names, so the suffix ends up shaped like MM_dd_yyyy HH_mm_ss.
            var nameSuffix = DateTime.Now.ToString(@"G", CultureInfo.InvariantCulture)
                .Replace(@"/", @"_")
                .Replace(@":", @"_");
            var domainName = Thread.GetDomain()?.FriendlyName ?? @"InternalDebugLog";
            _fileName = domainName + @"." + logName + @"." + nameSuffix + @".log";
        }

        private static string DefaultLogPath =>
            IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                            @"LanteVan", @"InstallerData", @"UnhandledExceptionEventHandler");

        public static InternalDebugLog GetLog(string logName, string logPath = null)
        {
            var directory = logPath ?? DefaultLogPath;
            // A new instance is built and its folder created on every call, even when the key is
            // already registered; GetOrAdd then returns the stored instance instead. Null comes
            // back only when creation failed.
            var log = CreateLog(logName, directory);

            return log == null
                ? null
                : DebugLogs.GetOrAdd(BuildLogId(logName, directory), _ => log);
        }

        public void WriteLine(string msg = null)
        {
            WriteDebugLine(msg);
        }

        public void WriteWithoutDataLine(string msg = null)
        {
            WriteDebugWithoutDataLine(msg);
        }

        private static string BuildLogId(string logName, string directory)
        {
            return logName + @"@" + directory;
        }

        private static InternalDebugLog CreateLog(string logName, string directory)
        {
            try
            {
                var log = new InternalDebugLog(logName, directory);
                log.CreateLogsFolder();

                return log;
            }
            catch (Exception exception) when (exception.IsOverallHandledException())
            {
                TryLogToDefault($@"[CreateLog] failed for {logName} in {directory}.", exception);
            }

            return null;
        }

        private static void TryLogToDefault(string message, Exception exception)
        {
            // Only a log already registered as InstallerAPI in the default folder receives the
            // report; otherwise the failure is dropped.
            var defaultKey = BuildLogId(@"InstallerAPI", DefaultLogPath);
            if (DebugLogs.TryGetValue(defaultKey, out var log))
                log.LogError(message, exception);
        }

        private void WriteDebugLine(string msg)
        {
            lock (SyncObject)
            {
                if (_logPath.IsNotNullOrWhiteSpace())
                {
                    // The file is opened and closed for each line, so no file handle is held
                    // between writes.
                    var file = new TextFileLog(IO.Path.Combine(_logPath, _fileName));
                    try
                    {
                        file.WriteLine(msg);
                    }
                    finally
                    {
                        file.Close();
                    }
                }
            }
        }

        private void WriteDebugWithoutDataLine(string msg)
        {
            lock (SyncObject)
            {
                if (_logPath.IsNotNullOrWhiteSpace())
                {
                    var file = new TextFileLog(IO.Path.Combine(_logPath, _fileName));
                    try
                    {
                        file.WriteWithoutDataLine(msg);
                    }
                    finally
                    {
                        file.Close();
                    }
                }
            }
        }

        private void CreateLogsFolder()
        {
            lock (SyncObject)
            {
                if (!IO.Directory.Exists(_logPath))
                    IO.Directory.CreateDirectory(_logPath);
            }
        }
    }

    internal sealed class TextFileLog
    {
        private readonly IO.TextWriter _file;

        public TextFileLog(string pathToLog)
        {
            _file = IO.TextWriter.Synchronized(IO.File.AppendText(pathToLog));
        }

        public void WriteLine(string msg)
        {
            _file.WriteLine($@"{DateTime.Now:yyyy.MM.dd_HH.mm.ss}: {msg}");
            _file.Flush();
        }

        public void WriteWithoutDataLine(string msg)
        {
            // A null message writes an empty line.
            _file.WriteLine(msg ?? @"");
            _file.Flush();
        }

        public void Close()
        {
            _file.Close();
        }
    }
}
