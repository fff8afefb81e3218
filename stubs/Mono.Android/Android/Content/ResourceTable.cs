// Stand-in for the Android host's resource lookup: the app's Resource class (Resource.designer.cs)
// maps ids to names, and the files under Resources/ beside the app give layouts and strings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    static class ResourceTable
    {
        static Assembly app;
        static Dictionary<string, Dictionary<int, string>> names;
        static Dictionary<string, string> strings;

        // The app assembly: the one the launcher came from, else any loaded one with a Resource.Layout.
        internal static void Load(Assembly a)
        {
            lock (typeof(ResourceTable)) { app = a; names = null; strings = null; }
        }

        static Type ResourceType(Assembly a) =>
            a.IsDynamic ? null : a.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.Namespace != "Android" && t.GetNestedType("Layout") != null);

        static Dictionary<string, Dictionary<int, string>> Names
        {
            get
            {
                lock (typeof(ResourceTable))
                {
                    if (names != null) return names;
                    var r = app != null ? ResourceType(app) : null;
                    if (r == null)
                        foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            try { r = ResourceType(a); } catch (ReflectionTypeLoadException) { }
                            if (r != null) { app = a; break; }
                        }
                    names = new Dictionary<string, Dictionary<int, string>>();
                    foreach (var kind in r?.GetNestedTypes() ?? new Type[0])
                    {
                        var map = names[kind.Name] = new Dictionary<int, string>();
                        foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                            map.TryAdd((int)(f.IsLiteral ? f.GetRawConstantValue() : f.GetValue(null)), f.Name);
                    }
                    return names;
                }
            }
        }

        internal static string BaseFolder
        {
            get
            {
                _ = Names;
                var dir = app != null && app.Location != "" ? Path.GetDirectoryName(app.Location) : null;
                return dir != null && Directory.Exists(Path.Combine(dir, "Resources")) ? dir : AppContext.BaseDirectory;
            }
        }

        internal static string Name(string kind, int id) =>
            Names.TryGetValue(kind, out var m) && m.TryGetValue(id, out var n) ? n : null;

        internal static int Id(string kind, string name) =>
            Names.TryGetValue(kind, out var m) ? m.FirstOrDefault(p => p.Value == name).Key : 0;

        // A resource file by folder and name, matched without regard to case.
        internal static string FindFile(string folder, string name)
        {
            var dir = Path.Combine(BaseFolder, "Resources", folder);
            var hit = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f =>
                string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null;
            return hit ?? throw new Resources.NotFoundException(folder + "/" + name);
        }

        internal static XElement Layout(int id)
        {
            var name = Name("Layout", id) ?? throw new Resources.NotFoundException("Layout id 0x" + id.ToString("x"));
            return XDocument.Load(FindFile("layout", name)).Root;
        }

        internal static string String(int id)
        {
            var name = Name("String", id) ?? throw new Resources.NotFoundException("String id 0x" + id.ToString("x"));
            return Strings.TryGetValue(name, out var s) ? s : throw new Resources.NotFoundException("@string/" + name);
        }

        static Dictionary<string, string> Strings
        {
            get
            {
                lock (typeof(ResourceTable))
                {
                    if (strings != null) return strings;
                    // Only Resources/values is read. Qualified folders such as values-fr are never
                    // consulted, so strings do not follow the device's language.
                    strings = new Dictionary<string, string>();
                    var dir = Path.Combine(BaseFolder, "Resources", "values");
                    if (Directory.Exists(dir))
                        foreach (var f in Directory.GetFiles(dir, "*.xml"))
                            foreach (var e in XDocument.Load(f).Root.Elements("string"))
                                strings[(string)e.Attribute("name")] = Unescape(e.Value);
                    return strings;
                }
            }
        }

        static string Unescape(string s) =>
            s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@").Replace("\\\\", "\\");

        // An attribute value: @string/name resolved, anything else as written.
        internal static string Text(string value)
        {
            if (value == null || !value.StartsWith("@string/")) return value == null ? null : Unescape(value);
            var name = value.Substring(8);
            return Strings.TryGetValue(name, out var s) ? s : throw new Resources.NotFoundException(value);
        }
    }

    public partial class Resources
    {
        public class NotFoundException : Exception { public NotFoundException(string name) : base("Resource not found: " + name) { } }
    }
}
