/*
 * Enum parsing by name and the cancelable action event data.
 */
using InstallerAPI.Extensions;
using InstallerAPI.Messaging.Events;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace InstallerAPI.Tests
{
    public class EnumAndEventTests
    {
        /// <summary>
        /// It supplies only the action name; Cancel comes from BeforeActionEventArgs.
        /// </summary>
        private sealed class BeforeInstall : BeforeActionEventArgs
        {
            public override string Action => @"Install";
        }

        [Fact]
        public void ToEnumValueIgnoresCaseAndGivesZeroForAnUnknownName()
        {
            // Names match ignoring case; an unknown name gives default(T) instead of throwing, and
            // a non-enum type such as int gives 0 as well.
            Assert.Equal(RelatedOperation.MajorUpgrade, @"majorupgrade".ToEnumValue<RelatedOperation>());
            Assert.Equal(default(RelatedOperation), @"unknown".ToEnumValue<RelatedOperation>());
            Assert.Equal(0, @"Install".ToEnumValue<int>());
        }

        [Fact]
        public void BeforeActionEventArgsNamesItsActionAndCanBeCanceled()
        {
            var args = new BeforeInstall();
            // Read through the interface to show that the override is what IActionEventArgs
            // exposes.
            IActionEventArgs action = args;

            args.Cancel = true;

            Assert.Equal(@"Install", action.Action);
            Assert.True(args.Cancel);
        }
    }
}
