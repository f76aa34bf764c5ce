/*
 * The dictionary and sequence helpers, and how a failing sequence is reported to the engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InstallerAPI.Extensions;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace InstallerAPI.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void DictionaryHelpersReadAndWriteWithoutThrowing()
        {
            IDictionary<string, int> source = new Dictionary<string, int> { [@"a"] = 1 };

            // A null key gives the fallback instead of the ArgumentNullException a dictionary
            // lookup would throw; the next calls cover a found key, a missing key and a null
            // dictionary, each with -1 as the fallback.
            Assert.Equal(-1, source.GetValueIfKeyNotNull(null, -1));
            Assert.Equal(1, source.GetValueIfKeyNotNull(@"a", -1));
            Assert.Equal(-1, source.GetValueOrDefault(@"b", -1));
            Assert.Equal(-1, ((IDictionary<string, int>)null).GetValueOrDefault(@"a", -1));

            // Overwrites the existing key (1 becomes 2) and adds the new one, without the
            // ArgumentException that Add throws for a duplicate.
            source.AddValueOrOverride(@"a", 2);
            source.AddValueOrOverride(@"b", 3);
            Assert.Equal(new Dictionary<string, int> { [@"a"] = 2, [@"b"] = 3 }, source);
        }

        [Fact]
        public void ToDictionaryRebuildsPairsWithOrWithoutAComparer()
        {
            var pairs = new[] { new KeyValuePair<string, int>(@"A", 1) };

            // The comparer decides lookups: with OrdinalIgnoreCase the key stored as "A" is found
            // by "a", and without a comparer a repeated key throws ArgumentException.
            Assert.Equal(1, DictionaryExtensions.ToDictionary(pairs)[@"A"]);
            Assert.Equal(1, DictionaryExtensions.ToDictionary(pairs, StringComparer.OrdinalIgnoreCase)[@"a"]);
            Assert.Throws<ArgumentException>(() => DictionaryExtensions.ToDictionary(pairs.Concat(pairs)));
        }

        [Fact]
        public void ApplyActionRunsOnEachElementAndProjects()
        {
            var seen = new List<int>();

            // seen.Add returns void, so this binds to the Action overload, which runs it once per
            // element in order; the lambda below returns a value and binds to the projecting
            // overload.
            new[] { 1, 2, 3 }.ApplyAction(seen.Add);

            Assert.Equal(new[] { 1, 2, 3 }, seen);
            Assert.Equal(new[] { 2, 4, 6 }, seen.ApplyAction(x => x * 2));
        }

        [Fact]
        public void TrueAndFalseChecksOverAllAndAny()
        {
            var source = new[] { 1, 2, 3 };

            Assert.False(source.IsTrueForAll(x => x > 1));
            Assert.True(source.IsTrueForAny(x => x > 1));
            Assert.False(source.IsFalseForAll(x => x > 1));
            Assert.True(source.IsFalseForAny(x => x > 1));
            // All over an empty sequence is true, as with Enumerable.All.
            Assert.True(new int[0].IsTrueForAll(x => x > 1));
        }

        [Fact]
        public void OrderLikePutsUnknownAndNullKeysLastInSourceOrder()
        {
            var items = new[] { @"c", null, @"a", @"b", @"d" };

            // Keys found in the order list come first in that list's order (b, then a); c, null
            // and d are not in it and keep their source order at the end.
            Assert.Equal(new[] { @"b", @"a", @"c", null, @"d" }, items.OrderLike(new[] { @"b", @"a" }, x => x));
            // For a repeated key the later index wins: a sits at 0 and 2 and maps to 2, while b
            // maps to 1.
            Assert.Equal(new Dictionary<string, int> { [@"a"] = 2, [@"b"] = 1 },
                         EnumerableExtensions.CreateOrderDictionary(new[] { @"a", @"b", @"a" }));
        }

        [Fact]
        public void ASourceThatFailsWhileListedIsReportedAndGivesNothing()
        {
            // Find clears earlier lines, so Last below is the report from this test.
            var engine = RecordingEngine.Find();

            // Failing is lazy, so the exception rises only when Assert.Empty enumerates the
            // result; ApplyAction must catch it, give back nothing even though 1 was yielded
            // first, and log its own name with the exception message at Error.
            Assert.Empty(Failing().ApplyAction(x => x));
            Assert.Equal((LogLevel.Error, @"ApplyAction: changed"), engine.Lines.Last());
        }

        private static IEnumerable<int> Failing()
        {
            yield return 1;
            throw new InvalidOperationException(@"changed");
        }
    }
}
