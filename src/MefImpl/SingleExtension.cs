/*
 * Imports a single export of T through the shared default container. It composes a fresh instance
 * on each GetInstance call until a non-default value is cached.
 */
using System.ComponentModel.Composition;
using InstallerAPI.Common;

namespace InstallerAPI.MefImpl
{
    internal sealed class SingleExtension<T> : BaseExtension
    {
        /// <summary>
        /// AllowDefault leaves the field at default(T) instead of throwing when no export matches.
        /// </summary>
        [Import(AllowDefault = true)]
#pragma warning disable CS0649
        private T _importedInstance;
#pragma warning restore CS0649

        public SingleExtension(IEngineWrapper engine) : base(engine)
        {
            _importedInstance = default;
        }

        public T GetInstance()
        {
            if (!Equals(_importedInstance, default(T)))
                return _importedInstance;

            return _importedInstance = CreateInstance(Engine);
        }

        private static T CreateInstance(IEngineWrapper engine)
        {
            var singleExtension = new SingleExtension<T>(engine);
            singleExtension.Initialize();

            return singleExtension._importedInstance;
        }
    }
}
