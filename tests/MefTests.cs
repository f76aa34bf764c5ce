/*
 * Service and extension lookup through the MEF container, and how failing lookups are reported.
 */
using System.ComponentModel.Composition;
using System.Linq;
using InstallerAPI.Common;
using InstallerAPI.Enumeration;
using InstallerAPI.MefImpl;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace InstallerAPI.Tests
{
    /// <summary>
    /// An extension contract with metadata: Greeter exports it with Language set to English, which
    /// is read back through IGreeterMetadata by property name.
    /// </summary>
    public interface IGreeter
    {
        string Greet();
    }

    public interface IGreeterMetadata
    {
        string Language { get; }
    }

    /// <summary>
    /// No part exports this, so a lookup of it finds nothing.
    /// </summary>
    public interface IMissing
    {
    }

    public interface IBroken
    {
    }

    [Export(typeof(IGreeter))]
    [ExportMetadata(@"Language", @"English")]
    public sealed class Greeter : IGreeter
    {
        public string Greet() => @"Hello";
    }

    [Export(typeof(IBroken))]
    public sealed class Broken : IBroken
    {
        /// <summary>
        /// Throws when the container creates the part, so a lookup of IBroken finds the export but
        /// fails while building it.
        /// </summary>
        public Broken()
        {
            throw new System.InvalidOperationException(@"Broken part");
        }
    }

    public class MefTests
    {
        [Fact]
        public void GetServiceFindsTheOneExportedEngine()
        {
            var engine = RecordingEngine.Find();

            // The lookup returns the same instance Find returned and writes no line on success.
            Assert.Same(engine, Mef.GetService<IEngineWrapper>());
            Assert.Empty(engine.Lines);
        }

        [Fact]
        public void GetServiceOfAMissingServiceLogsNotFound()
        {
            var engine = RecordingEngine.Find();

            // A missing service gives null and one Error line naming only the short type name.
            Assert.Null(Mef.GetService<IMissing>());
            Assert.Equal((LogLevel.Error, @"[ExtractFromCompositionContainer]: service with type IMissing not found. Something went wrong..."),
                         engine.Lines.Last());
        }

        [Fact]
        public void TryImportValueFindsTheExtension()
        {
            var engine = RecordingEngine.Find();

            Assert.True(Mef.TryImportValue<IGreeter>(out var greeter, engine));
            Assert.Equal(@"Hello", greeter.Greet());
        }

        [Fact]
        public void TryImportValuesFindsTheExtensionsWithMetadata()
        {
            var engine = RecordingEngine.Find();

            // Each result pairs the exported value with its metadata.
            Assert.True(Mef.TryImportValues<IGreeter, IGreeterMetadata>(out var greeters, engine));
            var greeter = Assert.Single(greeters);
            Assert.Equal(@"English", greeter.Metadata.Language);
            Assert.Equal(@"Hello", greeter.Value.Greet());
        }

        [Fact]
        public void AFailingLookupAtInformationGivesTheShortReportOnly()
        {
            var engine = RecordingEngine.Find();

            // At Find's default Information level the failure is logged at Error with the full
            // type name and the exception message, and the lack of stack frame lines shows the
            // short form.
            Assert.False(Mef.TryImportValue<IBroken>(out var broken, engine));
            Assert.Null(broken);
            var (level, message) = engine.Lines.First();
            Assert.Equal(LogLevel.Error, level);
            Assert.StartsWith(@"Failure TryImportValue for " + typeof(IBroken).FullName + @": ", message);
            Assert.DoesNotContain(@"   at ", message);
        }

        [Fact]
        public void AFailingLookupAtTraceIsVerboseShowsTheDialogAndWritesTheDefaultLog()
        {
            // At Trace the same failure is expected in full, with stack frames, and also in the
            // dialog and the default log, which is cleared first so only this run's files are
            // searched.
            var engine = RecordingEngine.Find(SeverityLevel.Trace);
            DefaultLog.Clear();

            var dialog = NativeStandardError.Capture(() =>
                Assert.False(Mef.TryImportValue<IBroken>(out _, engine)));

            var message = engine.Lines.First().Message;
            Assert.Contains(@"   at ", message);
            // The dialog text is the caption in brackets followed by the same message the engine
            // received.
            Assert.Equal(@"[InstallerAPI] " + message, dialog.TrimEnd());
            Assert.Contains(DefaultLog.Files(), file => file.Contains(@"Failure TryImportValue for " + typeof(IBroken).FullName));
        }
    }
}
