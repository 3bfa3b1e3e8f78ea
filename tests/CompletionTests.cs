/*
 * Checks how SharedCompletionSources hands out completion sources by key and caches them per
 * instance resolver; each test first installs a resolver that builds sources without live
 * dependencies.
 */
using System;
using System.Linq;
using Fennotor.WorkPlan.Completion;
using Fennotor.WorkPlan.Completion.IntelliCompleteSources;
using Fennotor.WorkPlan.Injection;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class CompletionTests
    {
        // Builds each type from its first constructor with null dependencies; no query runs.
        private class NullDependencyResolver : IInstanceResolver
        {
            /// <summary>
            /// A class is built through Activator with one null argument per parameter of its first
            /// public constructor; an interface resolves to null.
            /// </summary>
            public object GetInstance(Type type) =>
                type.IsInterface ? null : Activator.CreateInstance(type, new object[type.GetConstructors().First().GetParameters().Length]);
        }

        [Fact]
        public void SourcesAreNamedByClassPrefixAndDimension()
        {
            Injection.Injection.InstanceResolver = new NullDependencyResolver();

            Assert.IsType<CustomerIntelliCompleteSource>(SharedCompletionSources.Get("Customer"));
            Assert.IsType<WpUserIntelliCompleteSource>(SharedCompletionSources.Get("WpUser"));
            Assert.IsType<DimensionIntelliCompleteSource>(SharedCompletionSources.Get("Dim10"));
            // Keys match exactly: the bare Dimension name and Dim11 give null, while Dim10 maps to
            // the dimension source.
            Assert.Null(SharedCompletionSources.Get("Dimension"));
            Assert.Null(SharedCompletionSources.Get("Dim11"));
        }

        [Fact]
        public void ResolverChangeRebuildsSources()
        {
            Injection.Injection.InstanceResolver = new NullDependencyResolver();
            var before = SharedCompletionSources.Get("Order");
            Assert.Same(before, SharedCompletionSources.Get("Order"));

            // Assigning a new resolver, even one of the same class, must make the next Get build a
            // fresh source instead of returning the cached one.
            Injection.Injection.InstanceResolver = new NullDependencyResolver();
            Assert.NotSame(before, SharedCompletionSources.Get("Order"));
        }
    }
}
