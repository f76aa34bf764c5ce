/*
 * Base for import holders: Initialize composes the object's import fields from the shared default
 * container. It passes Engine on for error reporting if the container is built there.
 */
using System.ComponentModel.Composition;
using InstallerAPI.Common;

namespace InstallerAPI.MefImpl
{
    internal abstract class BaseExtension
    {
        protected BaseExtension(IEngineWrapper engine)
        {
            Engine = engine;
        }

        protected readonly IEngineWrapper Engine;

        protected void Initialize()
        {
            AttributedModelServices.ComposeParts(Mef.GetDefaultContainer(Engine), this);
        }
    }
}
