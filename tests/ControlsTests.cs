/*
 * Tests the caching in CachingIntelliCompleteSource through a subclass that counts how often the
 * real query runs.
 */
using System.Collections.Generic;
using System.Linq;
using Fennotor.WorkPlan.Controls;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class ControlsTests
    {
        private class CountingSource : CachingIntelliCompleteSource
        {
            public int Calls;

            protected override IEnumerable<IntelliCompleteItem> DoQuery(string key, int maxResults, IntelliCompleteContext context)
            {
                Calls++;
                // Always yields five items, whatever maxResults asks for, so any trimming the
                // tests see comes from the base class.
                return Enumerable.Range(1, 5).Select(i => new IntelliCompleteItem { Key = i, Description = key + i });
            }
        }

        [Fact]
        public void RepeatedQueryIsServedTrimmedFromCache()
        {
            var source = new CountingSource();
            source.Query("a", 3, null);
            var items = source.Query("a", 3, null).ToList();
            // The second identical query is answered from the cache, cut to the three items
            // requested.
            Assert.Equal(1, source.Calls);
            Assert.Equal(new[] { 1, 2, 3 }, items.Select(i => i.Key));
        }

        [Fact]
        public void QueryWithContextBypassesCache()
        {
            var source = new CountingSource();
            var context = new IntelliCompleteContext { OrderRef = 7 };
            source.Query("a", 3, context);
            source.Query("a", 3, context);
            // With a context set, both queries reach DoQuery.
            Assert.Equal(2, source.Calls);
        }
    }
}
