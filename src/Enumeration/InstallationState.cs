/*
 * Whether the engine detected the product on the machine.
 */
namespace InstallerAPI.Enumeration
{
    public enum InstallationState
    {
        DetectedAbsent,
        DetectedPresent
    }
}
