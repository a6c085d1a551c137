// Stand-in for UnityEngine.SceneManagement: the host program registers the scenes in build order, each as the code
// that builds what its scene file holds. A load happens at the end of the frame it is asked for, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        private static int activeScene = -1;
        private static (int index, LoadSceneMode mode)? pending;

        /// <summary>Stand-in only: registers the next scene of the build order.</summary>
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        public static Scene GetActiveScene() => new Scene { buildIndex = activeScene, name = activeScene < 0 ? null : scenes[activeScene].name };
        public static Scene GetSceneByName(string name) => new Scene { buildIndex = scenes.FindIndex(s => s.name == name), name = name };
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(scenes.FindIndex(s => s.name == sceneName), mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => pending = (sceneBuildIndex, mode);

        /// <summary>Single mode drops every object and prefab not kept by DontDestroyOnLoad; Awake runs once the whole scene is built.</summary>
        internal static void LoadPending()
        {
            if (pending is not (int index, LoadSceneMode mode))
            {
                return;
            }
            pending = null;
            if (mode == LoadSceneMode.Single)
            {
                activeScene = index;
                GameObject.all.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList().ForEach(Object.Destroy);
            }
            PlayerLoop.building++;
            scenes[index].build();
            PlayerLoop.building--;
            PlayerLoop.AwakePending();
        }
    }
}
