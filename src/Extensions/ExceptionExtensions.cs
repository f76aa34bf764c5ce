/*
 * Reports caught exceptions: always as an error line to the engine, optionally to the default
 * InstallerAPI file log and in an error dialog through user32's MessageBox. Also tells which
 * exceptions a catch may swallow and reads the engine's current log level.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using InstallerAPI.Common;
using SeverityLevel = InstallerAPI.Enumeration.SeverityLevel;

namespace InstallerAPI.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// MB_ICONERROR: the dialog shows the stop sign and only an OK button.
        /// </summary>
        private const uint ErrorDialogType = 0x10;

        public static bool IsOverallHandledException(this Exception exception)
        {
            // These leave the process in a state that no catch can repair.
            return !(exception is OutOfMemoryException ||
                     exception is StackOverflowException ||
                     exception is AccessViolationException ||
                     exception is ThreadAbortException);
        }

        public static bool GetEngineLogLevel(out SeverityLevel level, IEngineWrapper engine)
        {
            level = engine?.LogLevel ?? default;

            return engine != null;
        }

        public static void HandleException
        (
            this Exception exception,
            IEngineWrapper engine,
            string message = null,
            bool isVerbose = false,
            bool showErrorDialog = false,
            bool writeToLog = false
        )
        {
            var details = isVerbose ? exception.ToString() : exception.Message;
            var text = message.IsNotNullOrWhiteSpace() ? message + @": " + details : details;

            engine.LogError(text);

            if (writeToLog)
                InternalDebugLog.GetLog(@"InstallerAPI").LogError(message, exception);

            if (showErrorDialog)
                MessageBox(IntPtr.Zero, text, @"InstallerAPI", ErrorDialogType);
        }

        [DllImport(@"user32.dll", CharSet = CharSet.Auto)]
        private static extern int MessageBox(IntPtr hWnd, string text, string caption, uint type);
    }
}
