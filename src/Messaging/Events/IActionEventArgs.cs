/*
 * Event data that names the action it belongs to.
 */
namespace InstallerAPI.Messaging.Events
{
    public interface IActionEventArgs
    {
        string Action { get; }
    }
}
