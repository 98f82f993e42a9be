// Stand-in for the engine's scene management: a scene is a builder the host registers under its
// name. Loading one destroys every object not kept by DontDestroyOnLoad, runs the builder and
// fires activeSceneChanged. Not the engine; see README.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;
        static readonly List<KeyValuePair<string, AsyncOperation>> loading = new List<KeyValuePair<string, AsyncOperation>>();

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>The host gives each scene name the code that builds its objects.</summary>
        public static void Register(string sceneName, Action builder) { builders[sceneName] = builder; }

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName)
        {
            if (!builders.TryGetValue(sceneName, out Action builder)) { Debug.LogError("Scene '" + sceneName + "' is not registered"); return; }
            Scene previous = active;
            foreach (GameObject g in Player.objects.Where(g => !g.destroyed && g.transform.parent == null && !g.keep).ToList())
                Player.DestroyNow(g);
            active = new Scene { name = sceneName };
            Console.WriteLine("scene: " + sceneName);
            Player.Build(builder);
            activeSceneChanged?.Invoke(previous, active);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            loading.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        internal static void Tick()
        {
            KeyValuePair<string, AsyncOperation> ready = loading.FirstOrDefault(p => p.Value.allowSceneActivation);
            if (ready.Value == null) return;
            loading.Remove(ready);
            LoadScene(ready.Key);
            ready.Value.isDone = true;
        }

        internal static void Reset() { active = new Scene(); loading.Clear(); activeSceneChanged = null; builders.Clear(); }
    }
}
