/*
 * Cancelable event data for an action about to run, naming it.
 */
using System.ComponentModel;

namespace InstallerAPI.Messaging.Events
{
    public abstract class BeforeActionEventArgs : CancelEventArgs, IActionEventArgs
    {
        public abstract string Action { get; }
    }
}
