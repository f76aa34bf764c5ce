/*
 * The path the setup started on.
 */
namespace InstallerAPI.Enumeration
{
    public enum InitialPath
    {
        Install,
        Edit
    }
}
