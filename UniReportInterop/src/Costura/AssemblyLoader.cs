/*
 * Resolves assemblies the runtime could not find on its own, by looking them up in this assembly's
 * manifest resources. Attach hooks ResolveAssembly to the current AppDomain's AssemblyResolve
 * event. For each request it first checks nullCache, then returns any loaded assembly with the
 * same simple name and culture, and only then reads an embedded resource. Resources whose names
 * end in ".zip" are deflate-decompressed into memory first. The static constructor fills the name
 * maps once, and symbolNames gets no entries, so assemblies are always loaded without symbols.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace Costura
{
    internal static class AssemblyLoader
    {
        /// <summary>
        /// Names that once failed to resolve. A repeat request returns null at once, which also
        /// stops the Assembly.Load below from re-entering this handler without end. The handler
        /// may run on several threads at once.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> nullCache = new ConcurrentDictionary<string, bool>();
        /// <summary>
        /// Maps a lookup key to the manifest resource that holds the assembly. The key is the
        /// lowercase simple name, prefixed with "culture." for satellite assemblies.
        /// </summary>
        private static readonly Dictionary<string, string> assemblyNames;
        /// <summary>
        /// Uses the same keys as assemblyNames, for symbol resources; since nothing is added here,
        /// LoadStream always returns null for it.
        /// </summary>
        private static readonly Dictionary<string, string> symbolNames;

        static AssemblyLoader()
        {
            assemblyNames = new Dictionary<string, string>();
            symbolNames = new Dictionary<string, string>();
            // The key must be lowercase because ReadFromEmbeddedResources lowercases the requested
            // name before the lookup.
            assemblyNames.Add("newtonsoft.json", "costura.newtonsoft.json.dll.zip");
        }

        public static void Attach()
        {
            var currentDomain = AppDomain.CurrentDomain;

            // Each call to Attach adds one more handler, and a handler is only consulted for loads
            // that fail after it is attached.
            currentDomain.AssemblyResolve += (s, e) => ResolveAssembly(e.Name);
        }

        /// <summary>
        /// A null culture maps to the same value as the invariant culture, so a neutral request
        /// matches a neutral assembly either way.
        /// </summary>
        private static string CultureToString(CultureInfo culture)
        {
            if (culture == null)
            {
                return "";
            }

            return culture.Name;
        }

        /// <summary>
        /// Version and public key token are ignored, so the first loaded assembly whose simple name
        /// and culture match case-insensitively is returned, even if its version differs.
        /// </summary>
        private static Assembly ReadExistingAssembly(AssemblyName name)
        {
            var currentDomain = AppDomain.CurrentDomain;
            var assemblies = currentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                var assemblyName = assembly.GetName();

                if (string.Equals(assemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) &&
                    string.Equals(CultureToString(assemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly;
                }
            }

            return null;
        }

        private static void CopyTo(Stream source, Stream destination)
        {
            var buffer = new byte[81920];
            int read;

            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// A ".zip" name is inflated completely into a MemoryStream rewound to 0, so its Length is
        /// known and it outlives the disposed resource stream. Any other name returns the resource
        /// stream itself, or null if there is none.
        /// </summary>
        private static Stream LoadStream(string fullname)
        {
            var thisAssembly = Assembly.GetExecutingAssembly();

            if (fullname.EndsWith(".zip"))
            {
                using (var stream = thisAssembly.GetManifestResourceStream(fullname))
                using (var compression = new DeflateStream(stream, CompressionMode.Decompress))
                {
                    var memory = new MemoryStream();
                    CopyTo(compression, memory);
                    memory.Position = 0;
                    return memory;
                }
            }

            return thisAssembly.GetManifestResourceStream(fullname);
        }

        /// <summary>
        /// Returns null when the key has no entry in the given map.
        /// </summary>
        private static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            if (resourceNames.TryGetValue(name, out var resourceName))
            {
                return LoadStream(resourceName);
            }

            return null;
        }

        /// <summary>
        /// The buffer is sized from stream.Length, so the stream must report its length, as the
        /// MemoryStream from LoadStream does.
        /// </summary>
        private static byte[] ReadStream(Stream stream)
        {
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        private static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            var name = requestedAssemblyName.Name.ToLowerInvariant();
            if (requestedAssemblyName.CultureInfo != null && !String.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                // A request for "Newtonsoft.Json" with culture "de" gives the key
                // "de.newtonsoft.json", while a neutral request gives "newtonsoft.json".
                name = string.Format("{0}.{1}", requestedAssemblyName.CultureInfo.Name, name);
            }

            byte[] assemblyBytes;
            using (var assemblyStream = LoadStream(assemblyNames, name))
            {
                if (assemblyStream == null)
                {
                    // A null result makes ResolveAssembly record the name in nullCache.
                    return null;
                }
                assemblyBytes = ReadStream(assemblyStream);
            }

            using (var symbolsStream = LoadStream(symbolNames, name))
            {
                if (symbolsStream != null)
                {
                    var symbolsBytes = ReadStream(symbolsStream);
                    return Assembly.Load(assemblyBytes, symbolsBytes);
                }
                return Assembly.Load(assemblyBytes);
            }
        }

        /// <summary>
        /// Takes the full display name. Only that exact text is cached on failure, so a request
        /// differing only in its version text is tried again.
        /// </summary>
        public static Assembly ResolveAssembly(string assemblyName)
        {
            if (nullCache.ContainsKey(assemblyName))
            {
                return null;
            }

            var name = new AssemblyName(assemblyName);

            var existingAssembly = ReadExistingAssembly(name);

            if (existingAssembly != null)
            {
                return existingAssembly;
            }

            var assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, name);

            if (assembly == null)
            {
                nullCache.TryAdd(assemblyName, true);

                // The == test holds only when Retargetable is the sole flag set. In that case a
                // plain load by name is tried after the name has been cached.
                if (name.Flags == AssemblyNameFlags.Retargetable)
                {
                    assembly = Assembly.Load(name);
                }
            }

            return assembly;
        }
    }
}
