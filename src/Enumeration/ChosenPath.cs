/*
 * The setup path that CalculateChosenPath works out for a related bundle.
 */
namespace InstallerAPI.Enumeration
{
    public enum ChosenPath
    {
        Install,
        Edit,
        Repair,
        MajorUpgrade,
        InstallMajorUpgrade,
        SelfUninstall
    }
}
