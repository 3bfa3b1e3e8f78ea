/*
 * Walks the dependency graph by reflection from a fixed list of views, services and interfaces,
 * and fails listing every broken link it finds. Follow adds each type to a breadcrumb path and
 * stops at types already seen or provided at startup. It unwraps generic factories to the type
 * they make, maps an interface to its single implementing class and recurses into the parameters
 * of a class's only public constructor. The shared seen set keeps each type to one visit, which
 * also ends cycles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    /// <summary>
    /// Reads the built assemblies reflection-only (WPF does not run here) and follows the constructors
    /// the container calls from what the start resolves: each service needs one class, each class one
    /// public constructor.
    /// </summary>
    public class CompositionTests
    {
        // Registered as instances or collections by the bootstrappers, or made by their fallbacks.
        private static readonly string[] Provided =
        {
            "Container", "IFennotorUniConnectionFactory", "IUniConnectionInfo", "IWorkPlanStartupInfoProvider",
            "ISelection", "IDetailTabItemSource", "IRootViewManager", "IEnumerable`1"
        };

        /// <summary>
        /// Types made by these factories are not walked; the argument of any other Factory`1 is
        /// followed as if it were asked for directly.
        /// </summary>
        private static readonly string[] ClosedFactories = { "UniCDbContext", "UniTDbContext", "IDatabaseUpdater", "IDatabaseDowngrader", "IUniClientConnection" };

        [Fact]
        public void EveryServiceTheStartAndTheMainWindowAskForHasOneClass()
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            // Reference assemblies for .NET Framework 4.8 come from the NuGet package cache:
            // NUGET_PACKAGES if set, else the user's .nuget/packages folder.
            var refs = Path.Combine(Environment.GetEnvironmentVariable("NUGET_PACKAGES") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nuget", "packages"),
                "microsoft.netframework.referenceassemblies.net48", "1.0.3", "build", ".NETFramework", "v4.8");
            // Dependencies of reflection-only assemblies are looked up in the output folder first,
            // then in the reference assemblies and their Facades folder; only when none has the
            // file is the assembly loaded by name.
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += (s, e) =>
            {
                var name = new AssemblyName(e.Name).Name + ".dll";
                var file = new[] { bin, refs, Path.Combine(refs, "Facades") }.Select(dir => Path.Combine(dir, name)).FirstOrDefault(File.Exists);
                return file != null ? Assembly.ReflectionOnlyLoadFrom(file) : Assembly.ReflectionOnlyLoad(e.Name);
            };
            // Candidate classes are the concrete, top-level classes of every product assembly in
            // the output folder, with the tests' own assembly left out.
            var classes = Directory.GetFiles(bin, "Fennotor.WorkPlan*.dll").Where(file => !file.EndsWith(".Tests.dll")).Concat(Directory.GetFiles(bin, "CTimWorkPlanLib.dll"))
                .SelectMany(file => Assembly.ReflectionOnlyLoadFrom(file).GetTypes())
                .Where(t => t.IsClass && !t.IsAbstract && !t.IsNested).ToList();

            var errors = new List<string>();
            var seen = new HashSet<Type>();
            void Follow(Type type, string path)
            {
                // The path grows before any check, so an error names the whole chain, e.g. "2
                // classes for > MainView > ISomething".
                path += " > " + type.Name;
                if (!seen.Add(type) || Provided.Contains(type.Name))
                    return;
                if (type.IsGenericType && type.Name.EndsWith("Factory`1"))
                {
                    var made = type.GetGenericArguments()[0];
                    if (!ClosedFactories.Contains(made.Name))
                        Follow(made, path);
                    return;
                }
                if (type.IsInterface)
                {
                    // Every scanned class assignable to the interface counts; finding none or
                    // several is reported, and the walk stops there.
                    var implementations = classes.Where(type.IsAssignableFrom).ToList();
                    if (implementations.Count == 1)
                        Follow(implementations[0], path);
                    else
                        errors.Add(implementations.Count + " classes for" + path);
                    return;
                }
                var constructors = type.GetConstructors();
                // A class reached must have exactly one public constructor, whose parameters are
                // followed in turn.
                if (constructors.Length != 1)
                    errors.Add(constructors.Length + " public constructors in" + path);
                else
                    foreach (var parameter in constructors[0].GetParameters())
                        Follow(parameter.ParameterType, path);
            }

            foreach (var root in new[] { "MainView", "WorkAssignmentMainView", "BudgetMainView", "WorkPlanDB", "WorklistStartupProcedures",
                                         "IStringProvider", "IUniAccessInfo", "IDatabaseUpdateView", "ISettingsRepository", "IGSettingsRepository",
                                         "IGroupModeSelectView", "ISplashView", "IWorkPlanRowFinalizer" })
                Follow(classes.Concat(classes.SelectMany(c => c.GetInterfaces())).First(t => t.Name == root), "");

            Assert.True(errors.Count == 0, string.Join(Environment.NewLine, errors));
            // Guards against a walk that ends early: more than 100 distinct types must have been
            // reached.
            Assert.True(seen.Count > 100);
        }
    }
}
