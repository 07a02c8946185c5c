// Stand-in for the Android platform: the app's packaged resources, read at run time from the
// Resources folder (with aapt's R.txt) and AndroidManifest.xml that the app's build copies beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.Res;

namespace Android.Host
{
    /// <summary>
    /// Looks up the app's resources from files beside the program. The first id query reads R.txt
    /// into tables between ids and type/name pairs, and reads the values XML files into texts.
    /// After that, an id resolves to its name, its value text or the matching file in its type
    /// folder, and an unknown id throws NotFoundException. The manifest gives the package name and
    /// version attributes.
    /// </summary>
    public static class AppResources
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static Resources instance;
        static XDocument manifest;
        static Dictionary<int, (string Type, string Name)> names;
        static Dictionary<(string Type, string Name), int> ids;
        static Dictionary<(string Type, string Name), string> values;

        public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Resources Instance => instance ??= new Resources();

        public static XDocument Manifest => manifest ??= XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));

        public static string PackageName => (string)Manifest.Root.Attribute("package");

        public static string VersionName => (string)Manifest.Root.Attribute(AndroidNs + "versionName");

        public static int VersionCode => (int)Manifest.Root.Attribute(AndroidNs + "versionCode");

        // The id of a resource by type and name ("id", "btn_au_region"), 0 when there is none.
        public static int IdOf(string type, string name)
        {
            Load();
            return ids.TryGetValue((type, name), out var id) ? id : 0;
        }

        public static int IdOf(string idName) => IdOf("id", idName);

        public static string NameOf(int id) => Entry(id).Name;

        public static string TypeOf(int id) => Entry(id).Type;

        // The text of a values resource (string, color, dimen ...).
        public static string Value(int id)
        {
            Load();
            return values.TryGetValue(Entry(id), out var value) ? value : throw new Resources.NotFoundException(Hex(id));
        }

        // The file of a file resource (layout, anim, drawable, raw, xml); aapt's names are lower-cased.
        public static string File(int id)
        {
            var (type, name) = Entry(id);
            var dir = Path.Combine(Folder, type);
            return (Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0])
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).ToLowerInvariant() == name) ?? throw new Resources.NotFoundException(Hex(id));
        }

        static (string Type, string Name) Entry(int id)
        {
            Load();
            return names.TryGetValue(id, out var entry) ? entry : throw new Resources.NotFoundException(Hex(id));
        }

        static string Hex(int id) => "Resource ID #0x" + id.ToString("x");

        static void Load()
        {
            if (names != null)
            {
                return;
            }
            var n = new Dictionary<int, (string, string)>();
            var i = new Dictionary<(string, string), int>();
            var v = new Dictionary<(string, string), string>();
            foreach (var parts in System.IO.File.ReadLines(Path.Combine(Folder, "R.txt")).Select(l => l.Split(' ')).Where(p => p.Length == 4 && p[0] == "int"))
            {
                var id = Convert.ToInt32(parts[3], 16);
                n[id] = (parts[1], parts[2]);
                i[(parts[1], parts[2])] = id;
            }
            foreach (var file in Directory.GetFiles(Path.Combine(Folder, "values"), "*.xml"))
            {
                foreach (var e in XDocument.Load(file).Root.Elements().Where(e => e.Attribute("name") != null))
                {
                    v[((string)e.Attribute("type") ?? e.Name.LocalName, (string)e.Attribute("name"))] = e.Value;
                }
            }
            (ids, values, names) = (i, v, n);
        }
    }
}
