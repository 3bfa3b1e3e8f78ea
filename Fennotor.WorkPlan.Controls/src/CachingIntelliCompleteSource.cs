/*
 * Serves autocomplete lookups and remembers results that were asked for without a context for five
 * minutes. A subclass supplies DoQuery. Query caps its output at maxResults and stores it as an
 * array under the key and maxResults. Later calls with the same key and limit get the stored array
 * back until it expires.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Controls
{
    public abstract class CachingIntelliCompleteSource : IIntelliCompleteSource
    {
        /// <summary>
        /// Keyed by search text and result limit, so "ab" with 10 and "ab" with 20 are cached
        /// separately; entries are only ever replaced, never removed.
        /// </summary>
        private Dictionary<Tuple<string, int>, CachedResult> cachedResults = new Dictionary<Tuple<string, int>, CachedResult>();
        private class CachedResult
        {
            public IntelliCompleteItem[] Items { get; private set; }
            public DateTime ValidUntil { get; private set; }
            public CachedResult(IntelliCompleteItem[] results, DateTime validUntil)
            {
                this.Items = results;
                this.ValidUntil = validUntil;
            }
        }
        protected CachingIntelliCompleteSource()
        {
        }
        protected abstract IEnumerable<IntelliCompleteItem> DoQuery(string key, int maxResults, IntelliCompleteContext context);
        public IEnumerable<IntelliCompleteItem> Query(string key, int maxResults, IntelliCompleteContext context)
        {
            // Only calls without a context use the cache, because the key alone does not describe
            // context-bound results. A result is kept per key and maxResults.
            var cacheKey = Tuple.Create(key, maxResults);
            if (cachedResults.ContainsKey(cacheKey) && context == null)
            {
                CachedResult result = cachedResults[cacheKey];
                // An expired entry falls through to a fresh DoQuery, whose result then overwrites
                // it.
                if (result.ValidUntil > DateTime.Now)
                    return result.Items;
            }
            IntelliCompleteItem[] results = DoQuery(key, maxResults, context).Take(maxResults).ToArray();
            if (context == null)
                cachedResults[cacheKey] = new CachedResult(results, DateTime.Now.AddMinutes(5));
            return results;
        }
    }
}
