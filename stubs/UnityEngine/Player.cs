// Stand-in of the Unity engine (headless): the player loop. The host program (or a test) sets the
// scene list and the folders, loads the first scene and runs frames; one frame advances Time.time by
// a fixed step.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every GameObject in one list and sends the Unity messages itself. Frame advances Time,
    /// runs pending Start and Update, then FrameHooks and coroutines in the normal and end-of-frame
    /// phases. After that it clears input, destroys queued objects and finally performs a requested
    /// scene load. Scene building defers Awake and OnEnable through BeginBuild and EndBuild until
    /// all views of the scene exist. A message that throws is logged and added to Errors, and the
    /// loop carries on.
    /// </summary>
    public static class Player
    {
        // Scene name -> view descriptions (Resources paths) whose objects make up that scene, in build order.
        public static List<KeyValuePair<string, string[]>> Scenes = new List<KeyValuePair<string, string[]>>();
        public static float FrameStep = 1f / 30f;
        // Work run once a frame after Update (DOTween's tweens), and exceptions the messages threw.
        public static event Action FrameHooks;
        public static readonly List<Exception> Errors = new List<Exception>();

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> pending_start = new List<MonoBehaviour>();
        static readonly List<Object> destroy_queue = new List<Object>();
        static readonly List<Component> build_queue = new List<Component>();
        static int building;
        static string pending_scene;
        static AsyncOperation pending_operation;
        internal static Scene active_scene;

        internal static IEnumerable<GameObject> AllObjects() { return objects.ToArray(); }
        // The active objects without a parent, for the host.
        public static GameObject[] Roots() { return objects.FindAll(go => go.transform.parent_t == null && go.activeInHierarchy).ToArray(); }
        internal static void Register(GameObject go) { objects.Add(go); }

        // Drops every object (they count as destroyed), every static hook and the input: a test starts from nothing.
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear(); pending_start.Clear(); destroy_queue.Clear(); build_queue.Clear(); Errors.Clear();
            building = 0; pending_scene = null; pending_operation = null; active_scene = default(Scene);
            FrameHooks = null;
            Input.EndFrame();
            SceneManager.ClearHandlers();
            Time.Reset();
        }

        internal static void BeginBuild() { building++; }
        internal static void EndBuild()
        {
            if (--building > 0) return;
            Component[] queued = build_queue.ToArray();
            build_queue.Clear();
            foreach (Component c in queued) Created(c);
        }

        internal static void Created(Component c)
        {
            if (building > 0) { build_queue.Add(c); return; }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed || !c.gameObject.activeInHierarchy) return;
            Wake(mb);
        }
        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
            // An object destroyed in its Awake gets no Start (nor Update), as in Unity.
            if (destroy_queue.Contains(mb) || destroy_queue.Contains(mb.gameObject)) return;
            if (!mb.started && !pending_start.Contains(mb)) pending_start.Add(mb);
        }

        internal static void ActivationChanged(GameObject go, bool now)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (now) Wake(mb);
                else
                {
                    if (mb.awoken && mb.enabled) Call(mb, "OnDisable");
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.active_self) ActivationChanged(child.gameObject, now);
        }

        internal static bool Call(MonoBehaviour mb, string message, params object[] args)
        {
            try { return Messages.Send(mb, message, args.Length == 0 ? null : args); }
            catch (Exception e) { Errors.Add(e); Debug.LogException(e); return true; }
        }

        internal static void DestroyLater(Object o) { if (!destroy_queue.Contains(o)) destroy_queue.Add(o); }
        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray()) Dispose(c, active);
            if (go.transform.parent_t != null) go.transform.parent_t.children.Remove(go.transform);
            go.destroyed = true;
            go.transform.destroyed = true;
            objects.Remove(go);
        }
        internal static void DestroyNow(Component c)
        {
            if (c is Transform) { DestroyNow(c.gameObject); return; }
            Dispose(c, c.gameObject.activeInHierarchy);
            c.gameObject.components.Remove(c);
        }
        static void Dispose(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (active && mb.awoken && mb.enabled) Call(mb, "OnDisable");
                if (mb.awoken) Call(mb, "OnDestroy");
                mb.StopAllCoroutines();
                pending_start.Remove(mb);
            }
            c.destroyed = true;
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken) yield return mb;
            }
        }

        // Loads the first scene of the list (Unity's build index 0).
        public static void Start()
        {
            LoadNow(Scenes[0].Key);
        }

        // One frame: Start, Update, tweens, coroutines, end of frame, input cleared, destruction, scene change.
        public static void Frame()
        {
            Time.Advance(FrameStep);
            foreach (MonoBehaviour mb in pending_start.ToArray())
            {
                if (mb.destroyed) { pending_start.Remove(mb); continue; }
                if (!mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                pending_start.Remove(mb);
                mb.started = true;
                Call(mb, "Start");
            }
            // Only Start and Update are sent; there is no FixedUpdate or LateUpdate, which Unity
            // also calls each frame.
            foreach (MonoBehaviour mb in LiveBehaviours()) if (mb.started && mb.enabled && !mb.destroyed) Call(mb, "Update");
            try { FrameHooks?.Invoke(); }
            catch (Exception e) { Errors.Add(e); Debug.LogException(e); }
            StepCoroutines(false);
            StepCoroutines(true);
            Input.EndFrame();
            foreach (Object o in destroy_queue.ToArray())
            {
                destroy_queue.Remove(o);
                if (o is GameObject go) DestroyNow(go); else if (o is Component c) DestroyNow(c);
            }
            if (pending_scene != null)
            {
                string scene = pending_scene;
                AsyncOperation op = pending_operation;
                pending_scene = null; pending_operation = null;
                LoadNow(scene);
                if (op != null) op.done = true;
            }
        }

        public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }
        public static void RunFor(float seconds) { Frames(Mathf.CeilToInt(seconds / FrameStep)); }

        static void StepCoroutines(bool end_of_frame)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
                foreach (Coroutine co in mb.coroutines.ToArray())
                {
                    if (co.done || !co.Ready(end_of_frame) || mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                    try { co.Step(); }
                    catch (Exception e) { co.done = true; Errors.Add(e); Debug.LogException(e); }
                    if (co.done) mb.coroutines.Remove(co);
                }
        }

        internal static void RequestScene(string name, AsyncOperation op)
        {
            pending_scene = name;
            pending_operation = op;
        }

        static void LoadNow(string name)
        {
            int index = Scenes.FindIndex(s => s.Key == name);
            if (index < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent_t == null && !go.dont_destroy) DestroyNow(go);
            active_scene = new Scene(name, index);
            BeginBuild();
            try
            {
                foreach (string path in Scenes[index].Value)
                {
                    GameObject asset = Resources.Load<GameObject>(path);
                    if (asset == null) { Debug.LogError("Scene " + name + ": no view description " + path); continue; }
                    Cloner.Clone(asset, null).name = asset.name;
                }
            }
            finally { EndBuild(); }
            SceneManager.RaiseLoaded(active_scene);
        }
    }
}
