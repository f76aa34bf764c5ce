/*
 * Holds all exports of T with metadata TU, imported lazily. GetInstance composes a fresh
 * collection against the shared default container and caches its imports here, so later calls
 * return the same sequence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using InstallerAPI.Common;

namespace InstallerAPI.MefImpl
{
    internal sealed class ExtensionsCollection<T, TU> : BaseExtension
    {
        [ImportMany]
#pragma warning disable CS0649
        private IEnumerable<Lazy<T, TU>> _importedInstances;
#pragma warning restore CS0649

        public ExtensionsCollection(IEngineWrapper engine) : base(engine)
        {
            _importedInstances = null;
        }

        public IEnumerable<Lazy<T, TU>> GetInstance()
        {
            if (!Equals(_importedInstances, null))
                return _importedInstances;

            return _importedInstances = CreateInstances(Engine);
        }

        private static IEnumerable<Lazy<T, TU>> CreateInstances(IEngineWrapper engine)
        {
            // This object itself is never composed; a second one is, and its imported field is
            // returned.
            var extensionsCollection = new ExtensionsCollection<T, TU>(engine);
            extensionsCollection.Initialize();

            return extensionsCollection._importedInstances;
        }
    }
}
