/*
 * Works out the setup path for a related bundle from the engine's RelatedOperation, the chosen
 * path, the initial path and whether the product is present. Null is returned only for a present
 * product whose initial and chosen paths are both Install.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using ChosenPath = InstallerAPI.Enumeration.ChosenPath;
using InitialPath = InstallerAPI.Enumeration.InitialPath;
using InstallationState = InstallerAPI.Enumeration.InstallationState;

namespace InstallerAPI.Extensions
{
    public static class ChosenPathExtensions
    {
        public static ChosenPath? CalculateChosenPath
        (
            this RelatedOperation operation,
            ChosenPath chosenPath,
            InitialPath initialPath,
            InstallationState state
        )
        {
            // This is checked before the switch, so this combination yields null for every
            // operation.
            if ((state == InstallationState.DetectedPresent) &&
                (initialPath == InitialPath.Install) && (chosenPath == ChosenPath.Install))
                return null;

            switch (operation)
            {
                case RelatedOperation.None:
                case RelatedOperation.Install:
                    return state == InstallationState.DetectedPresent ? chosenPath : ChosenPath.Install;
                case RelatedOperation.MinorUpdate:
                case RelatedOperation.MajorUpgrade:
                    return state == InstallationState.DetectedPresent ? chosenPath : ChosenPath.SelfUninstall;
                case RelatedOperation.Remove:
                    // Example: when the product is present, initial path Edit keeps chosenPath and
                    // any other initial path gives MajorUpgrade. When it is absent the result is
                    // InstallMajorUpgrade whatever the paths.
                    var chosenPathWithMajor =
                        initialPath == InitialPath.Edit ? chosenPath : ChosenPath.MajorUpgrade;

                    return state == InstallationState.DetectedPresent
                        ? chosenPathWithMajor
                        : ChosenPath.InstallMajorUpgrade;
                // Downgrade and Repair ignore the state and both paths.
                case RelatedOperation.Downgrade:
                    return ChosenPath.Edit;
                case RelatedOperation.Repair:
                    return ChosenPath.Repair;
                default:
                    throw new ArgumentOutOfRangeException(nameof(operation), operation, null);
            }
        }
    }
}
