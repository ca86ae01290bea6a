// Stand-in for UnityEngine.SceneManagement: scene loads at the end of the frame, running the set-up the host registered for the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return name != null; } }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> setups = new Dictionary<string, Action>();
        static Scene active;
        static string pending;

        /// <summary>Host: registers what building the scene of that name creates (the scene file's part).</summary>
        public static void Register(string name, Action setup) { setups[name] = setup; }

        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string sceneName) { pending = sceneName; }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { pending = sceneName; }
        public static AsyncOperation LoadSceneAsync(string sceneName) { pending = sceneName; return new AsyncOperation(); }

        internal static void ResetScenes() { active = default(Scene); pending = null; }

        internal static void FinishLoad()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            foreach (GameObject g in Engine.objects.Where(o => o.transform.parent == null && !o.dontDestroy).ToArray()) Engine.DestroyNow(g);
            active = new Scene { name = name };
            if (!setups.TryGetValue(name, out Action setup)) throw new ArgumentException("Scene '" + name + "' is not registered");
            setup();
        }
    }
}
