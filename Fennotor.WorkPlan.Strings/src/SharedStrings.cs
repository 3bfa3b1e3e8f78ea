/*
 * Serves localized strings for the current language, loaded lazily from an embedded YAML resource
 * named after LanguageName. A nested visitor flattens the YAML mappings into dotted keys, and the
 * resulting table is cached until LanguageName is set again. Lookups return either a fixed marker
 * text or a caller-supplied default when a name is absent.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using YamlDotNet.RepresentationModel;

namespace Fennotor.WorkPlan.Strings
{
    public static class SharedStrings
    {
        private static readonly string AssemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        private static string languageName;
        private static Dictionary<string, string> strings;
        private static Dictionary<string, string> Strings
        {
            get
            {
                // Null means never loaded or cleared by the LanguageName setter, so the next
                // access reparses the resource.
                if (strings == null)
                {
                    LoadLanguage();
                }
                return strings;
            }
        }
        public static string LanguageName
        {
            get
            {
                return languageName;
            }
            set
            {
                languageName = value;
                // The resource for the new name is read only on the next lookup.
                strings = null;
            }
        }

        private static void LoadLanguage()
        {
            var stream = new YamlStream();

            // For language "de" this reads Fennotor.WorkPlan.Strings.Languages.de.yml; a missing
            // resource gives a null stream, which the StreamReader constructor rejects.
            using (var fileReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Fennotor.WorkPlan.Strings.Languages." + languageName + ".yml"), Encoding.UTF8))
            {
                stream.Load(fileReader);
            }

            var visitor = new StringYamlVisitor();
            stream.Accept(visitor);
            strings = visitor.Strings;
        }

        public static string GetString(string name)
        {
            if (Strings.ContainsKey(name))
            {
                return Strings[name];
            }
            else
            {
                return "STRING NOT FOUND";
            }
        }
        public static string GetStringOrDefault(string name, string defaultValue)
        {
            if (Strings.ContainsKey(name))
            {
                return Strings[name];
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Pairs each key scalar with the scalar or mapping that follows it.
        /// </summary>
        private class StringYamlVisitor : YamlVisitorBase
        {
            private YamlScalarNode previousScalar;
            private Stack<string> contextStack = new Stack<string>();

            public Dictionary<string, string> Strings { get; } = new Dictionary<string, string>();

            public override void Visit(YamlMappingNode mapping)
            {
                // A pending key before a mapping makes that key a path segment for the nested
                // entries.
                if (previousScalar != null)
                {
                    contextStack.Push(previousScalar.Value);
                    previousScalar = null;
                }
                base.Visit(mapping);
            }

            public override void Visit(YamlScalarNode scalar)
            {
                if (previousScalar == null)
                {
                    previousScalar = scalar;
                }
                else
                {
                    // Stack enumerates innermost first, so Reverse gives outer-to-inner order: key
                    // open under menu then file yields menu.file.open, and at top level it yields
                    // .open.
                    var key = string.Join(".", contextStack.Reverse()) + "." + previousScalar.Value;
                    // A repeated flattened key makes Add throw.
                    Strings.Add(key, scalar.Value);
                    previousScalar = null;
                }
                base.Visit(scalar);
            }

            protected override void VisitChildren(YamlMappingNode mapping)
            {
                base.VisitChildren(mapping);
                // The root mapping pushed nothing, so the stack can be empty here.
                if (contextStack.Any())
                {
                    contextStack.Pop();
                }
            }
        }
    }
}
