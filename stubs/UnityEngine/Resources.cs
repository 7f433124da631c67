// Stand-in of the Unity engine (headless): Resources.Load from a folder (case-insensitive paths).
// Text files are TextAssets; "<path>.prefab" is a view description (see README); art and sound are blank
// placeholders named after the path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }
    public class Sprite : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string property, Color value) { colors[property] = value; }
        public Color GetColor(string property) { return colors.TryGetValue(property, out Color c) ? c : Color.white; }
    }

    public static class Resources
    {
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly string[] text_extensions = { ".txt", ".json", ".csv", ".bytes", ".xml" };

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                GameObject go = LoadPrefab(path);
                if (go != null) return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
                if (type != typeof(Object)) return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string file = null;
                foreach (string ext in text_extensions) if ((file = Find(path + ext)) != null) break;
                if (file == null) return null;
                return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) };
            }
            Object blank = (Object)Activator.CreateInstance(type, true);
            blank.name = Path.GetFileName(path);
            return blank;
        }

        static GameObject LoadPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject cached)) return cached;
            string file = Find(path + ".prefab");
            if (file == null) return null;
            GameObject go = new GameObject(Path.GetFileNameWithoutExtension(file), true);
            Cloner.Description d = new Cloner.Description();
            List<Component> roots = new List<Component>();
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0) continue;
                int eq = line.IndexOf('=');
                if (eq > 0) { d.lengths[line.Substring(0, eq).Trim()] = int.Parse(line.Substring(eq + 1).Trim()); continue; }
                int lt = line.IndexOf('<');
                if (lt > 0) { d.panels[line.Substring(0, lt).Trim()] = line.Substring(lt + 1).Trim(); continue; }
                int colon = line.IndexOf(':');
                if (colon > 0) { d.extras[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries); continue; }
                Type type = TypeByName(line);
                if (type == null) throw new InvalidOperationException(file + ": no component type " + line);
                roots.Add(go.AddComponent(type));
            }
            foreach (Component c in roots) c.OnBlank();
            foreach (Component c in roots) Cloner.Fill(c, d);
            return prefabs[path] = go;
        }

        // Path lookup below Folder, each segment matched without regard to case.
        static string Find(string path)
        {
            string dir = Folder;
            string[] parts = path.Replace('\\', '/').Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(dir)) return null;
                string match = null;
                IEnumerable<string> entries = i == parts.Length - 1 ? Directory.EnumerateFiles(dir) : Directory.EnumerateDirectories(dir);
                foreach (string e in entries)
                    if (string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase)) { match = e; break; }
                if (match == null) return null;
                dir = match;
            }
            return dir;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        internal static Type TypeByName(string name)
        {
            if (types.TryGetValue(name, out Type found)) return found;
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { all = e.Types; }
                foreach (Type t in all)
                    if (t != null && typeof(Component).IsAssignableFrom(t) && (t.Name == name || t.FullName == name)) { found = t; break; }
                if (found != null) break;
            }
            return types[name] = found;
        }
    }
}
