/*
 * Acts as the bootstrapper application: finds the engine, sets its log level, works out the chosen
 * path of a related bundle from its arguments, prints it, logs it to the engine and writes it to
 * a diagnostic log in the default folder.
 */
using System;
using System.Reflection;
using InstallerAPI;
using InstallerAPI.Common;
using InstallerAPI.Enumeration;
using InstallerAPI.Extensions;
using InstallerAPI.MefImpl;
using InstallerAPI.Stubs;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace InstallerAPI.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 5)
            {
                Console.WriteLine(@"usage: RelatedOperation ChosenPath InitialPath InstallationState SeverityLevel");

                return 1;
            }

            // Burn starts a bootstrapper application from native code, so there is no entry
            // assembly; this does the same.
            Assembly.SetEntryAssembly(null);
            var engine = (ConsoleEngine)Mef.GetService<IEngineWrapper>();
            engine.LogLevel = args[4].ToEnumValue<SeverityLevel>();

            var chosenPath = args[0].ToEnumValue<RelatedOperation>()
                                    .CalculateChosenPath(args[1].ToEnumValue<ChosenPath>(),
                                                         args[2].ToEnumValue<InitialPath>(),
                                                         args[3].ToEnumValue<InstallationState>());
            var text = chosenPath == null ? @"No chosen path is needed." : $@"Chosen path: {chosenPath}";

            Console.WriteLine(text);
            engine.LogSeverity(text, expectedLevel: SeverityLevel.Information);
            InternalDebugLog.GetLog(@"Example").LogInfo(text);

            return 0;
        }
    }
}
