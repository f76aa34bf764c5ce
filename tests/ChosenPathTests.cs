/*
 * The chosen path of a related bundle, one case for each branch of CalculateChosenPath.
 */
using System;
using InstallerAPI.Enumeration;
using InstallerAPI.Extensions;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace InstallerAPI.Tests
{
    public class ChosenPathTests
    {
        /// <summary>
        /// The three Remove rows differ only in initial path and detected state: from Edit with the
        /// product present the chosen Repair is kept, from Install with it present the result is
        /// MajorUpgrade, and from Edit with it absent it is InstallMajorUpgrade.
        /// </summary>
        [Theory]
        [InlineData(RelatedOperation.Install, ChosenPath.Repair, InitialPath.Install, InstallationState.DetectedAbsent, ChosenPath.Install)]
        [InlineData(RelatedOperation.None, ChosenPath.Repair, InitialPath.Install, InstallationState.DetectedPresent, ChosenPath.Repair)]
        [InlineData(RelatedOperation.MinorUpdate, ChosenPath.Edit, InitialPath.Edit, InstallationState.DetectedAbsent, ChosenPath.SelfUninstall)]
        [InlineData(RelatedOperation.MajorUpgrade, ChosenPath.Edit, InitialPath.Edit, InstallationState.DetectedPresent, ChosenPath.Edit)]
        [InlineData(RelatedOperation.Remove, ChosenPath.Repair, InitialPath.Edit, InstallationState.DetectedPresent, ChosenPath.Repair)]
        [InlineData(RelatedOperation.Remove, ChosenPath.Repair, InitialPath.Install, InstallationState.DetectedPresent, ChosenPath.MajorUpgrade)]
        [InlineData(RelatedOperation.Remove, ChosenPath.Repair, InitialPath.Edit, InstallationState.DetectedAbsent, ChosenPath.InstallMajorUpgrade)]
        [InlineData(RelatedOperation.Downgrade, ChosenPath.Install, InitialPath.Install, InstallationState.DetectedAbsent, ChosenPath.Edit)]
        [InlineData(RelatedOperation.Repair, ChosenPath.Install, InitialPath.Edit, InstallationState.DetectedPresent, ChosenPath.Repair)]
        public void CalculateChosenPathFollowsTheOperation(RelatedOperation operation, ChosenPath chosenPath,
                                                          InitialPath initialPath, InstallationState state,
                                                          ChosenPath expected)
        {
            // CalculateChosenPath is an extension on RelatedOperation, and its result is a
            // nullable ChosenPath, so the null case below can be asserted too.
            Assert.Equal(expected, operation.CalculateChosenPath(chosenPath, initialPath, state));
        }

        /// <summary>
        /// Same Remove operation, initial path and present product as the MajorUpgrade row above,
        /// but with Install already chosen; the expected null is what the example program prints as
        /// no chosen path being needed.
        /// </summary>
        [Fact]
        public void APresentProductInstalledAndChosenForInstallNeedsNoPath()
        {
            Assert.Null(RelatedOperation.Remove.CalculateChosenPath(ChosenPath.Install, InitialPath.Install,
                                                                    InstallationState.DetectedPresent));
        }

        [Fact]
        public void AnUndefinedOperationThrows()
        {
            // 99 is not a defined RelatedOperation value; the cast compiles because a C# enum
            // accepts any value of its underlying type, and the call must throw instead of
            // returning a path.
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                ((RelatedOperation)99).CalculateChosenPath(ChosenPath.Edit, InitialPath.Edit,
                                                          InstallationState.DetectedAbsent));
        }
    }
}
