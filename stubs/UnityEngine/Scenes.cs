// Stand-in of the Unity engine (headless): SceneManager over the host's scene list.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scene loads go through Player.RequestScene and happen at the end of the current
    /// Player.Frame. sceneLoaded handlers always get LoadSceneMode.Single, and their exceptions are
    /// added to Player.Errors.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string scene_name;
        readonly int index;
        internal Scene(string name, int index) { scene_name = name; this.index = index; }
        public string name { get { return scene_name; } }
        public int buildIndex { get { return index; } }
        public bool IsValid() { return scene_name != null; }
    }

    public static class SceneManager
    {
        static readonly List<UnityAction<Scene, LoadSceneMode>> loaded = new List<UnityAction<Scene, LoadSceneMode>>();
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded
        {
            add { loaded.Add(value); }
            remove { loaded.Remove(value); }
        }
        internal static void ClearHandlers() { loaded.Clear(); }
        internal static void RaiseLoaded(Scene scene)
        {
            foreach (UnityAction<Scene, LoadSceneMode> handler in loaded.ToArray())
            {
                try { handler(scene, LoadSceneMode.Single); }
                catch (System.Exception e) { Player.Errors.Add(e); Debug.LogException(e); }
            }
        }

        public static Scene GetActiveScene() { return Player.active_scene; }
        public static void LoadScene(string sceneName) { Player.RequestScene(sceneName, null); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(Player.Scenes[sceneBuildIndex].Key); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation(false);
            Player.RequestScene(sceneName, op);
            return op;
        }
    }
}
