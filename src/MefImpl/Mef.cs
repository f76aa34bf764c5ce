/*
 * Looks up services and extensions through one lazily built MEF container that covers the folders
 * and assemblies of the entry assembly and this library. GetService resolves the engine wrapper
 * first and asks the container for exactly one export. If that fails it composes a
 * SingleExtension, and it retries before logging an error. TryImportValue and TryImportValues
 * compose import holders against the same container. Every lookup runs inside SafeActionExecute,
 * which reports caught failures to the engine and returns false with a fallback value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using System.Threading;
using InstallerAPI.Common;
using InstallerAPI.Extensions;
using SeverityLevel = InstallerAPI.Enumeration.SeverityLevel;

namespace InstallerAPI.MefImpl
{
    public static class Mef
    {
        /// <summary>
        /// Stays null if building throws, so the next GetDefaultContainer call tries again.
        /// </summary>
        private static CompositionContainer _defaultContainer;

        public static T GetService<T>()
        {
            // No engine is fetched when T is the engine wrapper type or derives from it; otherwise
            // GetService<IEngineWrapper> would call itself forever.
            var engine = typeof(IEngineWrapper).IsAssignableFrom(typeof(T))
                ? null
                : GetService<IEngineWrapper>();

            return ExtractFromCompositionContainer<T>(engine);
        }

        public static CompositionContainer GetDefaultContainer(IEngineWrapper engine = null)
        {
            // engine matters only on the call that builds the container.
            return _defaultContainer ?? (_defaultContainer = InternalGetDefaultContainer(engine));
        }

        public static bool TryImportValue<T>(out T instance, IEngineWrapper engine = null)
        {
            // A missing export gives default(T) with a true result, so callers must check the
            // value as well.
            return SafeActionExecute(
                    engine,
                    () => new SingleExtension<T>(engine).GetInstance(),
                    out instance,
                    @default: default,
                    @"Failure TryImportValue for " + typeof(T).FullName);
        }

        public static bool TryImportValues<T, TU>(out IEnumerable<Lazy<T, TU>> instance, IEngineWrapper engine = null)
        {
            return SafeActionExecute(
                    engine,
                    () => new ExtensionsCollection<T, TU>(engine).GetInstance(),
                    out instance,
                    @default: Enumerable.Empty<Lazy<T, TU>>(),
                    @"Failure TryImportValues for " + typeof(T).FullName);
        }

        private static bool SafeActionExecute<TResult>
        (
            IEngineWrapper engine,
            Func<TResult> action,
            out TResult result,
            TResult @default,
            string errorMessage
        )
        {
            // True only when the engine log level could be read and equals Trace. It sets how
            // detailed the first report is, whether a dialog shows and whether the report is
            // logged.
            var isTrace = ExceptionExtensions.GetEngineLogLevel(out var engineLogLevel, engine) &&
                          engineLogLevel == SeverityLevel.Trace;

            // Set before the try so that the out value is the fallback on every catch path.
            result = @default;
            try
            {
                result = action == null ? @default : action.Invoke();

                return true;
            }
            catch (ObjectDisposedException exception)
            {
                exception.HandleException(engine);
            }
            catch (AggregateException aggregateException)
            {
                aggregateException.HandleException(engine, errorMessage,
                    isVerbose: isTrace,
                    showErrorDialog: isTrace,
                    writeToLog: isTrace);

                // Here and in the catches below, the detail items (inner exceptions, composition
                // errors with element name and description, root causes, loader exceptions) are
                // each reported separately after the summary.
                foreach (var exception in aggregateException.InnerExceptions)
                    exception.HandleException(engine);
            }
            catch (CompositionException compositionException)
            {
                compositionException.HandleException(engine, errorMessage,
                    isVerbose: isTrace,
                    showErrorDialog: isTrace,
                    writeToLog: isTrace);

                foreach (var compositionError in compositionException.Errors)
                    compositionError.Exception.HandleException(engine,
                                                                compositionError.Element.DisplayName + @": " +
                                                                compositionError.Description);

                foreach (var exception in compositionException.RootCauses)
                    exception.HandleException(engine);
            }
            catch (ReflectionTypeLoadException reflectionException)
            {
                reflectionException.HandleException(engine, errorMessage,
                    isVerbose: isTrace,
                    showErrorDialog: isTrace,
                    writeToLog: isTrace);

                foreach (var exception in reflectionException.LoaderExceptions)
                    exception.HandleException(engine);
            }
            catch (Exception exception) when (exception.IsOverallHandledException())
            {
                // Exceptions rejected by IsOverallHandledException propagate to the caller.
                exception.HandleException(engine, errorMessage,
                    isVerbose: isTrace,
                    showErrorDialog: isTrace,
                    writeToLog: isTrace);
            }

            return false;
        }

        private static CompositionContainer InternalGetDefaultContainer(IEngineWrapper engine)
        {
            try
            {
                // ToArray runs the catalog iterator inside the try, so failures while scanning
                // directories are reported here.
                var catalog = new AggregateCatalog(GetDefaultCatalogs().ToArray());

                return new CompositionContainer(catalog);
            }
            catch (Exception exception) when (exception.IsOverallHandledException())
            {
                exception.HandleException(engine);
                // Rethrown so that _defaultContainer stays unassigned and the caller sees the
                // failure.
                throw;
            }
        }

        private static IEnumerable<ComposablePartCatalog> GetDefaultCatalogs()
        {
            // Shared by the three calls so that no folder or assembly is cataloged twice. If the
            // entry assembly and this library share a folder, only one DirectoryCatalog is made,
            // and an assembly that it reads gets no AssemblyCatalog of its own.
            ICollection<string> assemblyList = new List<string>();
            ICollection<string> directories = new List<string>();

            // GetEntryAssembly is null when the process was started by unmanaged code; such an
            // assembly yields no catalogs.
            var catalogs = GetAssemblySpecificCatalogs(Assembly.GetEntryAssembly(), directories, assemblyList);
            foreach (var catalog in catalogs)
                yield return catalog;

            catalogs = GetAssemblySpecificCatalogs(Assembly.GetAssembly(typeof(BaseExtension)),
                                                    directories,
                                                    assemblyList);
            foreach (var catalog in catalogs)
                yield return catalog;

            catalogs = GetAssemblySpecificCatalogs(Assembly.GetExecutingAssembly(),
                                                    directories,
                                                    assemblyList);
            foreach (var catalog in catalogs)
                yield return catalog;

            // Used only when no assembly gave a usable folder.
            if (!directories.Any())
                yield return new ApplicationCatalog();
        }

        private static IEnumerable<ComposablePartCatalog> GetAssemblySpecificCatalogs
        (
            Assembly assembly,
            ICollection<string> directories,
            ICollection<string> assemblyList
        )
        {
            if (assembly != null)
            {
                // Location is empty for an assembly loaded from bytes, and the whitespace check
                // skips it.
                var directory = System.IO.Path.GetDirectoryName(assembly.Location);
                if (!string.IsNullOrWhiteSpace(directory) && !directories.Contains(directory))
                {
                    directories.Add(directory);
                    yield return new DirectoryCatalog(directory);
                }

                // A .dll in a listed folder is already read by that folder's DirectoryCatalog.
                var isInDirectoryCatalog = directories.Contains(directory) &&
                                           System.IO.Path.GetExtension(assembly.Location)
                                                 .Equals(@".dll", StringComparison.OrdinalIgnoreCase);
                if (!isInDirectoryCatalog && !assemblyList.Contains(assembly.FullName))
                {
                    assemblyList.Add(assembly.FullName);
                    yield return new AssemblyCatalog(assembly);
                }
            }
        }

        private static T ExtractFromCompositionContainer<T>(IEngineWrapper engine)
        {
            // A default result here starts up to seven more tries through AttemptInitAction.
            var importedInstance = InternalGetService<T>(engine);
            if (Equals(importedInstance, default(T)))
                AttemptInitAction(() =>
                {
                    // Writes the captured local, so a value found on a retry is what gets returned
                    // below.
                    importedInstance = InternalGetService<T>(engine);

                    return importedInstance;
                }, attempts: 5);

            // engine is null when T is the engine type, and LogError then does nothing.
            if (Equals(importedInstance, default(T)))
                engine.LogError(@"[ExtractFromCompositionContainer]: service with type " +
                                typeof(T).Name +
                                @" not found. Something went wrong...");

            return importedInstance;
        }

        private static T InternalGetService<T>(IEngineWrapper engine)
        {
            // GetExportedValue throws when there is no export of T or more than one; the failure
            // is reported and the default is kept.
            SafeActionExecute(engine, () => GetDefaultContainer(engine).GetExportedValue<T>(),
                               out var importedInstance, @default: default,
                               @"Failure GetService for " + typeof(T).FullName);

            if (Equals(importedInstance, default(T)))
                TryImportValue(out importedInstance, engine);

            return importedInstance;
        }

        /// <summary>
        /// With attempt 0 and attempts 5, failed calls at attempts 0 to 5 each spin and increment,
        /// and the call at attempt 6 stops the loop. So action runs at most seven times.
        /// </summary>
        private static void AttemptInitAction<T>(Func<T> action, int attempts = 5, int attempt = 0)
        {
            if (action == null)
                return;

            do
            {
                var result = action.Invoke();
                if (!Equals(result, default(T)) || attempt > attempts)
                    break;

                Thread.SpinWait(10);
                attempt++;
            } while (true);
        }
    }
}
