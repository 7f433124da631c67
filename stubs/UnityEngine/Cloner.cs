// Stand-in of the Unity engine (headless): Instantiate (copy of a hierarchy with its serialized fields,
// references inside the hierarchy pointing at the copies) and the blank filling of view descriptions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        public static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            Player.BeginBuild();
            try
            {
                GameObject copy = CopyTree(original, map, building: false);
                copy.name = original.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                foreach (Object o in new List<Object>(map.Values))
                    if (o is Component c && !(c is Transform)) Fill(c, Description.None);
                if (parent != null) copy.transform.SetParent(parent, false);
                return copy;
            }
            finally { Player.EndBuild(); }
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map, bool building)
        {
            GameObject copy = new GameObject(original.name, false) { tag = original.tag, layer = original.layer };
            copy.active_self = original.active_self;
            map[original] = copy;
            Transform t = original.transform, ct = copy.transform;
            map[t] = ct;
            ct.localPosition = t.localPosition; ct.localRotation = t.localRotation; ct.localScale = t.localScale;
            RectTransform r = (RectTransform)t, cr = (RectTransform)ct;
            cr.anchorMin = r.anchorMin; cr.anchorMax = r.anchorMax; cr.pivot = r.pivot; cr.sizeDelta = r.sizeDelta;
            foreach (Component c in original.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.game_object = copy;
                if (c is Behaviour b) ((Behaviour)cc).enabled = b.enabled;
                copy.components.Add(cc);
                map[c] = cc;
                Player.Created(cc);
            }
            foreach (Transform child in t.children)
                CopyTree(child.gameObject, map, building).transform.SetParent(ct, false);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != null && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(Fields))
                {
                    if (type.Assembly != engine && !Serialized(f)) continue;
                    // Event and delegate fields keep what the new component's constructor gave
                    // them in this stub, unlike Unity, whose Instantiate copies the persistent
                    // listeners of serialized UnityEvent fields.
                    if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, Map(f.GetValue(from), map));
                }
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array a)
            {
                Array copy = (Array)a.Clone();
                if (a.Rank > 1 || !typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) return copy;
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Map(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Map(item, map));
                return copy;
            }
            // Any other reference value is shared between the original and the copy here, such as
            // an instance of a serializable class or the elements of an array of non-Object type,
            // whereas Unity's Instantiate gives the copy its own deserialized instances.
            return value;
        }

        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly) return false;
            return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
        }

        // Fills every null serialized field of a UnityEngine.Object type with a blank, as the inspector
        // would have wired it (see README: view descriptions).
        internal static void Fill(Component c, Description d)
        {
            for (Type type = c.GetType(); type != null && type.Assembly != engine; type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(Fields))
                {
                    if (!Serialized(f)) continue;
                    Type ft = f.FieldType;
                    if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
                    {
                        if (f.GetValue(c) is Array existing && existing.Length > 0)
                        {
                            // An array the code sizes itself: the inspector fills its elements.
                            for (int i = 0; i < existing.Length; i++)
                                if ((Object)existing.GetValue(i) == null) existing.SetValue(Blank(c, ft.GetElementType(), f.Name, f.Name + i, d), i);
                            continue;
                        }
                        int n = d.lengths.TryGetValue(f.Name, out int len) ? len : 0;
                        Array array = Array.CreateInstance(ft.GetElementType(), n);
                        for (int i = 0; i < n; i++) array.SetValue(Blank(c, ft.GetElementType(), f.Name, f.Name + i, d), i);
                        f.SetValue(c, array);
                    }
                    else if (ft.IsArray && f.GetValue(c) == null && d.lengths.TryGetValue(f.Name, out int count))
                        f.SetValue(c, Array.CreateInstance(ft.GetElementType(), count));
                    else if (typeof(Object).IsAssignableFrom(ft) && (Object)f.GetValue(c) == null)
                        f.SetValue(c, Blank(c, ft, f.Name, f.Name, d));
                }
        }

        static Object Blank(Component owner, Type type, string field, string name, Description d)
        {
            GameObject go = owner.gameObject;
            if (type.IsAbstract) return null;
            if (typeof(Component).IsAssignableFrom(type) && type != typeof(Transform) && type != typeof(RectTransform))
            {
                if (go.is_asset && Registered(type)) return null;
                // A field that the description gives extras gets a blank of its own.
                Component found = d.extras.ContainsKey(field) ? null : go.GetComponent(type);
                for (Transform t = go.transform.parent; found == null && t != null && !d.extras.ContainsKey(field); t = t.parent) found = t.gameObject.GetComponent(type);
                if (found == null && Registered(type))
                    foreach (GameObject other in Player.AllObjects()) if ((found = other.GetComponent(type)) != null) break;
                if (found != null) return found;
            }
            else if (type != typeof(GameObject) && type != typeof(Transform) && type != typeof(RectTransform))
            {
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
                return asset;
            }
            if (!d.extras.TryGetValue(go.name + "." + field, out string[] extras)) d.extras.TryGetValue(field, out extras);
            // "@Name" / "@Name/Name": the blank sits in that child (path) of the view, made once; in an
            // array's element, '#' stands for its index ("@button#": the blank of element 2 sits in button2).
            string holder = extras == null ? null : Array.Find(extras, e => e[0] == '@');
            GameObject panel = go;
            if (holder != null)
                foreach (string part in holder.Substring(1).Replace("#", name.Substring(field.Length)).Split('/')) panel = panel.transform.Find(part)?.gameObject ?? Child(panel, part);
            // A prefab the view copies is an asset outside the scene, as in Unity: only its copies are live.
            GameObject child = field.StartsWith("prefab") ? new GameObject(name, true) : Child(panel, name);
            List<Component> added = new List<Component>();
            if (typeof(Component).IsAssignableFrom(type)) added.Add(child.AddComponent(type));
            if (extras != null)
                foreach (string extra in extras)
                {
                    // "#Tag": the blank's tag; "Name/Type": a child Name carrying Type.
                    int slash = extra.IndexOf('/');
                    if (extra[0] == '#') child.tag = extra.Substring(1);
                    else if (extra[0] == '@') continue;
                    else if (slash > 0) added.Add(Child(child, extra.Substring(0, slash)).AddComponent(Resources.TypeByName(extra.Substring(slash + 1))));
                    else added.Add(child.AddComponent(Resources.TypeByName(extra)));
                }
            foreach (Component c in added) c.OnBlank();
            foreach (Component c in added) Fill(c, d);
            if (type == typeof(GameObject)) return child;
            return typeof(Component).IsAssignableFrom(type) ? added[0] : child.transform;
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name, parent.is_asset);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        // What a view description says beyond its root's components: array lengths ("field = N") and the
        // components that the blank of a field carries besides its own type ("field: Type Type", or
        // "owner.field: Type" for the field of the blank named owner alone).
        internal sealed class Description
        {
            public static readonly Description None = new Description();
            public readonly Dictionary<string, int> lengths = new Dictionary<string, int>();
            public readonly Dictionary<string, string[]> extras = new Dictionary<string, string[]>();
        }

        // A view that registers itself in a static field of its program (the registry) exists once.
        static readonly Dictionary<Type, bool> registered = new Dictionary<Type, bool>();
        static bool Registered(Type type)
        {
            if (registered.TryGetValue(type, out bool result)) return result;
            foreach (Type t in type.Assembly.GetTypes())
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public))
                    if (f.FieldType == type) result = true;
            return registered[type] = result;
        }
    }
}
