// Stand-in of the Unity engine (headless): cameras, renderers, animation and the screen hold their
// state and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        // The first enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in Player.AllObjects())
                {
                    if (!go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c == null || !c.enabled) continue;
                    if (go.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }
    }

    public class Animator : Behaviour
    {
        // The triggers set and not reset (no state machine consumes them).
        public readonly HashSet<string> triggers = new HashSet<string>();
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
    }

    public class Animation : Behaviour { }

    public class ParticleSystem : Component
    {
        internal float start_size = 1f, start_lifetime = 5f;
        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float startSize { get { return system.start_size; } set { system.start_size = value; } }
            public float startLifetime { get { return system.start_lifetime; } set { system.start_lifetime = value; } }
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        // Nothing is culled: an active renderer counts as seen.
        public bool isVisible { get { return gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Component
    {
        public bool enabled = true;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class QualitySettings
    {
        static int level;
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = index; }
    }

    public static class RectTransformUtility
    {
        // The game passes no camera (overlay canvases), whose world units are screen pixels.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam != null) throw new System.NotSupportedException("WorldToScreenPoint with a camera");
            return new Vector2(worldPoint.x, worldPoint.y);
        }
    }
}
